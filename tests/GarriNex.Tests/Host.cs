using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetShards;
using BepInEx;
using BepInEx.IL2CPP;
using Enemies;
using GameData;
using GTFO.API;
using SNetwork;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarriNex.Tests
{
    /// <summary>
    /// Plays the host once for all tests, since Harmony patches are process-wide: the assets load,
    /// the loader picks the one plug-in that carries [BepInPlugin] and loads it, and the enemy
    /// assets event is raised.
    /// </summary>
    internal static class Host
    {
        static Host()
        {
            AssetShardManager.LoadEnemyAssets();
            PlaceholderBundles.Load();
            var pluginType = typeof(Plugin).Assembly.GetTypes()
                .Single(type => type.IsSubclassOf(typeof(BasePlugin)) && type.GetCustomAttribute<BepInPlugin>() != null);
            ((BasePlugin)Activator.CreateInstance(pluginType)).Load();
            AssetShardManager.OnEnemyAssetsLoaded.Invoke();
        }

        /// <summary>
        /// Loads the host if it is not yet, and sets the game's state back to a master with no wave
        /// and nobody under attack.
        /// </summary>
        public static void Reset()
        {
            SNet.IsMaster = true;
            Mastermind.Current = new Mastermind();
            DramaManager.AnybodyUnderAttack = false;
            DramaManager.LocalPlayerAttackerScore = 0f;
            DramaManager.TeammatesAttackerScore = 0f;
        }

        private static GameObject Build(string modelFile, string modelCustomization = "")
        {
            var data = new EnemyDataBlock { ModelDatas = new[] { new EnemyModelData { ModelFile = modelFile, ModelCustomization = modelCustomization } } };
            return EnemyPrefabManager.BuildEnemyPrefab(data);
        }

        public static Material[] Materials(string modelFile, string modelCustomization = "")
        {
            return Build(modelFile, modelCustomization).GetComponent<CharacterMaterialHandler>().m_materialRefs.Select(materialRef => materialRef.m_material).ToArray();
        }

        public static EnemyAgent Spawn(string modelFile, float health = 100f)
        {
            var agent = Build(modelFile).GetComponent<EnemyAgent>();
            agent.Damage.Health = health;
            agent.Setup();
            return agent;
        }

        /// <summary>
        /// What the action writes to the console: the mod's log lines and the posted sounds.
        /// </summary>
        public static string Output(Action action)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static int Count(string output, string line)
        {
            return output.Split('\n').Count(text => text.Contains(line));
        }
    }
}

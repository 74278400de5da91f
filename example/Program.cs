// Plays the host's part around the real plug-in, in the order the game does it: the game and its
// modding API load the assets, the loader finds and loads the plug-in, then the game builds,
// spawns and fights the mod's enemies. After each step it prints what it reads back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AssetShards;
using BepInEx;
using BepInEx.IL2CPP;
using Enemies;
using GameData;
using GarriNex;
using GTFO.API;
using UnityEngine;

internal static class Program
{
    private static void Main()
    {
        // Registers the enemy flesh shader and the stock enemy prefabs under their asset paths
        // before any plug-in code runs.
        Console.WriteLine("== 1. The game loads its enemy assets and the mod's bundles");
        AssetShardManager.LoadEnemyAssets();
        PlaceholderBundles.Load();
        var stockShooter = AssetAPI.GetLoadedAsset("Assets/AssetPrefabs/CharacterBuilder/Enemies/Shooter/Shooter_CB.prefab");
        var flowerBundle = AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/Flower.prefab");
        // Shader.Find gives null for a name that was never registered, so this prints whether the
        // asset load registered the flesh shader.
        Console.WriteLine($"loaded: {stockShooter.name}, {flowerBundle.name}; shader found: {Shader.Find("Cell/Enemy/EnemyFlesh_CD") != null}");

        Console.WriteLine("== 2. The loader finds the plug-in and loads it");
        // Single throws unless exactly one type in the assembly both derives from BasePlugin and
        // carries BepInPlugin, so a missing or second plug-in class stops the run here.
        var pluginType = Assembly.Load("GarriNex").GetTypes()
            .Single(type => type.IsSubclassOf(typeof(BasePlugin)) && type.GetCustomAttribute<BepInPlugin>() != null);
        var info = pluginType.GetCustomAttribute<BepInPlugin>();
        Console.WriteLine($"loading {info.Name} {info.Version} ({info.GUID}): {pluginType.FullName}");
        ((BasePlugin)Activator.CreateInstance(pluginType)).Load();

        Console.WriteLine("== 3. The enemy assets are loaded");
        // Raised only after Load, so any handlers the plug-in added by then run; if none were
        // added, the field is still null and Invoke throws.
        AssetShardManager.OnEnemyAssetsLoaded.Invoke();
        foreach (var template in new[] { Plugin.m_Siren, Plugin.m_Bushman, Plugin.m_Brawler, Plugin.m_IronMaiden })
            Console.WriteLine($"template {template.name} at {template.transform.position}");

        Console.WriteLine("== 4. The game builds and spawns each enemy");
        var agents = new Dictionary<string, EnemyAgent>();
        foreach (var modelFile in new[] { "siren.prefab", "bushman.prefab", "brawler.prefab", "ironMaiden.prefab" })
        {
            // BuildEnemyPrefab reads only the first model data, clones the asset loaded under its
            // model file and renames that clone to the file name.
            var data = new EnemyDataBlock { ModelDatas = new[] { new EnemyModelData { ModelFile = modelFile } } };
            var prefab = EnemyPrefabManager.BuildEnemyPrefab(data);
            var materials = prefab.GetComponent<CharacterMaterialHandler>().m_materialRefs.Select(materialRef => materialRef.m_material.name);
            Console.WriteLine($"{modelFile} materials: {string.Join(", ", materials)}");

            var agent = prefab.GetComponent<EnemyAgent>();
            // Setup gives the culler only renderers on objects active in the hierarchy, so
            // anything inactive at spawn is left out.
            agent.Setup();
            agents[modelFile] = agent;
        }

        // Found by model file name because BuildEnemyPrefab renames the clone; a plain Instantiate
        // leaves the "(Clone)" suffix, as the flower child still has.
        var siren = agents["siren.prefab"].transform.FindChild("siren.prefab");
        var flower = siren.FindChild("flower(Clone)");
        Console.WriteLine($"siren: head {siren.FindChild("root/Hips/Spine/Chest/Neck/Head").localScale}, left upper leg {siren.FindChild("root/Hips/LeftUpperLeg").localScale}");
        // Passing true includes petals on inactive objects, so their layers print even while the
        // flower is inactive.
        Console.WriteLine($"siren flower: active {flower.gameObject.active}, hitbox layer {flower.FindChild("Hitbox").gameObject.layer}, petal layers {string.Join(", ", flower.GetComponentsInChildren<MeshCollider>(true).Select(petal => petal.gameObject.layer))}");
        var bushman = agents["bushman.prefab"].transform.FindChild("bushman.prefab");
        Console.WriteLine($"bushman: hips {bushman.FindChild("root/Hips").localScale}, head {bushman.FindChild("root/Hips/Spine/Chest/Neck/Head").localScale}");

        var maiden = agents["ironMaiden.prefab"];
        PrintCloak(maiden);

        Console.WriteLine("== 5. The iron maiden's fight");
        var combat = new EB_InCombat { m_ai = maiden.AI };
        combat.Enter();
        Console.WriteLine($"combat entered while cloaked: AI {maiden.AI.Mode}; screamed {combat.TryScream()}");

        // Health goes from the stub's 100 to 75 before the hit react runs.
        maiden.Damage.Health -= 25f;
        new ES_Hitreact { m_enemyAgent = maiden }.DoHitReact();
        PrintCloak(maiden);

        var cloak = maiden.GetComponentInChildren<IronMaiden>();
        // Each StepFrame adds 0.25 s to the clock and runs Update on the enabled behaviours of
        // active objects, until the cloak turns its fog sphere off.
        while (cloak.m_FogSphereEnabled)
        {
            Time.StepFrame(0.25f);
            Console.WriteLine($"t {Time.time:0.00}s: additive fog range {cloak.m_AdditiveSphere.Range:0.00} (allocated {cloak.m_AdditiveSphere.IsAllocated}), subtractive {cloak.m_SubtractiveSphere.Range:0.00} (allocated {cloak.m_SubtractiveSphere.IsAllocated})");
        }

        maiden.OnDead();
        // The stub's mastermind never removes events, so this counts every wave started so far.
        Console.WriteLine($"dead body at {maiden.transform.position}; waves running {Mastermind.Current.m_events.Count}");
        // The stub's getter is true while any Wave event is listed, whatever AnybodyUnderAttack
        // holds.
        Console.WriteLine($"combat music while the silent wave runs: {DramaManager.GoToCombat}");
    }

    private static void PrintCloak(EnemyAgent maiden)
    {
        // Lists only renderers on objects active in the hierarchy, each with its shadow-casting
        // mode.
        var renderers = maiden.GetComponentsInChildren<Renderer>().Select(renderer => $"{renderer.gameObject.name} {renderer.shadowCastingMode}");
        Console.WriteLine($"iron maiden: AI {maiden.AI.Mode}; renderers {string.Join(", ", renderers)}");
    }
}

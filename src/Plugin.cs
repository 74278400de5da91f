#pragma warning disable CS0436

using System;
using System.Linq;
using AssetShards;
using BepInEx;
using BepInEx.IL2CPP;
using HarmonyLib;
using UnhollowerBaseLib;
using UnityEngine;
using UnhollowerRuntimeLib;
using Task = System.Threading.Tasks.Task;

namespace GarriNex
{
    [BepInPlugin("com.zenvevel.GarriNex", "GarriNex", "1.0.0")]
    public class Plugin : BasePlugin
    {
        /// <summary>
        /// The injected type is registered before the patches that call
        /// GetComponent&lt;IronMaiden&gt; are applied.
        /// </summary>
        public override void Load()
        {
            AssetShardManager.OnEnemyAssetsLoaded += new System.Action(OnEnemyAssetsLoaded);

            ClassInjector.RegisterTypeInIl2Cpp<IronMaiden>();

            m_Harmony = new Harmony("com.zenvevel.GarriNex");
            Patch_EnemyAgent.Inject(m_Harmony);
            Patch_EnemyPrefabManager.Inject(m_Harmony);
            Patch_ES_Hitreact.Inject(m_Harmony);
            Patch_EB_InCombat.Inject(m_Harmony);
            Patch_SurvivalWave.Inject(m_Harmony);
            Patch_DramaManager.Inject(m_Harmony);
        }

        /// <summary>
        /// Runs once enemy assets are loaded, because every Setup clones game prefabs that must
        /// already be present.
        /// </summary>
        private static void OnEnemyAssetsLoaded()
        {
            VenusWeed.Setup();
            BushMan.Setup();
            Brawler.Setup();
            IronMaiden.Setup();
        }
        
        /// <summary>
        /// Applies the shader to every renderer's materials, including those on inactive children.
        /// Null or empty keywords are dropped first, and each remaining keyword is appended without
        /// checking for duplicates.
        /// </summary>
        public static void ReplaceShaderInAssetMaterials(GameObject asset, Shader newShader, params string[] addedKeywords)
        {
            addedKeywords = addedKeywords.Where(x => !string.IsNullOrEmpty(x)).ToArray();

            foreach (var renderer in asset.GetComponentsInChildren<Renderer>(true))
            {
                // Reading .materials gives each renderer its own material instances, so the shared
                // asset materials are left as they are.
                foreach (var material in renderer.materials)
                {
                    material.shader = newShader;

                    if (addedKeywords.Length > 0)
                    {
                        // Adding keywords again is required to ensure the correct shader variant is used
                        // Have to roundtrip things to C# collection first, because il2cpp incorrectly does not copy the array when adding items

                        string[] currentKeywords = material.shaderKeywords;
                        var oldLength = currentKeywords.Length;
                        Array.Resize(ref currentKeywords, currentKeywords.Length + addedKeywords.Length);

                        for (var i = 0; i < addedKeywords.Length; i++)
                            currentKeywords[oldLength + i] = addedKeywords[i];

                        // The shader keywords only change when the resized array is assigned back.
                        material.shaderKeywords = currentKeywords;
                    }
                }
            }
        }

        private Harmony m_Harmony;

        /// <summary>
        /// Looked up lazily and cached. If the lookup returns null, it is tried again on the next
        /// access.
        /// </summary>
        public static Shader EnemyFlesh_CD
        {
            get
            {
                if (s_EnemyFlesh_CD == null)
                    s_EnemyFlesh_CD = Shader.Find("Cell/Enemy/EnemyFlesh_CD");

                return s_EnemyFlesh_CD;
            }
        }

        public static Shader s_EnemyFlesh_CD;
        public static Material mat_Siren;
        public static Material mat_Brawler;
        public static GameObject m_Siren;
        public static GameObject m_Bushman;
        public static GameObject m_Brawler;
        public static GameObject m_IronMaiden;
    }
}

/*
 * Harmony postfix on EnemyPrefabManager.BuildEnemyPrefab that inspects each enemy prefab right
 * after it is built. The first prefab that has an EnemyAgent and material refs supplies a shader,
 * cached in the static EnemyShader for any code that reads it. After that, prefabs whose first
 * model entry is siren, bushman or brawler, with an empty ModelCustomization, have matching
 * material refs swapped for replacement materials.
 */
using System;
using GameData;
using GTFO.API;
using HarmonyLib;
using UnityEngine;
using Enemies;

namespace GarriNex
{
    internal class Patch_EnemyPrefabManager
    {
        /// <summary>
        /// Stays null until a built prefab yields a material. Once set, it is never overwritten.
        /// </summary>
        public static Shader EnemyShader;

        public static void Inject(Harmony instance)
        {
            // method to setup harmony patch on EnemyPrefabManager
            Type classtype = typeof(EnemyPrefabManager);
            Type patchtype = typeof(Patch_EnemyPrefabManager);
            instance.Patch(classtype.GetMethod("BuildEnemyPrefab"), postfix: new HarmonyMethod(patchtype, nameof(BuildEnemyPrefab)));
        }

        /// <summary>
        /// __result is the GameObject that the original method returned, and data is the block it
        /// was built from.
        /// </summary>
        public static void BuildEnemyPrefab(EnemyDataBlock data, GameObject __result)
        {
            // If this prefab lacks an agent or material refs, the cache stays null and the next
            // built prefab retries.
            if (EnemyShader == null)
            {
                EnemyAgent enemyAgent = __result.GetComponent<EnemyAgent>();
                if (enemyAgent == null)
                {
                    return;
                }

                var assets = enemyAgent.GetComponentInChildren<CharacterMaterialHandler>().m_materialRefs;
                if (assets == default)
                {
                    return;
                }

                // Only the shader of the first material ref is stored.
                EnemyShader = assets[0].m_material.shader;
                L.Debug("Enemy shader stored");
            }

            // Only uncustomized models are repainted, and only the first ModelDatas entry is
            // checked.
            if (data.ModelDatas[0].ModelCustomization != "")return;
            if (data.ModelDatas[0].ModelFile != "siren.prefab" && data.ModelDatas[0].ModelFile != "bushman.prefab" && data.ModelDatas[0].ModelFile != "brawler.prefab")return;
            if (data.ModelDatas[0].ModelFile == "siren.prefab")
            {
                L.Debug("painting siren.prefab");
                var tex = AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/Siren_Albedo.png").TryCast<Texture2D>();
                EnemyAgent enemyAgent = __result.GetComponent<EnemyAgent>();
                if (enemyAgent == null)
                {
                    return;
                }
                var assets = enemyAgent.GetComponentInChildren<CharacterMaterialHandler>().m_materialRefs;
                if (assets == default)
                {
                    return;
                }
                // Every ref whose material name contains the substring is replaced, so several
                // refs can match in one prefab.
                foreach (var asset in assets)
                {
                    if (asset.m_material.name.Contains("shooter"))
                    {
                        // The ref now holds the same object as Plugin.mat_Siren, so the rename
                        // below changes that shared material's name for every prefab using it.
                        asset.m_material = Plugin.mat_Siren;
                        asset.m_material.name = "siren.mat";
                        L.Debug("Booba painted");
                    }
                }
            }
            else if (data.ModelDatas[0].ModelFile == "bushman.prefab")
            {
                L.Debug("painting bushman.prefab");
                EnemyAgent enemyAgent = __result.GetComponent<EnemyAgent>();
                if (enemyAgent == null)
                {
                    return;
                }
                var assets = enemyAgent.GetComponentInChildren<CharacterMaterialHandler>().m_materialRefs;
                if (assets == default)
                {
                    return;
                }
                foreach (var asset in assets)
                {
                    if (asset.m_material.name.Contains("striker_bullrush"))
                    {
                        // The material is looked up and cast again for each matching ref, and all
                        // of them get the same loaded asset.
                        asset.m_material = AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/EnemyMoss.mat").TryCast<Material>();
                        asset.m_material.name = "bushman.mat";
                        L.Debug("sleeper vietnam");
                    }
                }
            }
            else if (data.ModelDatas[0].ModelFile == "brawler.prefab")
            {
                L.Debug("painting brawler.prefab");
                EnemyAgent enemyAgent = __result.GetComponent<EnemyAgent>();
                if (enemyAgent == null)
                {
                    return;
                }
                var assets = enemyAgent.GetComponentInChildren<CharacterMaterialHandler>().m_materialRefs;
                if (assets == default)
                {
                    return;
                }
                foreach (var asset in assets)
                {
                    // The substring test also matches names such as striker_bullrush, so any
                    // striker-derived material on a brawler is replaced.
                    if (asset.m_material.name.Contains("striker"))
                    {
                        asset.m_material = Plugin.mat_Brawler;
                        asset.m_material.name = "brawler.mat";
                        L.Debug("big punch friend");
                    }
                }
            }
        }
    }
}

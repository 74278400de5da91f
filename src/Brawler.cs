/*
 * Builds the Brawler enemy template once. It copies the Striker prefab and swaps in the bundled
 * body mesh and diffuse texture. It then switches the body to the enemy flesh shader and stores
 * the object and a copy of its material on Plugin.
 */
using AssetShards;
using Bootstrap.Content;
using Enemies;
using GTFO;
using GTFO.API;
using UnityEngine;
using static Bootstrap.Content.ContentAPI;

namespace GarriNex
{
    internal class Brawler
    {
        public static void Setup()
        {
            GameObject newBrawler = GTFO.API.AssetAPI.InstantiateAsset<GameObject>(
                "Assets/AssetPrefabs/CharacterBuilder/Enemies/Striker/Striker_CB.prefab",
                "brawler.prefab"); // GOTTA USE THIS NAME!

            var brawlermesh = GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/brawler/content/brawler.prefab")
                .TryCast<GameObject>().GetComponent<MeshFilter>().mesh;
            var brawlerTexture = GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/brawler/content/brawler_df.png")
                .TryCast<Texture2D>();
            var body = newBrawler.transform.FindChild("g_body").GetComponent<SkinnedMeshRenderer>();

            body.material.mainTexture = brawlerTexture;
            body.sharedMesh = brawlermesh;
            
            Plugin.ReplaceShaderInAssetMaterials(
                newBrawler.transform.FindChild("g_body").gameObject, Plugin.EnemyFlesh_CD);
            
            
            // The copy is taken after the shader swap, so Plugin.mat_Brawler carries both the
            // flesh shader and the brawler texture.
            Plugin.mat_Brawler = new Material(body.material);

            L.Debug("Brawler done");
            newBrawler.transform.position = new Vector3(0, -1000, 0);
            Plugin.m_Brawler = newBrawler;
        }
    }
}

/*
 * Builds the siren enemy template from a copy of the Shooter prefab. It swaps in the bundled mesh
 * and albedo texture, then adds a flower, a collar and a head-mounted copy of the Flyer's
 * tentacles. The enemy flesh shader is applied to the body and the flower, and the result is
 * parked and stored on Plugin along with a copy of its material.
 */
using AssetShards;
using Bootstrap.Content;
using Enemies;
using HarmonyLib;
using Il2CppSystem.Resources;
using GTFO;
using GTFO.API;
using UnityEngine;
using static Bootstrap.Content.ContentAPI;

namespace GarriNex
{
    internal class VenusWeed
    {
        public static void Setup()
        {
            // this is really just a shooter on drugs
            GameObject newSiren = GTFO.API.AssetAPI.InstantiateAsset<GameObject>(
                "Assets/AssetPrefabs/CharacterBuilder/Enemies/Shooter/Shooter_CB.prefab",
                "siren.prefab"); // GOTTA USE THIS NAME!

            var sirenmesh = GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/siren.prefab")
                .TryCast<GameObject>().GetComponent<MeshFilter>().mesh;
            var sirenTexture = GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/Siren_Albedo.png")
                .TryCast<Texture2D>();
            var florSirena =
                Object.Instantiate(
                    GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/Flower.prefab")
                        .TryCast<GameObject>(), newSiren.transform);
            // The flower and the tentacles are attached but left inactive, so they stay hidden
            // unless set active later.
            florSirena.gameObject.active = false;
            var body = newSiren.transform.FindChild("g_shooter").GetComponent<SkinnedMeshRenderer>();

            body.material.mainTexture = sirenTexture;
            body.sharedMesh = sirenmesh;

            Plugin.ReplaceShaderInAssetMaterials(
                newSiren.transform.FindChild("g_shooter").gameObject, Plugin.EnemyFlesh_CD);
            // Only the flower's rose child gets the flesh shader; the collar instantiated below
            // keeps its prefab's shaders.
            Plugin.ReplaceShaderInAssetMaterials(
                florSirena.transform.FindChild("rose").gameObject, Plugin.EnemyFlesh_CD);

            Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/Collar.prefab")
                    .TryCast<GameObject>(),
                newSiren.transform.FindChild("root/Hips/Spine/Chest"));

            // Only the Tentacles subtree is cloned from the Flyer prefab, not the whole Flyer, and
            // it is scaled to a tenth.
            var newTentacles = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset(
                        "Assets/AssetPrefabs/CharacterBuilder/Enemies/Flyer/Flyer_CB.prefab")
                    .TryCast<GameObject>().transform.FindChild("FlyerTEMP/Tentacles"),
                newSiren.transform.FindChild("root/Hips/Spine/Chest/Neck/Head"));
            newTentacles.transform.localScale = Vector3.one * .1f;
            newTentacles.transform.localPosition = new Vector3(-0.05f, -0.15f, 0f);
            newTentacles.gameObject.active = false;

            // The copy is made after the texture and shader changes, so Plugin.mat_Siren reflects
            // both.
            Plugin.mat_Siren = new Material(body.material);

            L.Debug("Siren done");
            newSiren.transform.position = new Vector3(0, -1000, 0);
            Plugin.m_Siren = newSiren;
        }
    }
}

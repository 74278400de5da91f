/*
 * Builds the Bushman enemy template from a copy of the Bullrush Striker prefab and covers it in
 * plant props. Each prop is instantiated with a skeleton bone as its parent, so it follows that
 * bone's animation. It is then named and given a position, a rotation in degrees and a scale
 * relative to the bone. Finally the moss material from the VenusWeed bundle gets the enemy flesh
 * shader, and the finished object is parked far below the level and stored in Plugin.m_Bushman.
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
    internal class BushMan
    {
        public static void Setup()
        {
            GameObject newBushman = GTFO.API.AssetAPI.InstantiateAsset<GameObject>(
                "Assets/AssetPrefabs/CharacterBuilder/Enemies/StrikerBullrush/StrikerBullrush_CB.prefab",
                "bushman.prefab"); // GOTTA USE THIS NAME!

            // lets add a massive plant to our head AND NECK...
            var facePlant = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_b.prefab")
                    .TryCast<GameObject>(),
                newBushman.transform.FindChild("root/Hips/Spine/Chest/Neck/Head"));
            facePlant.name = "FacePlant";
            facePlant.transform.localPosition = new Vector3(0, 0, 0);
            // With zero local position the plant sits on the head pivot, and the -90 degree tilt
            // is taken around the head bone's own X axis.
            facePlant.transform.localEulerAngles = new Vector3(-90, 0, 0);
            // A uniform 0.12 keeps the prop's proportions; several later props use unequal axes to
            // stretch theirs instead.
            facePlant.transform.localScale = new Vector3(0.12f, 0.12f, 0.12f);

            var neckPlant = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_a.prefab")
                    .TryCast<GameObject>(),
                newBushman.transform.FindChild("root/Hips/Spine/Chest/Neck"));
            neckPlant.name = "NeckPlant";
            neckPlant.transform.localPosition = new Vector3(0, 0, 0);
            neckPlant.transform.localEulerAngles = new Vector3(-0, 0, 35);
            neckPlant.transform.localScale = new Vector3(0.14f, 0.14f, 0.14f);

            // lets make his whole body suffer >:)!
            var shoulder = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_b.prefab")
                    .TryCast<GameObject>(),
                newBushman.transform.FindChild("root/Hips/Spine/Chest/RightShoulder"));
            shoulder.name = "ShoulderPlant";
            // These small offsets are in the shoulder bone's local space and nudge the plant off
            // the joint pivot.
            shoulder.transform.localPosition = new Vector3(0.022f, 0.006f, -0.003f);
            shoulder.transform.localEulerAngles = new Vector3(-164, -83, 5);
            shoulder.transform.localScale = new Vector3(0.12f, 0.13f, 0.13f);

            var chest = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_b.prefab")
                    .TryCast<GameObject>(), newBushman.transform.FindChild("root/Hips/Spine/Chest"));
            chest.name = "ChestPlant1";
            chest.transform.localPosition = new Vector3(-0.0208f, 0.063f, -0.072f);
            chest.transform.localEulerAngles = new Vector3(0, 0, 81);
            chest.transform.localScale = new Vector3(0.12f, 0.13f, 0.13f);

            // ChestPlant1, ChestPlant2 and both ferns share the Chest bone as parent, and their
            // distinct names keep them apart in the hierarchy.
            var chest2 = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_c.prefab")
                    .TryCast<GameObject>(), newBushman.transform.FindChild("root/Hips/Spine/Chest"));
            chest2.name = "ChestPlant2";
            chest2.transform.localPosition = new Vector3(-0.157f, 0.112f, 0f);
            chest2.transform.localEulerAngles = new Vector3(0, 0, -59);
            chest2.transform.localScale = new Vector3(0.17f, 0.17f, 0.17f);

            var hips = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_a.prefab")
                    .TryCast<GameObject>(), newBushman.transform.FindChild("root/Hips"));
            hips.name = "HipsPlant";
            hips.transform.localPosition = new Vector3(-0.008f, -0.256f, 0f);
            hips.transform.localEulerAngles = new Vector3(0, 0, -2);
            // The unequal scale stretches this plant mostly along local X: 0.44 against 0.15 on Z,
            // close to three to one.
            hips.transform.localScale = new Vector3(0.44f, 0.27f, 0.15f);


            // The fern comes from the VenusWeed bundle rather than the booby bundle used for the
            // wilted plants. It is scaled above 1, unlike the wilted plants at 0.1 to 0.44.
            var chestFern1 = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/fern.prefab")
                    .TryCast<GameObject>(), newBushman.transform.FindChild("root/Hips/Spine/Chest"));
            chestFern1.name = "ChestFern1";
            chestFern1.transform.localPosition = new Vector3(-0.178f, -0.018f, 0f);
            chestFern1.transform.localEulerAngles = new Vector3(-72, 3, 102);
            chestFern1.transform.localScale = new Vector3(1.26f, 1.59f, 0.99f);

            var chestFern2 = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/fern.prefab")
                    .TryCast<GameObject>(), newBushman.transform.FindChild("root/Hips/Spine/Chest"));
            chestFern2.name = "ChestFern2";
            // This fern has the same position as ChestFern1. Only the rotation (-39 against -72 on
            // X) and a slightly smaller scale set the two layered ferns apart.
            chestFern2.transform.localPosition = new Vector3(-0.178f, -0.018f, 0f);
            chestFern2.transform.localEulerAngles = new Vector3(-39, 0, 105);
            chestFern2.transform.localScale = new Vector3(1.14f, 1.44f, 0.90f);

            var spinePlant = Object.Instantiate(
                GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_c.prefab")
                    .TryCast<GameObject>(), newBushman.transform.FindChild("root/Hips/Spine"));
            spinePlant.name = "SpinePlant";
            spinePlant.transform.localPosition = new Vector3(0, 0, 0);
            spinePlant.transform.localEulerAngles = new Vector3(0f, 0f, -56f);
            spinePlant.transform.localScale = new Vector3(0.18f, 0.1f, 0.1f);

            // This sets the shader on the EnemyMoss material as loaded from the bundle, instead of
            // calling ReplaceShaderInAssetMaterials on the Bushman. The plant props above
            // therefore keep whatever shaders their prefabs carry.
            GTFO.API.AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/EnemyMoss.mat")
                .TryCast<Material>()
                .shader = Plugin.EnemyFlesh_CD;

            L.Debug("Bushman done");
            newBushman.transform.position = new Vector3(0, -1000, 0);
            Plugin.m_Bushman = newBushman;
        }
    }
}

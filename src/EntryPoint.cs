/*
 * Once the game's enemy assets finish loading, this BepInEx IL2CPP plugin builds two enemy prefab
 * copies through AssetAPI and restyles them. One gets a mesh, a texture and an attached flower
 * model. The other gets plant and fern models parented to bones of its skeleton. Load subscribes
 * the handler and hands a shared Harmony instance to two patch classes. The flesh shader is found
 * by name once, cached in a static field, and applied through ReplaceShaderInAssetMaterials. Both
 * copies are then parked far below the origin.
 */
using System.Linq;
using BepInEx;
using BepInEx.IL2CPP;
using HarmonyLib;
using GTFO.API;
using AssetShards;
using UnityEngine;

namespace GarriNex;

public class EntryPoint : BasePlugin
{
    /// <summary>
    /// Every lookup result is used directly, so a missing asset path or bone name throws partway
    /// through and leaves the earlier edits in place.
    /// </summary>
    private static void OnEnemyAssetsLoaded()
    {
        // All edits below target the returned copy, not the prefab at the source path.
        var JesterPrefab = AssetAPI.InstantiateAsset<GameObject>("Assets/AssetPrefabs/CharacterBuilder/Enemies/Shooter/Shooter_CB.prefab", "siren.prefab");
        var SirenMesh = AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/siren.prefab").TryCast<GameObject>().GetComponent<MeshFilter>().mesh;
        var SirenTexture = AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/Siren_Albedo.png").TryCast<Texture2D>();
        var FlowerModel = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/Flower.prefab").TryCast<GameObject>(), JesterPrefab.transform);
        var JesterRenderer = JesterPrefab.transform.FindChild("g_shooter").GetComponent<SkinnedMeshRenderer>();
        JesterRenderer.material.mainTexture = SirenTexture;
        // Swapping sharedMesh keeps this renderer's existing bones, so the weights in SirenMesh
        // are read against the shooter skeleton.
        JesterRenderer.sharedMesh = SirenMesh;
        // The shader swap reaches the SkinnedMeshRenderer just retextured above.
        ReplaceShaderInAssetMaterials(JesterPrefab.transform.FindChild("g_shooter").gameObject, EnemyFlesh_CD);
        // No keywords are passed here, so the helper only swaps shaders under the child named
        // rose.
        ReplaceShaderInAssetMaterials(FlowerModel.transform.FindChild("rose").gameObject, EnemyFlesh_CD);

        var BushmanPrefab = AssetAPI.InstantiateAsset<GameObject>("Assets/AssetPrefabs/CharacterBuilder/Enemies/StrikerBullrush/StrikerBullrush_CB.prefab", "bushman.prefab");

        // Each attachment follows one pattern: instantiate under a bone found by a path from the
        // prefab root, rename it, then set its transform. Because the parent is given to
        // Instantiate, the position, angles and scale are relative to that bone. Reusing a prefab
        // path such as WiltedPlant_b still yields a separate copy each time.
        var BushmanFacePlant = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_b.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest/Neck/Head"));
        BushmanFacePlant.name = "FacePlant";
        BushmanFacePlant.transform.localPosition = new Vector3(0, 0, 0);
        BushmanFacePlant.transform.localEulerAngles = new Vector3(-90, 0, 0);
        BushmanFacePlant.transform.localScale = new Vector3(0.12f, 0.12f, 0.12f);

        var BushmanNeckPlant = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_a.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest/Neck"));
        BushmanNeckPlant.name = "NeckPlant";
        BushmanNeckPlant.transform.localPosition = new Vector3(0, 0, 0);
        BushmanNeckPlant.transform.localEulerAngles = new Vector3(-0f, 0, 35);
        BushmanNeckPlant.transform.localScale = new Vector3(0.14f, 0.14f, 0.14f);

        var BushmanShoulderPlant = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_b.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest/RightShoulder"));
        BushmanShoulderPlant.name = "ShoulderPlant";
        BushmanShoulderPlant.transform.localPosition = new Vector3(0.022f, 0.006f, -0.003f);
        BushmanShoulderPlant.transform.localEulerAngles = new Vector3(-164, -83, 5);
        BushmanShoulderPlant.transform.localScale = new Vector3(0.12f, 0.13f, 0.13f);

        var BushmanChestPlant1 = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_b.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest"));
        BushmanChestPlant1.name = "ChestPlant1";
        BushmanChestPlant1.transform.localPosition = new Vector3(-0.0208f, 0.063f, -0.072f);
        BushmanChestPlant1.transform.localEulerAngles = new Vector3(0, 0, 81);
        BushmanChestPlant1.transform.localScale = new Vector3(0.12f, 0.13f, 0.13f);

        var BushmanChestPlant2 = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_c.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest"));
        BushmanChestPlant2.name = "ChestPlant2";
        BushmanChestPlant2.transform.localPosition = new Vector3(-0.157f, 0.112f, 0f);
        BushmanChestPlant2.transform.localEulerAngles = new Vector3(0, 0, -59);
        BushmanChestPlant2.transform.localScale = new Vector3(0.17f, 0.17f, 0.17f);

        var BushmanHipsPlant = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_a.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips"));
        BushmanHipsPlant.name = "HipsPlant";
        BushmanHipsPlant.transform.localPosition = new Vector3(-0.008f, -0.256f, 0);
        BushmanHipsPlant.transform.localEulerAngles = new Vector3(0, 0, -2);
        // This non-uniform scale stretches the plant more than twice as wide on x as on z.
        BushmanHipsPlant.transform.localScale = new Vector3(0.44f, 0.27f, 0.15f);

        var BushmanChestFern1 = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/fern.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest"));
        BushmanChestFern1.name = "ChestFern1";
        BushmanChestFern1.transform.localPosition = new Vector3(-0.178f, -0.018f, 0);
        BushmanChestFern1.transform.localEulerAngles = new Vector3(-72, 3, 102);
        BushmanChestFern1.transform.localScale = new Vector3(1.26f, 1.59f, 0.99f);

        // Both ferns share one local position and differ only in rotation and scale, so they
        // spread out from the same point.
        var BushmanChestFern2 = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/fern.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine/Chest"));
        BushmanChestFern2.name = "ChestFern2";
        BushmanChestFern2.transform.localPosition = new Vector3(-0.178f, -0.018f, 0);
        BushmanChestFern2.transform.localEulerAngles = new Vector3(-39, 0, 105);
        BushmanChestFern2.transform.localScale = new Vector3(1.14f, 1.44f, 0.9f);

        var BushmanSpinePlant = UnityEngine.Object.Instantiate(AssetAPI.GetLoadedAsset("Assets/Bundle/booby/content/WiltedPlant_c.prefab").TryCast<GameObject>(), BushmanPrefab.transform.FindChild("root/Hips/Spine"));
        BushmanSpinePlant.name = "SpinePlant";
        BushmanSpinePlant.transform.localPosition = new Vector3(0, 0, 0);
        BushmanSpinePlant.transform.localEulerAngles = new Vector3(0, 0, -56);
        BushmanSpinePlant.transform.localScale = new Vector3(0.18f, 0.1f, 0.1f);

        // This sets the shader on the loaded material asset itself, so every renderer sharing that
        // material picks up the change.
        AssetAPI.GetLoadedAsset("Assets/Bundle/VenusWeed/content/EnemyMoss.mat").TryCast<Material>().shader = EnemyFlesh_CD;

        // Both roots end up at y = -1000 instead of at the origin.
        JesterPrefab.transform.position = new Vector3(0, -1000f, 0);
        BushmanPrefab.transform.position = new Vector3(0, -1000f, 0);
    }
    private Harmony m_Harmony;

    public override void Load()
    {
        // Wrapping the static handler in System.Action gives the event a delegate that needs no
        // plugin instance when it fires.
        AssetShards.AssetShardManager.OnEnemyAssetsLoaded += new System.Action(OnEnemyAssetsLoaded);

        m_Harmony = new Harmony("com.zenvevel.GarriNex");
        Patch_EnemyAgent.Inject(m_Harmony);
        Patch_EnemyPrefabManager.Inject(m_Harmony);
    }

    /// <summary>
    /// The shader is cached lazily. Shader.Find returns null when no shader has that name, so a
    /// miss is retried on every access.
    /// </summary>
    private static Shader s_EnemyFlesh_CD;
    private static Shader EnemyFlesh_CD
    {
        get
        {
            if (s_EnemyFlesh_CD == null)
            {
                s_EnemyFlesh_CD = Shader.Find("Cell/Enemy/EnemyFlesh_CD");
            }
            return s_EnemyFlesh_CD;
        }
    }
    /// <summary>
    /// Every material on every renderer gets newShader. Any extra keywords are appended after the
    /// material's existing ones.
    /// </summary>
    public static void ReplaceShaderInAssetMaterials(GameObject asset, Shader newShader, params string[] addedKeywords)
    {
        // Null and empty entries are dropped, so ("A", "", null) becomes ["A"]. An explicit null
        // array would make Where throw.
        addedKeywords = addedKeywords.Where(x => !string.IsNullOrEmpty(x)).ToArray();
        // Passing true includes inactive children. Every Renderer is searched, so skinned
        // meshes under the asset are swapped too.
        foreach (var renderer in asset.GetComponentsInChildren<Renderer>(true))
        {
            // In Unity, renderer.materials returns this renderer's own material instances, so the
            // edits apply to those instances and not to shared assets.
            foreach (var mat in renderer.materials)
            {
                mat.shader = newShader;
                if (addedKeywords.Length != 0)
                {
                    // The shaderKeywords getter returns an array, which is why it is resized and
                    // then assigned back at the end.
                    string[] keywords = mat.shaderKeywords;
                    var oldSize = keywords.Length;
                    // Existing keywords ["X"] plus added ["A", "B"] resize to length 3 and fill to
                    // ["X", "A", "B"]. Duplicates are not removed.
                    System.Array.Resize(ref keywords, keywords.Length + addedKeywords.Length);
                    for (int i = 0; i < addedKeywords.Length; i++)
                    {
                        keywords[oldSize + i] = addedKeywords[i];
                    }
                    mat.shaderKeywords = keywords;
                }
            }
        }
    }
}

// Blank placeholder art for the mod's own asset bundles (booby, VenusWeed, brawler, cloaker),
// which are not in the repository: one blank asset for each path the mod loads, holding only the
// structure that the mod looks up, loaded as the modding API loads the bundles.
using AssetShards;
using UnityEngine;

namespace GTFO.API
{
    public static class PlaceholderBundles
    {
        private static readonly Shader s_Standard = new Shader("Standard");

        public static void Load()
        {
            Add("booby/content/siren.prefab", Model("siren"));
            Add("booby/content/Siren_Albedo.png", new Texture2D { name = "Siren_Albedo" });
            Add("brawler/content/brawler.prefab", Model("brawler"));
            Add("brawler/content/brawler_df.png", new Texture2D { name = "brawler_df" });

            var flower = new GameObject("flower");
            Prop(flower.Child("rose/petal_a")).AddComponent<MeshCollider>();
            Prop(flower.Child("rose/petal_b")).AddComponent<MeshCollider>();
            flower.Child("Hitbox");
            Add("VenusWeed/content/Flower.prefab", flower);

            Add("VenusWeed/content/Collar.prefab", Prop(new GameObject("Collar")));
            Add("VenusWeed/content/fern.prefab", Prop(new GameObject("fern")));
            Add("VenusWeed/content/EnemyMoss.mat", new Material("EnemyMoss", s_Standard));
            foreach (var plant in new[] { "WiltedPlant_a", "WiltedPlant_b", "WiltedPlant_c" })
                Add($"booby/content/{plant}.prefab", Prop(new GameObject(plant)));
            foreach (var armor in new[] { "ChestArmor", "ShoulderArmor_L", "ShoulderArmor_R" })
                Add($"cloaker/content/{armor}.prefab", Prop(new GameObject(armor)));
        }

        private static void Add(string path, Object asset)
        {
            AssetShardManager.s_LoadedAssets["Assets/Bundle/" + path] = asset;
        }

        private static GameObject Model(string name)
        {
            var model = new GameObject(name);
            model.AddComponent<MeshFilter>().mesh = new Mesh { name = name };
            return model;
        }

        private static GameObject Prop(GameObject prop)
        {
            prop.AddComponent<MeshRenderer>().m_Materials = new[] { new Material(prop.name, s_Standard) };
            return prop;
        }
    }
}

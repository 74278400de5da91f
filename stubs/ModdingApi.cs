// Stand-in for the game's modding API (GTFO.API): looks up the assets that the game and the mod's
// bundles loaded, and clones one under a new name that the game can build an enemy from.
using AssetShards;
using UnityEngine;

namespace GTFO.API
{
    public static class AssetAPI
    {
        public static Object GetLoadedAsset(string path)
        {
            return AssetShardManager.s_LoadedAssets.TryGetValue(path, out var asset) ? asset : null;
        }

        /// <summary>
        /// The clone is named copyName and loaded under that name.
        /// </summary>
        public static T InstantiateAsset<T>(string assetName, string copyName) where T : Object
        {
            var copy = Object.Instantiate(GetLoadedAsset(assetName).TryCast<T>(), null);
            copy.name = copyName;
            AssetShardManager.s_LoadedAssets[copyName] = copy;
            return copy;
        }
    }
}

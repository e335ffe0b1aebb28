/*
 * Builds asset paths by joining a fixed folder under Assets/GameAssets, the given name and an
 * extension; for example, GetUIFormAsset("LoadingPanel") gives
 * Assets/GameAssets/UI/UIForms/LoadingPanel.prefab. A name may carry its own subfolder, as
 * ProcedurePreload does with "ShopPanel/" plus a prefab name for atlas images.
 */
namespace PrivoNix
{
    /// <summary>
    /// Asset paths of the game's forms, scenes, entities, effects, sounds and atlas images.
    /// </summary>
    public static class AssetUtility
    {
        public static string GetUIFormAsset(string assetName)
        {
            return "Assets/GameAssets/UI/UIForms/" + assetName + ".prefab";
        }

        public static string GetSceneAsset(string assetName)
        {
            return "Assets/GameAssets/Scenes/" + assetName + ".unity";
        }

        public static string GetEntityAsset(string assetName)
        {
            return "Assets/GameAssets/Entities/" + assetName + ".prefab";
        }

        public static string GetEffectAsset(string assetName)
        {
            return "Assets/GameAssets/Effects/" + assetName + ".prefab";
        }

        public static string GetUISoundAsset(string assetName)
        {
            return "Assets/GameAssets/UI/UISounds/" + assetName + ".wav";
        }

        public static string GetUIAtlas(string assetName)
        {
            // ProcedurePreload casts what loads from this path to a Sprite.
            return "Assets/GameAssets/UI/Atlas/" + assetName + ".png";
        }
    }
}

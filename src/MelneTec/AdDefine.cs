namespace MelneTec
{
    public enum ADType
    {
        Attribute_LevelUp = 1,
        Get_Gift_Package,
        Get_Skin,
        Offline_Reward_X2,
        Settlement_Reward_X2,
    }

    public enum FullScreenAdPoint
    {
        Gift = 1,
        Win,
        Lose,
    }

    /// <summary>
    /// The native side's reward answer; 2 means the video was watched to the end.
    /// </summary>
    public enum PlayAdReslut
    {
        IsComplete = 2,
    }

    public enum AdPoint
    {
        Feed_Show = 1,
    }

    public enum SceneInfo
    {
        ItemShop = 1,
    }

    public enum VideoPos
    {
        PlayAskPanel = 1,
    }
}

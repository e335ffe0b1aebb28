/*
 * Holds the string ids of ad placements, grouped by leading digit: 1 for banners, 2 for rewarded
 * videos, 3 for full-screen ads and 4 for interstitials. The fields are static but neither const
 * nor readonly, so any code can reassign them.
 */
namespace Assets.MelneTec
{
    public static class SdkDefine
    {

        public static string BANNER_WIN = "10001";//胜利界面显示的Banner广告
        public static string BANNER_FAIL = "10002";//失败界面显示的Banner广告
        public static string BANNER_START = "10003";//开始界面显示的Banner广告

        public static string REWARD_RELIFE = "20001";//复活位置激励广告ID
        public static string REWARD_ENTERLEVEL = "20002";//进入关卡激励广告
        public static string REWARD_FAIL = "20003";//失败位置激励广告

        public static string FULL_RESULT = "30001";//战斗结算界面全屏广告
        public static string FULL_ENTER = "30002";//主场景进入界面

        public static string INSERT_RESULT = "40001";//战斗结果界面插屏广告
        public static string INSERT_TIMING = "40002"; //定时插屏广告


    }
}

/*
 * Checks that game actions and direct calls on the ad and analytics managers reach the Android
 * bridge as the expected log lines. Each test boots the game, drives it with scripted commands
 * through Run, and reads the captured log with Output. Where a test wants only the lines of the
 * calls that follow, it calls Output and drops the result. Native answers are simulated with
 * commands such as "ad 2" and "adclose". Ad events are compared as whole strings: the event's own
 * keys first, then eventId, then the common save parameters that Common builds.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using Assets.MelneTec;
using MelneTec;
using Xunit;

namespace PrivoNix.Tests
{
    public class SdkTests : GameTest
    {
        /// <summary>
        /// Every bridge call is logged behind this prefix, and each assertion appends the Java-side
        /// method and its argument list to it.
        /// </summary>
        private const string Activity = "[android] Call com.unity3d.player.UnityPlayer.currentActivity.";

        // The common parameters of a first-run save, after `gameCount` battles and at army-count level `unitLevel`.
        private static string Common(int gameCount, int unitLevel) =>
            ",\"GameCount\":\"" + gameCount + "\",\"UnitLevel\":\"" + unitLevel + "\",\"SpawnSpeedLevel\":\"1\",\"OfflineincomeLevel\":\"1\",\"CurrentBuilding\":\"City01\",\"CurrentSolider\":\"Soldier01\",\"CurrentColor\":\"1\"}";

        [Fact]
        public void UpgradeAdAndBattleStartReachTheBridge()
        {
            Boot();
            // Between them the two clicks log one upgrade, from 1 to 2, and one request for
            // rewarded video 10001; the next level comes only with the answer.
            Run("click GameUIPanel UpCount", "click GameUIPanel UpCount");
            string asked = Output();
            // The common block shows UnitLevel 1, the level saved before this upgrade, not the new
            // level 2.
            Assert.Contains(Activity + "SendAdEvent({\"type\":\"1\",\"rt\":\"1\",\"oldLevel\":\"1\",\"newLevel\":\"2\",\"way\":\"1\",\"eventId\":\"AttributeLevelUp\"" + Common(0, 1) + ")", asked);
            Assert.Contains(Activity + "callJava(ShowRewardVideoAd, 10001)", asked);
            Run("ad 2", "ad 2");
            string answered = Output();
            // Level 3 is the starting 1, plus the upgrade logged before the answer, plus the one
            // the rewarded answer grants.
            Assert.Equal(3, GameEntry.Setting.GetInt("Player.ArmyCounts"));
            // The native answer is handled exactly once; a second handling would show up as a
            // second match.
            Assert.Single(Regex.Matches(answered, "HandleShowReawrdResult"));
            Assert.Contains(Activity + "SendAdEvent({\"type\":\"1\",\"rt\":\"1\",\"oldLevel\":\"2\",\"newLevel\":\"3\",\"way\":\"0\",\"eventId\":\"AttributeLevelUp\"" + Common(0, 2) + ")", answered);
            // This report comes after the upgrade is saved, so its UnitLevel is already 3, while
            // the level-up event above still shows 2.
            Assert.Contains(Activity + "SendAdEvent({\"adPoint\":\"20002\",\"videoId\":\"1\",\"isFetchOk\":\"1\",\"isPlayOk\":\"1\",\"sceneId\":\"10001\",\"eventId\":\"ShowRewardAd\"" + Common(0, 3) + ")", answered);
            Run("click GameUIPanel StartGame", "wait 6");
            // EnterBattle already carries GameCount 1, so the battle count is saved before this
            // event is built.
            Assert.Contains(Activity + "SendAdEvent({\"stageId\":\"1001\",\"eventId\":\"EnterBattle\"" + Common(1, 3) + ")", Output());
        }

        [Fact]
        public void EventsCarryTheirKeysThenTheIdThenTheSavedCommonParameters()
        {
            Boot();
            // Each value the common block reads gets a distinct number or name, so the expected
            // string shows which save key feeds which field.
            GameEntry.Setting.SetInt("Player.GameCount", 7);
            GameEntry.Setting.SetInt("Player.ArmyCounts", 3);
            GameEntry.Setting.SetInt("Player.ArmyAddSpeed", 4);
            GameEntry.Setting.SetInt("Player.OutlineGold", 5);
            GameEntry.Setting.SetString("Player.Buliding", "City02");
            GameEntry.Setting.SetString("Player.Army", "Soldier02");
            GameEntry.Setting.SetString("Player.ArmyColor", "3");
            // Key to field: GameCount to GameCount, ArmyCounts to UnitLevel, ArmyAddSpeed to
            // SpawnSpeedLevel, OutlineGold to OfflineincomeLevel, Buliding to CurrentBuilding,
            // Army to CurrentSolider, ArmyColor to CurrentColor.
            string common = ",\"GameCount\":\"7\",\"UnitLevel\":\"3\",\"SpawnSpeedLevel\":\"4\",\"OfflineincomeLevel\":\"5\",\"CurrentBuilding\":\"City02\",\"CurrentSolider\":\"Soldier02\",\"CurrentColor\":\"3\"}";
            AdManager ad = AdManager.Instance;
            Output();
            ad.SendEnterGameEvent();
            ad.SendStageSettlementEvent(0, null, 42);
            ad.SendShowFullScreenAdEvent(FullScreenAdPoint.Lose);
            ad.SendShowRewardAdEvent(new RewardAdParam { adPoint = 20002, sceneId = 10007, videoId = 1, isFetchOk = 1, isPlayOk = 0, eventId = "Other" });
            ad.SendGetSkinEvent(2, 5);
            ad.SendGetGiftPackageEvent("8");
            ad.SendGetOfflineRewardsEvent("300", 1);
            string log = Output();
            Assert.Contains(Activity + "SendAdEvent({\"eventId\":\"EnterGame\"" + common + ")", log);
            // The first argument becomes rt, the null reward is sent as an empty string, and the
            // last argument becomes duration.
            Assert.Contains(Activity + "SendAdEvent({\"rt\":\"0\",\"reward\":\"\",\"duration\":\"42\",\"eventId\":\"StageSettlement\"" + common + ")", log);
            // FullScreenAdPoint.Lose is sent as 3, and both flags read 1 although the call passes
            // none.
            Assert.Contains(Activity + "SendAdEvent({\"adPoint\":\"3\",\"videoId\":\"1\",\"isFetchOk\":\"1\",\"isPlayOk\":\"1\",\"eventId\":\"ShowFullScreenAd\"" + common + ")", log);
            // The parameter's own eventId, Other, is replaced by ShowRewardAd, and sceneId comes
            // after the two flags.
            Assert.Contains(Activity + "SendAdEvent({\"adPoint\":\"20002\",\"videoId\":\"1\",\"isFetchOk\":\"1\",\"isPlayOk\":\"0\",\"sceneId\":\"10007\",\"eventId\":\"ShowRewardAd\"" + common + ")", log);
            Assert.Contains(Activity + "SendAdEvent({\"skin_type\":\"2\",\"skin_id\":\"5\",\"eventId\":\"GetSkin2\"" + common + ")", log);
            Assert.Contains(Activity + "SendAdEvent({\"gifts\":\"8\",\"eventId\":\"GetGiftPackage\"" + common + ")", log);
            Assert.Contains(Activity + "SendAdEvent({\"rewards\":\"300\",\"x2\":\"1\",\"eventId\":\"GetOfflineRewards\"" + common + ")", log);
        }

        [Fact]
        public void NativeAnswersReachOnlyTheLatestPendingCallbackOnce()
        {
            Boot();
            AdManager ad = AdManager.Instance;
            List<string> answers = new List<string>();
            int closed = 0;
            // An answer and a close that arrive with nothing pending are dropped, so they reach
            // none of the callbacks registered below.
            Run("ad 2", "adclose");
            ad.ShowRewardedAd("10006", ADType.Get_Gift_Package, answers.Add);
            // This second request replaces the first callback, so only the offline one can still
            // be answered.
            ad.ShowRewardedAd("10007", ADType.Offline_Reward_X2, s => answers.Add("offline " + s));
            // "ad 0" reaches the latest callback with "0", and the "ad 2" after it finds nothing
            // pending, so exactly one answer is recorded.
            Run("ad 0", "ad 2");
            Assert.Equal(new[] { "offline 0" }, answers);
            ad.ShowFullScreenAd("30001", () => closed++);
            Run("adclose", "adclose");
            // The close callback runs once for two closes, so it does not stay registered after
            // the first.
            Assert.Equal(1, closed);
            ad.ShowBannerAd("10003");
            ad.HideBannerAd();
            // This insert ad makes no bridge call, because isInterTimeReady is still false at this
            // point.
            ad.ShowInsertAd("40001");
            string log = Output();
            Assert.Contains(Activity + "callJava(ShowRewardVideoAd, 10007)", log);
            Assert.Contains(Activity + "callJava(ShowFullScreen, 30001)", log);
            Assert.Contains(Activity + "callJava(showBanner, 10003)", log);
            Assert.Contains(Activity + "callJava(HideBanner, 0)", log);
            Assert.DoesNotContain("ShowInsert", log);
            // The private readiness flag is set through reflection so that the next insert ad gets
            // through.
            typeof(AdManager).GetField("isInterTimeReady", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ad, true);
            ad.ShowInsertAd("40002");
            ad.ShowInsertAd("40002");
            // The repeated call makes no second bridge call, so each insert ad that is shown uses
            // up the readiness.
            Assert.Single(Regex.Matches(Output(), Regex.Escape(Activity + "callJava(ShowInsert, 40002)")));
        }

        [Fact]
        public void UmengEventsAndLeadingToolsReachTheBridge()
        {
            Boot();
            Output();
            Dictionary<string, string> fields = new Dictionary<string, string> { { "level", "3" } };
            UmManager.ReportUMEvent("{\"eventId\":\"Open\"}");
            // The caller's fields are written first, then eventId, as in the ad events.
            UmManager.sendUmEvent("Win", fields);
            LeadingTools.iphoneVibrate(300);
            LeadingTools.callAndroidEvent("share", "1001");
            string log = Output();
            Assert.Contains(Activity + "sendEvent({\"eventId\":\"Open\"})", log);
            Assert.Contains(Activity + "sendEvent({\"level\":\"3\",\"eventId\":\"Win\"})", log);
            Assert.Contains(Activity + "callJava(iphoneVibrate, 300)", log);
            Assert.Contains(Activity + "callJava(share, 1001)", log);
            // The caller's dictionary is left as it was, so it serves the next event too.
            Assert.Single(fields);
            UmManager.sendUmEvent("Lose", fields);
            Assert.Contains(Activity + "sendEvent({\"level\":\"3\",\"eventId\":\"Lose\"})", Output());
        }
    }
}

/*
 * Checks the main menu: upgrade buttons, offline earnings, skin preview and shop badge, and the
 * test tools. Layout writes gold and the three upgrade levels into the settings, calls
 * RefreshData, and reduces each button to a word through Slot, so one theory row states all three
 * buttons in one string. Upgrades cost gold while affordable and otherwise ask for a rewarded ad.
 * Replayed ad results then decide whether the level rises. Several tests boot again within the
 * test on the same save to see what earlier steps stored.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivoNix.Tests
{
    public class MenuTests : GameTest
    {
        private static GameUiPanelForm Menu => Form<GameUiPanelForm>("GameUIPanel");

        private static TBUpgrade Row(int level) => GameEntry.DataTable.GetDataTable<TBUpgrade>().GetDataRow(level);

        private static int Setting(string key) => GameEntry.Setting.GetInt(key);

        private static bool Badge => Menu.ShopObj.transform.Find("Image").gameObject.activeSelf;

        // How an upgrade button shows: its gold price, the video offer, grayed out, or at full level.
        private static string Slot(GameObject button, GameObject video, GameObject gold)
        {
            bool on = button.GetComponent<Button>().enabled, gray = button.GetComponent<Image>().sprite.name == "zhihui";
            // Any other combination maps to "?", which matches no expected layout.
            return (video.activeSelf, gold.activeSelf, on, gray) switch
            {
                (false, true, true, false) => "gold",
                (true, false, true, false) => "video",
                (false, true, false, true) => "gray",
                (false, true, false, false) => "full",
                _ => "?",
            };
        }

        private static string Layout(int gold, int count, int speed, int outline)
        {
            GameEntry.Setting.SetInt("Player.Gold", gold);
            GameEntry.Setting.SetInt("Player.ArmyCounts", count);
            GameEntry.Setting.SetInt("Player.ArmyAddSpeed", speed);
            GameEntry.Setting.SetInt("Player.OutlineGold", outline);
            GameUiPanelForm m = Menu;
            m.RefreshData();
            return string.Join(",", Slot(m.StartCountObj, m.VideoObjCount, m.GlodObjCount),
                Slot(m.GrowSpeedObj, m.VideoObjSpeed, m.GlodObjSpeed), Slot(m.OutLineGoldObj, m.VideoObjOutLine, m.GlodObjOutline));
        }

        [Theory]
        [InlineData("UpCount", "Player.ArmyCounts", 1)]
        [InlineData("UpSpeed", "Player.ArmyAddSpeed", 2)]
        [InlineData("UpOutLine", "Player.OutlineGold", 3)]
        public void UpgradesPayGoldOrAskForARewardedAd(string method, string key, int slot)
        {
            Boot();
            // Going from level 1 to 2 costs the TBUpgrade row 2 price of the slot. The leading 0
            // lets slots 1 to 3 index the array directly.
            int cost = new[] { 0, Row(2).Slot1Cost, Row(2).Slot2Cost, Row(2).Slot3Cost }[slot];
            Run("click GameUIPanel " + method);
            Assert.Equal(2, Setting(key));
            // A fresh save starts with 200 gold.
            Assert.Equal(200 - cost, Gold);
            Output();
            Run("click GameUIPanel " + method);
            // The second click, with less gold left, asks for rewarded ad 10001 instead of paying.
            Assert.Contains("callJava(ShowRewardVideoAd, 10001)", Output());
            Run("ad 0");
            // An ad result of 0 leaves the level as it was, while a result of 2 grants it without
            // spending gold.
            Assert.Equal(2, Setting(key));
            Run("click GameUIPanel " + method, "ad 2");
            Assert.Equal(3, Setting(key));
            Assert.Equal(200 - cost, Gold);
        }

        [Theory]
        [InlineData(200, 1, 1, 1, "gold,gold,gold")]
        [InlineData(150, 2, 1, 1, "video,gold,gold")]
        [InlineData(150, 1, 2, 3, "gold,video,gray")]
        [InlineData(150, 1, 2, 2, "gold,gray,video")]
        [InlineData(50, 1, 1, 1, "gray,gray,video")]
        [InlineData(50, 2, 1, 2, "gray,video,gray")]
        [InlineData(50, 1, 2, 2, "video,gray,gray")]
        [InlineData(200, 5, 1, 1, "full,gold,gold")]
        public void UpgradeButtonsShowPriceVideoOnTheLowestUnaffordableOrGray(int gold, int count, int speed, int outline, string layout)
        {
            Boot();
            // Where no price is affordable, one button offers the video. Traced with 150 gold at
            // levels 1, 2, 2, the count upgrade is paid in gold and the two unaffordable buttons
            // tie at level 2. The video goes to the later one, OutLine.
            Assert.Equal(layout, Layout(gold, count, speed, outline));
        }

        [Fact]
        public void UpgradesAtTheLastRowAreFullAndIgnoreClicks()
        {
            Boot();
            // At level 5 every button is full even with no gold.
            Assert.Equal("full,full,full", Layout(0, 5, 5, 5));
            Assert.Equal("等级已满", Menu.GrowSpeedObj.transform.Find("Buttom/Level").GetComponent<Text>().text);
            Assert.Equal("————", Menu.OutLineGoldObj.transform.Find("Buttom/Gold/Count").GetComponent<Text>().text);
            Output();
            Run("click GameUIPanel UpCount", "click GameUIPanel UpSpeed", "click GameUIPanel UpOutLine");
            Assert.DoesNotContain("ShowRewardVideoAd", Output());
            // Clicks at full level neither ask for an ad nor change the level.
            Assert.Equal(new[] { 5, 5, 5 }, new[] { "Player.ArmyCounts", "Player.ArmyAddSpeed", "Player.OutlineGold" }.Select(Setting));
        }

        [Fact]
        public void OfflineEarningsPayTheBaseOrTheMultipliedGold()
        {
            Boot();
            Run("pause");
            DateTime stamp = DateTime.ParseExact(GameEntry.Setting.GetString("Player.Outline"), "MMddHHmm", CultureInfo.InvariantCulture);
            // Pausing stores the current time as an MMddHHmm stamp.
            Assert.InRange((DateTime.Now - stamp).TotalMinutes, 0, 2);
            Boot();
            // A stamp only minutes old opens no offline panel.
            Assert.Null(Form<OutlinePanel>("OutlinePanel"));

            // Five hours away pays four times row 1's Slot3Value, so the counted hours stop at
            // four.
            int pay = Row(1).Slot3Value * 4;
            GameEntry.Setting.SetString("Player.Outline", DateTime.Now.AddHours(-5).ToString("MMddHHmm"));
            Boot();
            Assert.Equal(pay.ToString(), Form<OutlinePanel>("OutlinePanel").GetGold2.text);
            Run("click OutlinePanel Leave", "wait 3");
            Assert.Null(Form<OutlinePanel>("OutlinePanel"));
            Assert.Equal(200 + pay, Gold);
            // Leaving pays the base amount and deletes the stamp.
            Assert.False(GameEntry.Setting.HasSetting("Player.Outline"));

            GameEntry.Setting.SetString("Player.Outline", DateTime.Now.AddHours(-5).ToString("MMddHHmm"));
            Boot();
            OutlinePanel panel = Form<OutlinePanel>("OutlinePanel");
            Output();
            Run("click OutlinePanel video");
            // The video button asks for rewarded ad 10007.
            Assert.Contains("callJava(ShowRewardVideoAd, 10007)", Output());
            int shown = int.Parse(panel.GetGold1.text);
            Run("ad 2", "wait 3");
            Assert.Null(Form<OutlinePanel>("OutlinePanel"));
            Assert.Equal(200 + pay + shown, Gold);
            Assert.Equal(0, shown % pay);
            // The multiplied amount is a whole 2 to 4 times the base, and it is added on top of
            // the earlier pay.
            Assert.InRange(shown / pay, 2, 4);

            // A stamp later in the calendar than now was written last year: four hours are paid.
            GameEntry.Setting.SetString("Player.Outline", DateTime.Now.AddDays(1).AddHours(1).ToString("MMddHHmm"));
            Boot();
            Assert.Equal(pay.ToString(), Form<OutlinePanel>("OutlinePanel").GetGold2.text);
        }

        [Fact]
        public void MenuPreviewsNewSkinsOnceShowsTheShopBadgeAndRunsTheTestTools()
        {
            Boot();
            Assert.False(Badge);
            // The reward box's Leave: the item got, still locked.
            GameEntry.Setting.SetString("Player.Armys", "[{\"Name\":\"Soldier01\",\"IsGet\":false,\"IsUnlock\":true},{\"Name\":\"Soldier02\",\"IsGet\":true,\"IsUnlock\":false}]");
            Output();
            // Closing SetPanel returns to the menu, which previews the got item with NewSkin.wav,
            // clears IsGet and lights the shop badge.
            Run("click GameUIPanel SetSound", "click SetPanel Leave", "wait 1");
            Assert.Contains("NewSkin.wav", Output());
            GameObject preview = Menu.ShopObj.GetComponentsInChildren<Transform>().Single(t => t.name == "GiftImg(Clone)").gameObject;
            Assert.Equal("Soldier02", preview.transform.Find("Image/Image").GetComponent<Image>().sprite.name);
            Assert.DoesNotContain("\"IsGet\":true", GameEntry.Setting.GetString("Player.Armys"));
            Assert.True(Badge);
            Run("click GameUIPanel SetSound", "click SetPanel Leave", "wait 1");
            // The second return shows no preview and plays no sound, but the badge stays on.
            Assert.False(preview.activeSelf);
            Assert.DoesNotContain("NewSkin.wav", Output());
            Assert.True(Badge);

            Run("type GameUIPanel gaiJinBi/InputField 5000", "click GameUIPanel TestXiuGaiJinBi");
            Assert.Equal(5000, Gold);
            Run("type GameUIPanel tiaoGuan/InputField 2", "click GameUIPanel TestTiaoGuan", "wait 1");
            Assert.Equal(1002, Setting("Player.Stage"));
            Assert.Equal(1002, Game.CurrentStageId);
            // Jumping to level 2 sets stage 1002 and loads its five cities.
            Assert.Equal(5, Game.cities.Count);
            Run("click GameUIPanel TestShanDang", "wait 1");
            Assert.Equal("200", Menu.GoldText.text);
            Assert.Equal(1001, Setting("Player.Stage"));
            // TestShanDang resets gold to 200 and the stage to 1001, and drops the stored
            // Soldier02 entry.
            Assert.DoesNotContain("Soldier02", GameEntry.Setting.GetString("Player.Armys"));
            Run("click GameUIPanel Remove");
            // Remove deletes the stored gold setting.
            Assert.False(GameEntry.Setting.HasSetting("Player.Gold"));
        }

        [Fact]
        public void StageJumpIgnoresAnUnknownLevelSortAndToolsRejectNonNumbers()
        {
            Boot();
            Run("type GameUIPanel tiaoGuan/InputField 9", "click GameUIPanel TestTiaoGuan");
            // An unknown level leaves the stage at 1001.
            Assert.Equal(1001, Setting("Player.Stage"));
            Run("type GameUIPanel gaiJinBi/InputField lots");
            // A non-numeric input throws FormatException, and gold stays 200.
            Assert.Throws<FormatException>(() => Menu.TestXiuGaiJinBi());
            Assert.Equal(200, Gold);
        }
    }
}

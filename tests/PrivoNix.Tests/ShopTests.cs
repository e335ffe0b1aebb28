/*
 * Drives the reward box, shop and settings screens with scripted clicks and taps, then checks the
 * saved item lists, the equipped looks and the log. Item lists are saved as JSON arrays of
 * PlayerArmys under setting keys. SaveList writes a two-item list and Items reads one back, so a
 * test can set up and inspect which items are unlocked. A rewarded unlock is granted with "ad 2"
 * and refused with "ad 0". Output is called and its result dropped wherever a later check should
 * see only the lines that follow.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PrivoNix.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PrivoNix.Tests
{
    public class ShopTests : GameTest
    {
        private static string Get(string key) => GameEntry.Setting.GetString(key);

        /// <summary>
        /// Deserializes the saved string on every call, so each read reflects the latest save
        /// rather than a cached list.
        /// </summary>
        private static List<PlayerArmys> Items(string listKey) => JsonConvert.DeserializeObject<List<PlayerArmys>>(Get(listKey));

        /// <summary>
        /// The default item (unlocked) and a second one in a saved list.
        /// </summary>
        private static void SaveList(string listKey, string first, string second, bool secondUnlocked = false)
        {
            // Index 0 is always unlocked and index 1 is locked unless asked otherwise, so the
            // tests tap item 1 to reach the locked case.
            GameEntry.Setting.SetString(listKey, JsonConvert.SerializeObject(new[] { new PlayerArmys { Name = first, IsUnlock = true }, new PlayerArmys { Name = second, IsUnlock = secondUnlocked } }));
        }

        /// <summary>
        /// Restarts on the same save with a full set of pieces at the given level: the menu opens the reward box.
        /// </summary>
        private void BootWithFullPieces(int level)
        {
            // The first boot only creates the save that the next lines write into.
            Boot();
            GameEntry.Setting.SetInt("Player.Level", level);
            GameEntry.Setting.SetInt("Player.Pieces", 1);
            // The second start reads level and pieces; a piece count of 1 is enough for the menu
            // to open the box, as the next line asserts.
            Boot();
            Assert.NotNull(Form<BoxGetPanel>("BoxGetPanel"));
            Output();
        }

        /// <summary>
        /// Item tiles are Buttons cloned from one prefab, so they are counted by the clone name.
        /// </summary>
        private static int ShownItems => Form<ShopPanel>("ShopPanel").GetComponentsInChildren<Button>().Count(b => b.gameObject.name == "Item(Clone)");

        [Fact]
        public void RewardBoxVideoUnlocksEquipsAndReportsTheItemOfTheLevel()
        {
            BootWithFullPieces(2);
            Assert.False(Items("Player.Bulidings").Single(i => i.Name == "City02").IsUnlock);
            // The one-second wait comes before the Video button is clicked, and "ad 2" grants the
            // reward.
            Run("wait 1", "click BoxGetPanel Video", "ad 2");
            string log = Output();
            // At level 2 the box reports gift 4, the row for City02.
            Assert.Contains("\"gifts\":\"4\",\"eventId\":\"GetGiftPackage\"", log);
            Assert.True(Items("Player.Bulidings").Single(i => i.Name == "City02").IsUnlock);
            Assert.Equal("City02", Get("Player.Buliding"));
            // Both the saved key and camp 0's live look change, so the item is equipped at once,
            // not only on the next start.
            Assert.Equal("City02", Game.GetCityLookByCamp(0));
            // Owned: the menu previews the new item once.
            Assert.Contains("NewSkin.wav", log);
            Assert.Null(Form<BoxGetPanel>("BoxGetPanel"));
            Assert.NotNull(Form<GameUiPanelForm>("GameUIPanel"));
        }

        [Fact]
        public void RewardBoxLeaveMarksTheItemGotButLocked()
        {
            BootWithFullPieces(2);
            Run("click BoxGetPanel Leave");
            string log = Output();
            Assert.Contains("NewSkin.wav", log);
            // Leaving still marks the item as got, so the new-skin sound plays and a full-screen
            // ad is shown, but the item stays locked and unequipped.
            Assert.Contains("ShowFullScreenAd", log);
            Assert.False(Items("Player.Bulidings").Single(i => i.Name == "City02").IsUnlock);
            Assert.Equal("City01", Get("Player.Buliding"));
            Assert.NotNull(Form<GameUiPanelForm>("GameUIPanel"));
            // Opened again for the next level's item, the box shows that item.
            GameEntry.Setting.SetInt("Player.Level", 3);
            Run("click GameUIPanel GetGift", "wait 1");
            // With the level raised to 3, the reopened box shows Soldier02, the same item the
            // level-3 row of the next theory unlocks.
            Assert.Equal("Soldier02", Form<BoxGetPanel>("BoxGetPanel").ToolImage.GetComponent<Image>().sprite.name);
        }

        [Theory]
        [InlineData(3, "Player.Army", "Soldier02", 5)]
        [InlineData(4, "Player.ArmyColor", "2", 6)]
        public void RewardBoxTakesTheShopRowOfThePlayerLevel(int level, string key, string item, int shopId)
        {
            BootWithFullPieces(level);
            Run("click BoxGetPanel Video", "ad 2");
            Assert.Contains("\"gifts\":\"" + shopId + "\"", Output());
            Assert.Equal(item, Get(key));
        }

        [Fact]
        public void RewardBoxPastTheLastUnlockLevelGivesNothing()
        {
            Boot();
            // Level 7 lies past the last unlocking level, so nothing is left to grant.
            GameEntry.Setting.SetInt("Player.Level", 7);
            // The menu opens past the last section: closing it grants no item.
            Boot();
            Run("click GameUIPanel GetGift", "wait 1");
            // No colour beyond the default has been unlocked.
            Assert.Single(Items("Player.ArmyColors"));
            BoxGetPanel box = Form<BoxGetPanel>("BoxGetPanel");
            // The Video button still shows and the opening throws nothing, but the answer below
            // grants and reports nothing.
            Assert.True(box.VideoBtn.gameObject.activeSelf);
            Assert.DoesNotContain("Exception", Output());
            Run("click BoxGetPanel Video", "ad 2");
            Assert.DoesNotContain("GetGiftPackage", Output());
            Assert.Equal("City01", Get("Player.Buliding"));
            Assert.Equal("Soldier01", Get("Player.Army"));
            Assert.Equal("1", Get("Player.ArmyColor"));
            Assert.NotNull(Form<GameUiPanelForm>("GameUIPanel"));
        }

        [Fact]
        public void ShopListsEquipsUnlocksPreviewsAndLeaves()
        {
            Boot();
            SaveList("Player.Bulidings", "City01", "City02");
            // The second army is saved unlocked, so tapping it equips it without an ad.
            SaveList("Player.Armys", "Soldier01", "Soldier02", true);
            SaveList("Player.ArmyColors", "1", "2");
            Run("click GameUIPanel OpenShop", "wait 2");
            Assert.Equal(2, ShownItems);
            // Preview battle: soldiers fly from the player's building to the other one, which then rises.
            Transform from = GameObject.Find("PlayerBuilding").transform, to = GameObject.Find("ArmyBuilding").transform;
            // A soldier clone more than 2 units from each building shows that soldiers are in
            // flight between them.
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Soldier01(Clone)" && t.position.x > from.position.x + 2f && t.position.x < to.position.x - 2f);

            // The shop opens on the army list, so this tap with no tab click picks Soldier02.
            Run("tap ShopPanel Item(Clone) 1");
            Assert.Equal("Soldier02", Get("Player.Army"));
            Assert.Equal("Soldier02", Game.GetSoldierLookByCamp(0));

            Run("click ShopPanel ChooseBuilding", "tap ShopPanel Item(Clone) 1");
            // City02 is locked, so tapping it asks for rewarded video 10002 instead of equipping
            // it.
            Assert.Contains("ShowRewardVideoAd,10002", Output());
            Run("ad 2");
            Assert.True(Items("Player.Bulidings")[1].IsUnlock);
            Assert.Equal("City02", Get("Player.Buliding"));
            Assert.Equal("City02", Game.GetCityLookByCamp(0));

            Run("click ShopPanel ChooseColor", "wait 2");
            Assert.Equal(2, ShownItems);
            // The other building's local height between 0.5 and 4.5 shows that it has risen.
            Assert.InRange(to.localPosition.y, 0.5f, 4.5f);
            Run("click ShopPanel Leave", "wait 1.5");
            Assert.NotNull(Form<GameUiPanelForm>("GameUIPanel"));
            // Leaving unloads the shop scene as well as bringing back the menu.
            Assert.DoesNotContain(AssetUtility.GetSceneAsset("Shop_Map"), GameEntry.Scene.GetLoadedSceneAssetNames());
            // The preview's tweens end with their time, though the objects they colour are gone.
            Output();
            Run("wait 1");
            Assert.DoesNotContain("Exception", Output());
        }

        [Theory]
        [InlineData("ChooseBuilding", "Player.Bulidings", "Player.Buliding", "City01", "City02", 1)]
        [InlineData("", "Player.Armys", "Player.Army", "Soldier01", "Soldier02", 2)]
        [InlineData("ChooseColor", "Player.ArmyColors", "Player.ArmyColor", "1", "2", 3)]
        public void ShopItemEquipsWhenUnlockedAndAsksAnAdWhenLocked(string tab, string listKey, string key, string first, string second, int type)
        {
            Boot();
            SaveList(listKey, first, second);
            // The army list is reached by tapping btnArmy, while the other two use their tab
            // buttons.
            Run("click GameUIPanel OpenShop", "wait 2", tab == "" ? "tap ShopPanel btnArmy" : "click ShopPanel " + tab);
            // Picks camp 0's live look for the item type; the colour id is turned into a string so
            // it compares with the saved value.
            string Look() => type == 1 ? Game.GetCityLookByCamp(0) : type == 2 ? Game.GetSoldierLookByCamp(0) : Game.GetColorIdByCamp(0).ToString();

            // A refused answer leaves item 1 locked and the equipped key on the default item.
            Run("tap ShopPanel Item(Clone) 1", "ad 0");
            Assert.False(Items(listKey)[1].IsUnlock);
            Assert.Equal(first, Get(key));

            Output();
            Run("tap ShopPanel Item(Clone) 1", "ad 2");
            // The skin_type in the report equals the theory's type, 1 to 3 for building, army and
            // colour.
            Assert.Contains("\"skin_type\":\"" + type + "\"", Output());
            Assert.True(Items(listKey)[1].IsUnlock);
            Assert.Equal(second, Get(key));
            Assert.Equal(second, Look());

            Output();
            Run("tap ShopPanel Item(Clone) 0");
            // Item 0 is already unlocked, so tapping it equips it with no ad request.
            Assert.DoesNotContain("ShowRewardVideoAd", Output());
            Assert.Equal(first, Get(key));
            Assert.Equal(first, Look());
        }

        [Fact]
        public void SettingsFlipShockMusicAndEffectsShowPrivacyAndLeave()
        {
            Boot();
            Run("click GameUIPanel SetSound", "wait 1");
            Output();
            // Turning the vibration setting off also switches the haptics off.
            Run("click SetPanel OutShockClick");
            Assert.False(GameEntry.Setting.GetBool("Player.Shock"));
            Assert.Contains("[haptics] active: False", Output());
            Run("click SetPanel OutMusicClick");
            Assert.False(GameEntry.Setting.GetBool("Player.Music"));
            // Turning music off stops the menu music, and the next click starts it again.
            Assert.Contains("[sound] stop Assets/GameAssets/UI/UISounds/MenuMusic.wav on Scene", Output());
            Run("click SetPanel OutMusicClick");
            Assert.True(GameEntry.Setting.GetBool("Player.Music"));
            Assert.Contains("[sound] play Assets/GameAssets/UI/UISounds/MenuMusic.wav on Scene", Output());
            Run("click SetPanel OutEffectClick");
            Assert.False(GameEntry.Setting.GetBool("Player.SoundEffect"));
            // Sound effects are off by this point, so neither of these clicks logs Click.wav.
            Run("click SetPanel OutShockClick", "click SetPanel Privacy");
            string log = Output();
            Assert.True(GameEntry.Setting.GetBool("Player.Shock"));
            Assert.Contains("[haptics] active: True", log);
            // Privacy opens the policy page through OpenURL.
            Assert.Contains("OpenURL http://www.game-studio.example/privacy.html", log);
            Assert.DoesNotContain("Click.wav", log);
            Run("click SetPanel Leave");
            // Leave closes the settings and returns to the menu.
            Assert.Null(Form<SetPanel>("SetPanel"));
            Assert.NotNull(Form<GameUiPanelForm>("GameUIPanel"));
        }
    }
}

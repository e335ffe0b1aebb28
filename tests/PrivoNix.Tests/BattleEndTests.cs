/*
 * Drives the booted game through script steps passed to the inherited Run (click a form's control,
 * drag from one city to another, wait, finish an ad) and checks what each way out of a battle
 * leaves behind: the open form, the gold, the saved Player.* settings, the saved city list and the
 * rebuilt board. Battle boots the game and starts stage 1001, and Win scripts the attacks. City,
 * Setting, Capture and Plane read or force state between steps, and AssertFreshBoard checks the
 * board that a test returns to.
 */
using UnityEngine;
using Xunit;

namespace PrivoNix.Tests
{
    public class BattleEndTests : GameTest
    {
        private void Battle()
        {
            // After StartGame, the 6 second wait comes before any test touches the cities.
            Boot();
            Run("click GameUIPanel StartGame", "wait 6");
        }

        // Stage 1001: city 1 takes the neutral city 2, then both take the AI's city 3.
        private static void Win()
        {
            // The attack on city 3 is repeated after 10 seconds, and the closing wait of 8 lets
            // those drags finish before the test asserts.
            Run("drag 1 2", "wait 30", "drag 1 3", "drag 2 3", "wait 10", "drag 1 3", "drag 2 3", "wait 8");
        }

        private static CityData City(int id) => Game.cities[id].GetCityData();

        private static int Setting(string key) => GameEntry.Setting.GetInt(key);

        /// <summary>
        /// Empties the city's army before reporting an attack from the given camp, and the tests
        /// rely on this to hand the city to that camp at once.
        /// </summary>
        private static void Capture(int id, int camp)
        {
            City(id).ArmyNum = 0;
            City(id).UnderAttack(camp);
        }

        /// <summary>
        /// Reads _Color from the property block of material 0 on the Plane under the named city,
        /// below the object tagged LevelRoot.
        /// </summary>
        private static Color Plane(string root)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            GameObject.FindGameObjectWithTag("LevelRoot").transform.Find(root + "/Plane").GetComponent<MeshRenderer>().GetPropertyBlock(block, 0);
            return block.GetColor(Shader.PropertyToID("_Color"));
        }

        // Stage 1001 holds cities 1-3, stage 1002 cities 4-8.
        private static void AssertFreshBoard(int stage, params int[] camps)
        {
            Assert.Equal(stage, Game.CurrentStageId);
            Assert.Equal(camps.Length, Game.cities.Count);
            for (int i = 0; i < camps.Length; i++)
            {
                // City ids start at 1 on stage 1001 and at 4 otherwise, so AssertFreshBoard(1002,
                // 0, -1, -1, 1, 2) expects city 4 in camp 0, cities 5 and 6 in camp -1, city 7 in
                // camp 1 and city 8 in camp 2.
                Assert.Equal(camps[i], City(i + (stage == 1001 ? 1 : 4)).CampId);
            }
            Assert.Empty(Game.ArmiesList);
        }

        [Theory]
        [InlineData(false, 300)]
        [InlineData(true, 500)]
        public void WinRewardsTheStageAndLeavesForTheNextBoard(bool byAd, int gold)
        {
            Battle();
            // Saved by an earlier win on this board: the new win replaces it.
            GameEntry.Setting.SetString("Player.CityData", "[{\"cityplanename\":\"City2\",\"CampId\":1}]");
            Win();
            Assert.Null(Form<UIFightForm>("UIFight"));
            Assert.Equal("100", Form<Winpanel>("WinPanel").Gold.text);
            Assert.Equal(2, Setting("Player.Level"));
            Assert.Equal(1, Setting("Player.Pieces"));
            Assert.Equal(1002, Setting("Player.Stage"));
            // The panel shows 100 and the total is then 300. Leaving keeps 300, and the ad path
            // must end at 500, which is 200 more.
            Assert.Equal(300, Gold);
            if (byAd)
            {
                Run("click WinPanel Video", "ad 2");
            }
            else
            {
                Run("click WinPanel Leave");
            }
            Run("wait 3");
            Assert.Equal(gold, Gold);
            // The served shop table unlocks something every level, so each win completes the pieces.
            Assert.Null(Form<Winpanel>("WinPanel"));
            Assert.NotNull(Form<BoxGetPanel>("BoxGetPanel"));
            Assert.Equal(0, Setting("Player.Pieces"));
            Assert.Contains("City02", GameEntry.Setting.GetString("Player.Bulidings"));
            // After the box panel, the saved list holds all three stage 1001 cities with camp 0
            // and no longer the single entry set before the win.
            Assert.Equal("[{\"cityplanename\":\"City1\",\"CampId\":0},{\"cityplanename\":\"City2\",\"CampId\":0},{\"cityplanename\":\"City3\",\"CampId\":0}]",
                GameEntry.Setting.GetString("Player.CityData"));

            Run("click BoxGetPanel Leave", "wait 1");
            Assert.Equal("2", Form<GameUiPanelForm>("GameUIPanel").CheckPointText.text);
            AssertFreshBoard(1002, 0, -1, -1, 1, 2);
            // The cities taken before (ShowCityLast) wear the player's plane colour, and follow a new one.
            ColorUtility.TryParseHtmlString("#" + GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(1).PlaneColor, out Color blue);
            // Row 1 of TBPropColor gives the colour before the refresh. After RefreshOcppyCity(3),
            // the taken city 2 must show row 3's colour, while city 4 keeps its earlier colour.
            Assert.Equal(blue, Plane("City2"));
            Color city4 = Plane("City4");
            Game.RefreshOcppyCity(3);
            ColorUtility.TryParseHtmlString("#" + GameEntry.DataTable.GetDataTable<TBPropColor>().GetDataRow(3).PlaneColor, out Color green);
            Assert.Equal(green, Plane("City2"));
            Assert.Equal(city4, Plane("City4"));
        }

        [Fact]
        public void NoWinWhileAnAIArmyMarches()
        {
            Battle();
            City(3).ArmyNum = 2;
            // Starts a march from AI city 3 so that a camp 1 army is on the board when city 3
            // falls half a second later; the win panel must not appear until that army is gone.
            GameEntry.Event.Fire(this, StartFightEventArgs.Create(3, 1, 1));
            Run("wait 0.5");
            Capture(3, 0);
            Run("wait 0.5");
            Assert.Contains(Game.ArmiesList, a => a.Camp == 1);
            Assert.Null(Form<Winpanel>("WinPanel"));
            Run("wait 10");
            Assert.DoesNotContain(Game.ArmiesList, a => a.Camp == 1);
            Assert.NotNull(Form<Winpanel>("WinPanel"));
        }

        // Pieces one short of the box; or a win past the shop's last unlock level (6).
        [Theory]
        [InlineData(-1, 1)]
        [InlineData(0, 6)]
        public void WinWithoutACompleteBoxGoesStraightToTheNextStage(int pieces, int level)
        {
            Boot();
            GameEntry.Setting.SetInt("Player.Pieces", pieces);
            GameEntry.Setting.SetInt("Player.Level", level);
            Run("click GameUIPanel StartGame", "wait 6");
            Win();
            // Captured before leaving, because without a box the saved armies must come out
            // unchanged.
            string armys = GameEntry.Setting.GetString("Player.Armys");
            Run("click WinPanel Leave", "wait 3");
            Assert.Null(Form<BoxGetPanel>("BoxGetPanel"));
            // The checkpoint shows the next level: level 1 gives "2" and level 6 gives "7".
            Assert.Equal((level + 1).ToString(), Form<GameUiPanelForm>("GameUIPanel").CheckPointText.text);
            Assert.Equal(armys, GameEntry.Setting.GetString("Player.Armys"));
            AssertFreshBoard(1002, 0, -1, -1, 1, 2);
        }

        [Fact]
        public void LossPaysATenthAndReturnsToTheResetBoard()
        {
            Battle();
            Capture(1, 1);
            Run("wait 0.5");
            Assert.Null(Form<UIFightForm>("UIFight"));
            Assert.Equal("10", Form<LostPanel>("LostPanel").GetGold.text);
            // The 10 shown on the panel brings the total to 210, and taking it via AddGold must
            // leave the main panel showing that same 210 while the stage stays at 1001.
            Assert.Equal(210, Gold);
            Run("click LostPanel AddGold", "wait 3");
            Assert.Null(Form<LostPanel>("LostPanel"));
            Assert.Equal("210", Form<GameUiPanelForm>("GameUIPanel").GoldText.text);
            Assert.Equal(1001, Setting("Player.Stage"));
            AssertFreshBoard(1001, 0, -1, 1);
        }

        [Fact]
        public void LossOnlyWhenTheLastPlayerCityFalls()
        {
            Battle();
            Run("drag 1 2", "wait 5");
            Assert.Equal(0, City(2).CampId);
            // City 2 is still the player's, so losing city 1 keeps the fight going; only the later
            // loss of city 2 opens LostPanel.
            Capture(1, 1);
            Run("wait 0.5");
            Assert.Null(Form<LostPanel>("LostPanel"));
            Assert.NotNull(Form<UIFightForm>("UIFight"));
            Capture(2, 1);
            Run("wait 0.5");
            Assert.NotNull(Form<LostPanel>("LostPanel"));
        }

        [Fact]
        public void LeavingABattleReturnsToTheMainMenuWithTheCameraReset()
        {
            Boot();
            Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            Vector3 home = camera.transform.localPosition;
            float fov = camera.fieldOfView;
            // The blank stage's level camera gets the pose a scene would give it.
            Camera level = GameObject.Find("LevelCamera1").GetComponent<Camera>();
            // The level camera is set 30 units up and 20 degrees narrower, so each assertion below
            // can tell which pose the main camera holds.
            level.transform.localPosition = home + Vector3.up * 30;
            level.fieldOfView = fov - 20;
            Run("click GameUIPanel StartGame", "wait 6", "drag 1 2", "click UIFight Leave");
            UIFightForm fight = Form<UIFightForm>("UIFight");
            Assert.True(fight.LeavePa.activeSelf);
            Run("click UIFight CloseLeave");
            Assert.False(fight.LeavePa.activeSelf);
            // Closing the leave prompt leaves the main camera on the level pose; only leaving the
            // battle restores the home pose and field of view.
            Assert.Equal(level.transform.localPosition, camera.transform.localPosition);
            Assert.Equal(level.fieldOfView, camera.fieldOfView);
            Run("click UIFight Leave", "click UIFight CloseInterface", "wait 1");
            Assert.Null(Form<UIFightForm>("UIFight"));
            Assert.NotNull(Form<GameUiPanelForm>("GameUIPanel"));
            Assert.Equal(home, camera.transform.localPosition);
            Assert.Equal(fov, camera.fieldOfView);
            AssertFreshBoard(1001, 0, -1, 1);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LeavePanelYesLeavesTheBattleAndNoOnlyCloses(bool yes)
        {
            Battle();
            // LeavePanel is opened directly: Yes must close the fight and show the main panel, and
            // No must only close the panel.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("LeavePanel"), Constant.UIGroupNames.DefaultGroup);
            Run(yes ? "click LeavePanel Yes" : "click LeavePanel No");
            Assert.Null(Form<LeavePanel>("LeavePanel"));
            Assert.Equal(!yes, Form<UIFightForm>("UIFight") != null);
            Assert.Equal(yes, Form<GameUiPanelForm>("GameUIPanel") != null);
        }
    }
}

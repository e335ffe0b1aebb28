/*
 * Drives the running game through Launcher commands and checks battle behaviour. The covered
 * behaviour runs from the menu-to-fight start sequence, through armies sent by drag, soldiers that
 * meet and die, and city capture and growth, to the three AI states and army batching. Each test
 * boots first, sets up the board by writing to the city data that City returns, and then either
 * waits on Launcher time or calls CityData, Army and AIAgent members directly. Orders runs a lone
 * AI agent for one cooldown and records the StartFightEventArgs it fires, so the AI tests can set
 * a board and compare it with the sends it produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework.Event;
using PrivoNix.Example;
using UnityEngine;
using Xunit;

namespace PrivoNix.Tests
{
    public class BattleTests : GameTest
    {
        /// <summary>
        /// The tests set ArmyNum and CampId on the returned object and expect the running game to
        /// act on those values.
        /// </summary>
        private static CityData City(int id) => Game.cities[id].GetCityData();

        // Starts a battle from the main menu and waits for the fight form.
        private static void StartBattle()
        {
            Run("click GameUIPanel StartGame");
            // The loop is capped at 150 frame steps, so a fight form that never opens ends it
            // quietly. The asserts that follow a call then fail instead.
            for (int i = 0; i < 150 && Launcher.Form("UIFight") == null; i++)
            {
                Launcher.Wait(Launcher.FrameStep);
            }
        }

        [Fact]
        public void StartGameMovesTheCameraThenOpensTheFightWithGrowingCitiesAndTheAI()
        {
            // Timeline traced below: at 0.5 s the camera has moved but is still zooming. At 2.2 s
            // the fight form is open and every city spawns. At 5.4 s city 1 has grown by exactly
            // one.
            Boot();
            // The stage camera of the scene gets a pose and view of its own; camp 1 reaches its AI's threshold.
            Transform level = GameObject.Find("LevelCamera1").transform;
            level.localPosition = new Vector3(0, 30, 0);
            level.GetComponent<Camera>().fieldOfView = 40;
            Camera main = GameObject.Find("Main Camera").GetComponent<Camera>();
            City(3).ArmyNum = 30;
            Run("click GameUIPanel StartGame");
            Assert.NotNull(Form<GoPanelForm>("GoPanel"));
            Assert.Null(Form<GameUiPanelForm>("GameUIPanel"));
            Launcher.Wait(0.5f);
            Assert.Equal(level.localPosition, main.transform.localPosition);
            // The position already equals the level camera's at 0.5 s, but the field of view lies
            // strictly between its ends. So the view is blended over time and not set at once.
            Assert.InRange(main.fieldOfView, 40.5f, 59.5f);
            Assert.Null(Form<UIFightForm>("UIFight"));
            // No city spawns before the fight form is open.
            Assert.All(Game.cities.Values, c => Assert.False(c.IsSpawn));
            Launcher.Wait(1.7f);
            Assert.Equal(40f, main.fieldOfView);
            Assert.NotNull(Form<UIFightForm>("UIFight"));
            Assert.All(Game.cities.Values, c => Assert.True(c.IsSpawn));
            int troops = City(1).ArmyNum;
            Launcher.Wait(3.2f);
            // In the 3.2 s after the fight opens, city 1 gains exactly one troop.
            Assert.Equal(troops + 1, City(1).ArmyNum);
            Assert.Contains(Game.ArmiesList, a => a.Camp == 1 && a.fromCityId == 3);
        }

        [Fact]
        public void UIMainFormStartButtonStartsTheBattle()
        {
            Boot();
            // Closed and opened again, the form announces one start a click.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("UIMainForm"), Constant.UIGroupNames.DefaultGroup);
            GameEntry.UI.CloseUIForm(Form<UIMainForm>("UIMainForm"));
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("UIMainForm"), Constant.UIGroupNames.DefaultGroup);
            int starts = 0;
            // Subscribing after the reopen and expecting exactly 1 shows that one tap fires one
            // start, although the form has been opened twice.
            GameEntry.Event.Subscribe(GameStartEventArgs.EventId, (s, e) => starts++);
            Run("tap UIMainForm startBtn");
            Launcher.Wait(2.2f);
            Assert.Equal(1, starts);
            Assert.NotNull(Form<UIFightForm>("UIFight"));
            Assert.True(Game.cities[1].IsSpawn);
        }

        [Fact]
        public void DragSendsAnArmyThatCapturesAForeignCityAndReinforcesAnOwnOne()
        {
            Boot();
            // Buying the first count upgrade before the battle makes city 1 start with the 15
            // troops asserted below.
            Run("click GameUIPanel UpCount");
            StartBattle();
            Assert.Equal(15, City(1).ArmyNum);
            Run("drag 1 2");
            Army army = Assert.Single(Game.ArmiesList);
            Assert.Equal((1, 2, 0), (army.fromCityId, army.toCityId, army.Camp));
            Launcher.Wait(1.5f);
            // Halfway through the march, city 2 is still neutral (-1) but its garrison is already
            // worn down below 10.
            Assert.Equal(-1, City(2).CampId);
            Assert.InRange(City(2).ArmyNum, 1, 9);
            Launcher.Wait(1.5f);
            // Once the march ends, city 2 belongs to camp 0 with the 5 attackers left over, and
            // the army is gone.
            Assert.Equal((0, 5), (City(2).CampId, City(2).ArmyNum));
            Assert.Empty(Game.ArmiesList);
            int home = City(1).ArmyNum;
            // Sending back to an own city adds the whole army: city 1 ends at home + 5 and city 2
            // at 0.
            Run("drag 2 1", "wait 0.7");
            // The soldiers shown again for this march fan out before heading straight.
            Vector3 a = Game.cities[2].transform.position, b = Game.cities[1].transform.position;
            // The cross product of the march vector a→b with a soldier's offset from a, both in
            // the xz plane, equals |ab| times the soldier's distance from the line. Comparing it
            // with |ab| therefore passes when some soldier is more than one unit off the straight
            // path.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Soldier>(), s => Math.Abs((b.x - a.x) * (s.transform.position.z - a.z) - (b.z - a.z) * (s.transform.position.x - a.x)) > new Vector2(b.x - a.x, b.z - a.z).magnitude);
            Launcher.Wait(1.3f);
            Assert.Equal((0, home + 5), (City(2).ArmyNum, City(1).ArmyNum));
            // A garrison of one marches, and its army ends when the soldier arrives.
            City(2).ArmyNum = 1;
            Run("drag 2 1", "wait 2");
            // The whole garrison of one leaves: nothing stays behind in city 2.
            Assert.Equal(0, City(2).ArmyNum);
            Assert.Empty(Game.ArmiesList);
        }

        [Fact]
        public void AICampSendsWithinItsCooldownAndMeetingSoldiersDieWithADeathEffect()
        {
            Boot();
            City(3).ArmyNum = 30; // 60 % of its limit 50: the attack AI sends it after its 3 s cooldown
            StartBattle();
            // At 2.8 s nothing has been sent and by 3.2 s exactly one army exists, which places
            // the AI's first send between the two.
            Launcher.Wait(2.8f);
            Assert.Empty(Game.ArmiesList);
            Launcher.Wait(0.4f);
            Army ai = Assert.Single(Game.ArmiesList);
            Assert.Equal((3, 2, 1), (ai.fromCityId, ai.toCityId, ai.Camp));
            // The player marches from city 1 to city 3 while the AI marches from city 3 to city 2,
            // so soldiers of both camps meet on the way.
            Run("drag 1 3");
            int[] died = new int[2];
            bool effect = false;
            for (int f = 0; f < 60; f++)
            {
                // Positions are captured before the frame step, so a soldier removed during that
                // frame still has its last place to test.
                var field = UnityEngine.Object.FindObjectsOfType<Soldier>().Select(s => (s.GetSoldierData(), s.transform.position)).ToList();
                Launcher.Wait(Launcher.FrameStep);
                // A soldier gone while still away from its goal city died.
                foreach (var (d, p) in field)
                {
                    Vector3 goal = Game.cities[d.GoalCity].transform.position;
                    // A soldier that vanishes within 2.5 units of its goal city in the xz plane
                    // counts as an arrival, not a death.
                    if (!GameEntry.Entity.HasEntity(d.Id) && new Vector2(p.x - goal.x, p.z - goal.z).magnitude > 2.5f)
                    {
                        // The count is indexed by CampId, and only camps 0 and 1 march here.
                        died[d.CampId]++;
                    }
                }
                // The result is OR-ed over all 60 frames, so a single frame showing the named
                // effect is enough.
                effect |= UnityEngine.Object.FindObjectsOfType<DeathEffect>().Any(e => e.name == "Kulou");
            }
            Assert.True(died[0] > 0 && died[1] > 0);
            Assert.True(effect);
            // The check expects TBAudio row 12's sound played on the UI.
            Assert.Contains(AssetUtility.GetUISoundAsset(GameEntry.DataTable.GetDataTable<TBAudio>().GetDataRow(12).AudioName) + " on UI", Output());
        }

        [Fact]
        public void OpposingSoldiersDieOnlyWhenCloserThanOneUnit()
        {
            Boot();
            StartBattle();
            // Firing the event sends camp 1 from city 3 to city 2 at once, without waiting for an
            // AI cooldown.
            GameEntry.Event.Fire(this, StartFightEventArgs.Create(3, 2, 1));
            Run("drag 1 2", "wait 0.4");
            var soldiers = UnityEngine.Object.FindObjectsOfType<Soldier>();
            Soldier[] own = soldiers.Where(s => s.GetSoldierData().CampId == 0).ToArray();
            Soldier[] ai = soldiers.Where(s => s.GetSoldierData().CampId == 1).ToArray();
            // The two pairs sit 30 units apart in z, so each soldier can only meet its partner.
            // The first pair is 0.9 apart and the second is 1.1 apart.
            own[1].transform.position = new Vector3(0, 8, 50);
            ai[3].transform.position = new Vector3(0.9f, 8, 50);
            own[2].transform.position = new Vector3(1.1f, 8, 80);
            ai[0].transform.position = new Vector3(0, 8, 80);
            // One frame is enough for the close pair to be removed.
            Launcher.Wait(Launcher.FrameStep);
            Assert.False(GameEntry.Entity.HasEntity(own[1].GetSoldierData().Id));
            Assert.False(GameEntry.Entity.HasEntity(ai[3].GetSoldierData().Id));
            Assert.True(GameEntry.Entity.HasEntity(own[2].GetSoldierData().Id));
            Assert.True(GameEntry.Entity.HasEntity(ai[0].GetSoldierData().Id));
        }

        [Fact]
        public void UnderAttackCapturesTheCityWhenItsGarrisonRunsOut()
        {
            Boot();
            CityData city = City(2);
            // After boot, city 2 is neutral with a limit of 10.
            Assert.Equal((-1, 10), (city.CampId, city.Limite));
            city.ArmyNum = 1;
            // An attack on a garrison of 1 only takes the troop, and the city stays neutral at 0.
            city.UnderAttack(1);
            Assert.Equal((-1, 0), (city.CampId, city.ArmyNum));
            Output();
            // The next attack on the empty city captures it: camp 1 holds it with one troop, and
            // its limit becomes 50. No Capture sound plays for camp 1.
            city.UnderAttack(1);
            Assert.Equal((1, 1, 50), (city.CampId, city.ArmyNum, city.Limite));
            Assert.DoesNotContain("Capture", Output());
            city.ArmyNum = 0;
            // A capture by camp 0 plays Capture.wav. The earlier Output call cleared the log, so
            // only this capture is seen.
            city.UnderAttack(0);
            Assert.Equal((0, 1), (city.CampId, city.ArmyNum));
            Assert.Contains("Capture.wav", Output());
        }

        [Fact]
        public void SpawnGrowsUpToTheLimitButLeavesAGarrisonAboveIt()
        {
            Boot();
            CityData city = City(2);
            city.ArmyNum = 9;
            // The first Spawn at 9 adds nothing and the second adds one. At the limit of 10 growth
            // stops, and a garrison of 12 above the limit is kept, not cut.
            city.Spawn();
            Assert.Equal(9, city.ArmyNum);
            city.Spawn();
            Assert.Equal(10, city.ArmyNum);
            city.Spawn();
            Assert.Equal(10, city.ArmyNum);
            city.ArmyNum = 12;
            city.Spawn();
            Assert.Equal(12, city.ArmyNum);
        }

        // What an AI of the given TBAI row, playing camp 1, sends after its cooldown on the board as it stands.
        private static List<(int, int)> Orders(int aiRow)
        {
            var orders = new List<(int, int)>();
            // The handler records FromCity and ToCity of every StartFightEventArgs fired while the
            // agent runs.
            EventHandler<GameEventArgs> record = (s, e) => orders.Add((((StartFightEventArgs)e).FromCity, ((StartFightEventArgs)e).ToCity));
            GameEntry.Event.Subscribe(StartFightEventArgs.EventId, record);
            AIAgent agent = new AIAgent();
            // The agent plays camp 1 with the AI type of the given TBAI row.
            agent.Init(aiRow, 1);
            agent.Start();
            // 3.2 s covers the 3 s cooldown once, so only the first round of sends is recorded.
            Launcher.Wait(3.2f);
            // Stopping the agent and unsubscribing lets a test call Orders again on a changed
            // board without earlier orders mixing in.
            agent.StopAndDstroy();
            GameEntry.Event.Unsubscribe(StartFightEventArgs.EventId, record);
            return orders;
        }

        [Fact]
        public void AttackStateSendsEveryCityOverItsFlooredShareAtTheNeutralOrElseTheNearestEnemy()
        {
            Boot();
            // For AI row 1, 29 of city 3's limit of 50 sends nothing and 30 sends, so the
            // threshold sits at 30.
            City(3).ArmyNum = 29;
            Assert.Empty(Orders(1));
            City(3).ArmyNum = 30;
            City(1).CampId = -1;
            City(2).CampId = 0;
            // A neutral city 1 is chosen ahead of the enemy city 2.
            Assert.Equal(new[] { (3, 1) }, Orders(1));
            City(1).CampId = 0;
            // With no neutral city left, city 3 attacks city 2, the nearer of the two enemies.
            Assert.Equal(new[] { (3, 2) }, Orders(1));
            City(2).CampId = 1;
            City(2).ArmyNum = 30;
            // Once city 2 is camp 1's and above the threshold, both cities send to city 1, the
            // only enemy. They are recorded in the order (2, 1), (3, 1).
            Assert.Equal(new[] { (2, 1), (3, 1) }, Orders(1));
        }

        [Fact]
        public void DefenseStateGoesToTheNeutralElseAnotherOwnCityElseTheEnemy()
        {
            Boot();
            // For AI row 2, 24 troops send nothing and 25 send.
            City(3).ArmyNum = 24;
            Assert.Empty(Orders(2));
            City(3).ArmyNum = 25;
            // The neutral city 2 is the first choice.
            Assert.Equal(new[] { (3, 2) }, Orders(2));
            City(2).CampId = 1;
            City(1).CampId = -1;
            // When city 1 is the neutral one, it is the target even though city 2 is now camp 1's.
            Assert.Equal(new[] { (3, 1) }, Orders(2));
            City(1).CampId = 0;
            City(2).ArmyNum = 10;
            // With no neutral city, city 3 reinforces its own city 2.
            Assert.Equal(new[] { (3, 2) }, Orders(2));
            City(2).CampId = 0;
            // With no neutral or other own city, city 3 sends to an enemy, here city 2.
            Assert.Equal(new[] { (3, 2) }, Orders(2));
        }

        [Fact]
        public void ManiaStateAttacksTheForeignCityWithFewestTroopsBelowItsOwn()
        {
            Boot();
            // For AI row 3, 34 troops send nothing and 35 send.
            City(3).ArmyNum = 34;
            Assert.Empty(Orders(3));
            City(3).ArmyNum = 35;
            City(1).ArmyNum = 20;
            // City 2 is chosen over city 1 with 20, so it holds fewer troops.
            Assert.Equal(new[] { (3, 2) }, Orders(3));
            City(2).ArmyNum = 25;
            // With city 2 at 25, city 1's 20 is the fewest, so city 1 becomes the target.
            Assert.Equal(new[] { (3, 1) }, Orders(3));
            City(1).ArmyNum = 35;
            City(2).ArmyNum = 40;
            // Neither 35 nor 40 is below city 3's 35, so no city qualifies and nothing is sent.
            Assert.Empty(Orders(3));
        }

        [Fact]
        public void ArmyLeavesInBatchesOfFiveThenTheRest()
        {
            Boot();
            City(1).ArmyNum = 12;
            Army army = new Army();
            // The army goes from city 1 to city 2 for camp 0.
            army.Init(1000, 1, 2, 0);
            var left = new List<(int, int)>();
            for (int i = 0; i < 4; i++)
            {
                army.SpawnSolider();
                left.Add((City(1).ArmyNum, army.totalNum));
            }
            // Trace from 12 troops: the first call leaves 7 at home with 5 sent, the second 2 and
            // 10, and the third sends the last 2 for 12. The fourth call, with nothing left,
            // changes nothing.
            Assert.Equal(new[] { (7, 5), (2, 10), (0, 12), (0, 12) }, left);
            Launcher.Wait(Launcher.FrameStep);
            // ArmyNum matches the 12 sent only after a frame step, while totalNum counts them at
            // once.
            Assert.Equal(12, army.ArmyNum);
        }

        [Fact]
        public void FightFormKeepsRunningWhenThePlayerHoldsUnderOnePercent()
        {
            Boot();
            StartBattle();
            // The player's troops are emptied and camp 1 holds 50, so the player's share is far
            // under one percent.
            City(1).ArmyNum = 0;
            City(3).ArmyNum = 50;
            Launcher.Wait(1);
            Run("drag 1 2");
            // A drag from the empty city shows no hand, and nothing in the output mentions an
            // exception.
            Assert.False(Form<UIFightForm>("UIFight").Hand.activeSelf);
            Assert.DoesNotContain("Exception", Output());
        }
    }
}

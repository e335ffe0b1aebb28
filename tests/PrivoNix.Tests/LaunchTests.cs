/*
 * Checks a first launch on a fresh save and the loading panel's response to LoadingUiEventArgs. On
 * launch, the level maps are loaded, the stage is 1001, the menu shows 200 gold and level 1, menu
 * music plays, and the loading panel is already closed.
 */
using System.Collections.Generic;
using PrivoNix.Example;
using Xunit;

namespace PrivoNix.Tests
{
    public class LaunchTests : GameTest
    {
        [Fact]
        public void LaunchOpensTheMainMenuWithFirstRunData()
        {
            Boot();
            Assert.Equal(8, GameEntry.DataTable.GetDataTable<TBLevelMap>().Count);
            Assert.Equal(1001, GameEntry.Setting.GetInt("Player.Stage"));
            Assert.Null(Form<LoadingPanel>("LoadingPanel"));
            GameUiPanelForm menu = Form<GameUiPanelForm>("GameUIPanel");
            Assert.Equal("200", menu.GoldText.text);
            Assert.Equal("1", menu.CheckPointText.text);
            Assert.Contains("[sound] play Assets/GameAssets/UI/UISounds/MenuMusic.wav on Scene", Output());
        }

        [Fact]
        public void LoadingPanelClosesOnceTheMainUiWasSeenAndProgressReachedNineTenths()
        {
            // Without the waiting in Boot, the loading panel is still open.
            Launcher.Boot(SaveFile);
            LoadingPanel panel = Form<LoadingPanel>("LoadingPanel");
            object sender = new object();
            List<(float, bool)> seen = new List<(float, bool)>();
            GameEntry.Event.Subscribe(LoadingUiEventArgs.EventId, (s, e) => { if (s == sender) seen.Add((panel.pro.value, panel.gameObject.activeSelf)); });
            // Trace: 0.95 without the main UI shows and stays open, and 0.5 with it shows but
            // stays open. Then -1 is ignored, 0.9 closes the panel since the main UI was seen, and
            // the final 0.3 changes nothing.
            foreach ((float progress, bool mainUi) in new[] { (0.95f, false), (0.5f, true), (-1f, false), (0.9f, false), (0.3f, true) })
            {
                GameEntry.Event.Fire(sender, LoadingUiEventArgs.Create(progress, mainUi));
            }
            Launcher.Wait(Launcher.FrameStep);
            Assert.Equal(new[] { (0.95f, true), (0.5f, true), (0.5f, true), (0.9f, false), (0.9f, false) }, seen.ToArray());

            // Opened again, the panel follows the progress anew and closes itself again.
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("LoadingPanel"), Constant.UIGroupNames.TipGroup);
            // Reopening reuses the same panel instance, which again closes on 0.95 with the main
            // UI seen.
            Assert.Same(panel, Form<LoadingPanel>("LoadingPanel"));
            GameEntry.Event.Fire(sender, LoadingUiEventArgs.Create(0.95f, true));
            Launcher.Wait(Launcher.FrameStep);
            Assert.Equal(0.95f, panel.pro.value);
            Assert.False(panel.gameObject.activeSelf);
        }
    }
}

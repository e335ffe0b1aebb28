using Xunit;

namespace PrivoNix.Tests
{
    public class LaunchTests : GameTest
    {
        [Fact]
        public void LaunchOpensTheMainMenuWithFirstRunData()
        {
            Boot();
            Assert.Equal(5, GameEntry.DataTable.GetDataTable<TBLevelMap>().Count);
            Assert.Equal(1001, GameEntry.Setting.GetInt("Player.Stage"));
            Assert.Null(Form<LoadingPanel>("LoadingPanel"));
            GameUiPanelForm menu = Form<GameUiPanelForm>("GameUIPanel");
            Assert.Equal("200", menu.GoldText.text);
            Assert.Equal("1", menu.CheckPointText.text);
            Assert.Contains("[sound] play Assets/GameAssets/UI/UISounds/MenuMusic.wav on Scene", Output());
        }
    }
}

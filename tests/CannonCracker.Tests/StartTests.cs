/*
 * Starts the game on a new save folder and checks that the title logic is active, that its first
 * screen is the title scene, and that the Start button reads Play.
 */
using Xunit;

namespace CannonCracker.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsAtTheTitleScreenWithItsTexts()
        {
            GameHost.Start(GameHost.NewSaveFolder());

            CCCMenuMainOld title = CLogicManager.Instance.GetLogic<CCCMenuMainOld>();

            Assert.NotNull(title);
            Assert.Equal("Scn_Titlescreen", title.GuiScreens[0].SceneName);
            Assert.Equal("Play", title.FindElement("GuiButton_Start").GetComponent<tk2dTextMesh>().text);
        }
    }
}

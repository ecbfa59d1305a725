/*
 * Drives the game through its login screens against an in-process game server, then checks the
 * login state, the ids the client keeps and the message boxes it shows. StartServer must run
 * before GameHost.Start builds the game. It picks two free loopback ports, starts the server on
 * them and points the client's app info at them; MatchTests, MultiplayerTests and ProgressTests
 * reuse it. Each test then clicks named buttons and waits with RunUntil, because the server's
 * replies arrive across frames.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace CannonCracker.Tests
{
    // The game logs in to the game server stand-in, started in-process on free ports.
    public class LoginTests
    {
        internal static void StartServer()
        {
            // ServerName gets the HTTP port's /serverlist path and ServerPort gets the other port,
            // so the client is given both addresses.
            int port = FreePort(), http = FreePort();
            CGameServer.Start(port, http, GameHost.NewSaveFolder());
            CCCAppInfo.ServerName = "http://localhost:" + http + "/serverlist";
            CCCAppInfo.ServerPort = port;
        }

        static int FreePort()
        {
            // Binding to port 0 lets the OS choose an unused loopback port. The listener is
            // stopped at once and only the number is kept.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // The message box on screen with that identifier, null if there is none.
        static CCCPopupRequester Popup(string _Identifier)
        {
            CCCPopupRequester popup = CLogicManager.Instance.GetLogic<CCCPopupRequester>();
            // Only the one popup logic CLogicManager returns is checked, so a popup with a
            // different identifier also gives null.
            return popup != null && popup.Identifier == _Identifier ? popup : null;
        }

        [Fact]
        public void StartButtonLogsInANewPlayerWithTheIdTheServerGaveIt()
        {
            StartServer();
            GameHost.Start(GameHost.NewSaveFolder());

            GameHost.Click("GuiButton_Start");

            // Login completes over several frames. RunUntil steps up to 3000 frames, and the
            // assert fails if LOGGED_IN never arrives.
            Assert.True(GameHost.RunUntil(() => CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN));
            // Single throws unless the server holds exactly one user, so the Start click must have
            // created exactly one account.
            int id = CGameServer.Users.All.Single().m_Id;
            Assert.Equal(id, CConnectionManager.Instance.OwnUserId());
            Assert.Equal(id, CGameManager.Instance.LocalPlayer.Id);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheGamesMessageThenTheRightOneLogsIn()
        {
            StartServer();
            CGameServer.Users.Create("alice@example.com", "secret1");
            GameHost.Start(GameHost.NewSaveFolder());

            // Each field is filled by clicking it, setting the keyboard text and running frames,
            // so the game reads the text before Continue is clicked.
            GameHost.Click("GuiButton_EmailLogin");
            GameHost.Run(2);
            EngineHost.SetKeyboardText("alice@example.com");
            GameHost.Run(2);
            GameHost.Click("GuiButton_Continue");
            GameHost.Click("GuiButton_Name");
            EngineHost.SetKeyboardText("secret2");
            GameHost.Run(2);
            GameHost.Click("GuiButton_Continue");

            Assert.True(GameHost.RunUntil(() => Popup("InvalidPassword") != null));
            CGuiTextBox message = Popup("InvalidPassword").FindElement("GuiTextBox_MessageText") as CGuiTextBox;
            // The text is compared with localisation entry 1001092 rather than a literal, so the
            // check follows the loaded texts.
            Assert.Equal(CDralaviaLocaManager.GetInstance().Get(1001092), message.Text);
            Assert.Equal(CCELoginState.NOT_RECOGNIZED, CCCLoginManager.Instance.GetState());

            // OK asks for a new password and says so; then the right one logs in
            GameHost.Click("BtnOkCenter");
            Assert.True(GameHost.RunUntil(() => Popup("PasswordResetInfo") != null));
            GameHost.Click("BtnOkCenter");
            GameHost.Click("GuiButton_Name");
            EngineHost.SetKeyboardText("secret1");
            GameHost.Run(2);
            GameHost.Click("GuiButton_Continue");
            Assert.True(GameHost.RunUntil(() => CCCLoginManager.Instance.GetState() == CCELoginState.LOGGED_IN));
        }

        [Fact]
        public void LostConnectionOnTheHubShowsNetworkProblems()
        {
            StartServer();
            GameHost.Start(GameHost.NewSaveFolder());
            CCCLoginManager.Instance.SkipBaseTutorial = true;
            GameHost.Click("GuiButton_Start");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null));

            // Stopping the server while the hub is up cuts the client's connection. The game must
            // notice this on its own and show the NetworkProblems box with localisation entry
            // 60000.
            CGameServer.Stop();

            Assert.True(GameHost.RunUntil(() => Popup("NetworkProblems") != null));
            CGuiTextBox message = Popup("NetworkProblems").FindElement("GuiTextBox_MessageText") as CGuiTextBox;
            Assert.Equal(CDralaviaLocaManager.GetInstance().Get(60000), message.Text);
        }
    }
}

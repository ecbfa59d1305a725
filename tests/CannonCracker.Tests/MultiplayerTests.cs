/*
 * Plays matches between two logged-in players on one in-process server. The asynchronous test logs
 * the defender and then the attacker in one after the other in this process; each LogIn restarts
 * the engine through GameHost.Start. Afterwards the defender logs back in on its own save folder
 * to read the report. The live test drives the second player through SecondClient, calling this
 * class's static helpers by name with Call. RunBoth steps both clients frame by frame, so each
 * side handles the other's network messages.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace CannonCracker.Tests
{
    // Player against player on the game server stand-in (in-process, free ports). The second player of a live match runs
    // in a load context of its own (SecondClient); the helpers below run on whichever side calls them.
    public class MultiplayerTests : IDisposable
    {
        public void Dispose()
        {
            CGameServer.Stop();
        }

        // A player logs in and lands on the hub; its id.
        static int LogIn(string _ServerName, int _ServerPort, string _SaveFolder)
        {
            // The address is passed in rather than read on the spot. On the second client
            // CCCAppInfo is that load context's own copy, which StartServer has not set.
            CCCAppInfo.ServerName = _ServerName;
            CCCAppInfo.ServerPort = _ServerPort;
            GameHost.Start(_SaveFolder);
            CCCLoginManager.Instance.SkipBaseTutorial = true;
            GameHost.Click("GuiButton_Start");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null));
            GameHost.Run(30);
            return CGameManager.Instance.LocalPlayer.Id;
        }

        /// <summary>
        /// Frame stepping wrapped as a method of this class, so SecondClient can call it by name on
        /// its side.
        /// </summary>
        static void Run(int _Frames)
        {
            GameHost.Run(_Frames);
        }

        // As the campaign map's live battle button: the player waits for a live opponent.
        static void WaitForOpponent()
        {
            CDralaviaMasterManager.Instance.AddManager<CCCMatchmakingManager>("MatchmakingManager");
            // One frame is run so the newly added manager gets its first update.
            GameHost.Run(1);
        }

        static bool MatchStarted()
        {
            return CCCMatchManager.Instance != null && CCCMatchManager.Instance.MatchStart;
        }

        // The match's end on this side (winner, the fight's winner id), null until then.
        static string Result()
        {
            CCCMatchManager match = CCCMatchManager.Instance;
            // Gives a string such as "Player1 17", made of the winner's player type and the
            // fight's winner id. Being a string, it compares with Assert.Equal whichever load
            // context produced it.
            return match != null && match.MatchFinished ? match.Winner + " " + match.Fight.WinnerId : null;
        }

        static bool RunBoth(SecondClient _B, Func<bool> _Done, int _MaxFrames = 3000)
        {
            // Each frame advances this client, then the second one through Call, then sleeps 2 ms
            // for network replies. _Done is checked before every frame and once more at the end.
            for (int i = 0; i < _MaxFrames && !_Done(); i++)
            {
                GameHost.Run(1);
                _B.Call(typeof(MultiplayerTests), "Run", 1);
                Thread.Sleep(2);
            }
            return _Done();
        }

        [Fact]
        public void AnAttackOnAFortressTheServerHoldsIsReportedToItsDefender()
        {
            LoginTests.StartServer();
            string defenderSave = GameHost.NewSaveFolder();
            int defender = LogIn(CCCAppInfo.ServerName, CCCAppInfo.ServerPort, defenderSave);
            GameHost.Click("GuiButton_StartBattle");
            // The defender's StartBattle click must leave a fortress in the server's user record
            // before the attacker can be sent against it.
            Assert.True(GameHost.RunUntil(() => CGameServer.Users.Get(defender).m_Fortresses.Count > 0));

            // Logging the attacker in restarts the engine in this process. From here on only the
            // defender's server data remains.
            int attacker = LogIn(CCCAppInfo.ServerName, CCCAppInfo.ServerPort, GameHost.NewSaveFolder());
            int coins = CGameManager.Instance.IngameCoins;
            CCCMatchmakingManager.StartAsyncMatch(defender, CGameServer.Users.Get(defender).m_Level);
            Assert.True(GameHost.RunUntil(MatchStarted));
            CCCMatchManager match = CCCMatchManager.Instance;
            for (int i = 0; i < 600 && !match.MatchFinished; i++)
            {
                MatchTests.FireAt(match.GetController(PlayerType.Player2).Weapons[0].transform.position);
                GameHost.Run(10);
            }
            CCCBaseFight fight = match.Fight;
            Assert.Equal(FightCategory.PVE, fight.Category);
            // Either side may win, so both id pairs are sorted before they are compared.
            Assert.Equal(new[] { attacker, defender }.OrderBy(id => id), new[] { fight.WinnerId, fight.LoserId }.OrderBy(id => id));
            // The attacker gains WinnerVc if it won and LoserVc if it lost.
            Assert.Equal(coins + (fight.WinnerId == attacker ? fight.WinnerVc : fight.LoserVc), CGameManager.Instance.IngameCoins);
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuGameResults>() != null));
            GameHost.Run(30);
            GameHost.Click("GuiButton_Continue");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCPopupLevelUpLogic>() != null));
            GameHost.Run(30);
            GameHost.Click("GuiButton_Ok");
            // The server's attack report is awaited only after the results screen's Continue and
            // the level-up popup's Ok have been clicked.
            Assert.True(GameHost.RunUntil(() => CGameServer.Users.Get(defender).m_AttackReports.Count > 0));

            // Logging in again on defenderSave brings the defender back with its stored data, so
            // its attack report manager can load the report.
            LogIn(CCCAppInfo.ServerName, CCCAppInfo.ServerPort, defenderSave);
            Assert.True(GameHost.RunUntil(() => CCCAttackReportManager.Instance.GetNumAttackReports() > 0));
            CCCAttackReportManager.AttackReportEntry report = CCCAttackReportManager.Instance.GetAttackReports().Values.Single();
            Assert.Equal(attacker, report.m_EnemyId);
            Assert.Equal(fight.WinnerId == defender, report.m_WasWin);
            GameHost.Click("GuiButton_AttackReport");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuAttackReport>() != null));
            CCCScrollAreaItemAttackReportEntry entry = UnityEngine.Object.FindObjectOfType<CCCScrollAreaItemAttackReportEntry>();
            Assert.Equal(report.m_EnemyName, CUnityUtils.FindScript<CGuiTextBox>(entry.gameObject, "GuiTextBox_RankName").Text);
            // Visit opens the attacker's statistics, as Profile does
            GameHost.Click(CUnityUtils.FindScript<CGuiButton>(entry.gameObject, "GUIButton_ExtendInfo").gameObject);
            GameHost.Run(10);
            GameHost.Click("GuiButton_Visit");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCPopupPlayerStatistics>() != null));
        }

        [Fact]
        public void TwoPlayersWaitingForALiveMatchAreMatchedAndEndItWithTheSameResult()
        {
            LoginTests.StartServer();
            SecondClient b = new SecondClient();
            int a = LogIn(CCCAppInfo.ServerName, CCCAppInfo.ServerPort, GameHost.NewSaveFolder());
            b.Call(typeof(MultiplayerTests), "LogIn", CCCAppInfo.ServerName, CCCAppInfo.ServerPort, GameHost.NewSaveFolder());
            WaitForOpponent();
            b.Call(typeof(MultiplayerTests), "WaitForOpponent");

            Assert.True(RunBoth(b, () => MatchStarted() && (bool)b.Call(typeof(MultiplayerTests), "MatchStarted")));
            Assert.True(CCCMatchManager.Instance.MatchHost);
            string resultA = null, resultB = null;
            // A fires only until it has its own result. Each round then gives both clients up to
            // ten frames.
            for (int i = 0; i < 600 && (resultA == null || resultB == null); i++)
            {
                if (resultA == null)
                {
                    MatchTests.FireAt(CCCMatchManager.Instance.GetController(PlayerType.Player2).Weapons[0].transform.position);
                }
                // The single & queries both sides on every frame, where && would skip B while A
                // has no result. The ?? keeps a result once found, so a later null cannot undo it.
                RunBoth(b, () => (resultA = resultA ?? Result()) != null & (resultB = resultB ?? (string)b.Call(typeof(MultiplayerTests), "Result")) != null, 10);
            }
            // A is the host and Player1 on its own side, and it must win. B must report the same
            // type and id.
            Assert.Equal(PlayerType.Player1 + " " + a, resultA);
            Assert.Equal(resultA, resultB);
        }
    }
}

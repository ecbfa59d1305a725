/*
 * Covers progress features reached from the hub: achievements, the leaderboard, the daily login
 * reward and the tutorial. Each test starts the in-process server and may seed users on it. It
 * then logs in through LogInToHub with the base tutorial skipped, and works the hub's menus by
 * clicks or by adding logics directly. Tests that log in twice reuse one save folder, so the
 * second session sees what the first stored.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CannonCracker.Tests
{
    // Achievements, leaderboard, daily login reward and tutorial on the editor hub, with the server stand-in in-process.
    public class ProgressTests
    {
        // Starts the game on _Save and logs in to the hub (the tutorial's first match skipped).
        static void LogInToHub(string _Save)
        {
            GameHost.Start(_Save);
            CCCLoginManager.Instance.SkipBaseTutorial = true;
            GameHost.Click("GuiButton_Start");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null));
        }

        static void Click(CGuiElement _Element)
        {
            // Clicks a GUI element the caller already holds, where GameHost.Click would look one
            // up by name. Each achievement row has its own Claim button, so a lookup by name
            // cannot choose between them.
            EngineHost.SetMousePosition(_Element.GetCamera().WorldToScreenPoint(_Element.transform.position));
            EngineHost.SetMouseButton(0, true);
            GameHost.Run(1);
            EngineHost.SetMouseButton(0, false);
            GameHost.Run(1);
        }

        static T Logic<T>() where T : CLogic
        {
            return CLogicManager.Instance.GetLogic<T>();
        }

        [Fact]
        public void AchievementReachedByItsEventPaysItsReward()
        {
            LoginTests.StartServer();
            LogInToHub(GameHost.NewSaveFolder());
            int rc = CGameManager.Instance.PremiumCoins;

            // A won fight is reported straight to the achievement manager before the menu opens.
            // The row with reward id 5 must then pay 10 premium coins when claimed.
            CCCAchievementManager.Instance.OnNewFight(new CCCBaseFight { WinnerId = CGameManager.Instance.LocalPlayer.Id }, false, false);
            GameHost.Click("GuiButton_Achievements");
            Assert.True(GameHost.RunUntil(() => Logic<CCCMenuAchievements>() != null && Logic<CCCMenuAchievements>().IsReady));
            // Single throws unless exactly one row carries reward id 5.
            CCCScrollAreaItemAchievement win = UnityEngine.Object.FindObjectsOfType<CCCScrollAreaItemAchievement>().Single(i => i.GetGameReward().Id == 5);
            GameHost.Run(30);
            Click(CUnityUtils.FindScript<CGuiButton>(win.gameObject, "GUIButton_Claim"));

            Assert.Equal(rc + 10, CGameManager.Instance.PremiumCoins);
            Assert.True(win.GetGameReward().IsFinished());
        }

        [Fact]
        public void LeaderboardShowsThePlayersRankedByHonourAndAFightMovesThem()
        {
            LoginTests.StartServer();
            // Two users are seeded on the server before login with honour 40 and 120. The new
            // player has 0, so the first board is 120, 40, then the player.
            foreach (var (name, honour) in new[] { ("Bob", 40), ("Alice", 120) })
            {
                CServerUser user = CGameServer.Users.Create(name, "pw");
                user.m_Name = name;
                user.m_Honour = honour;
            }
            LogInToHub(GameHost.NewSaveFolder());
            // Turns the visible rows into text sorted by rank, each as rank.name:honour, joined by
            // spaces.
            Func<string> board = () => string.Join(" ", UnityEngine.Object.FindObjectsOfType<CCCScrollAreaItemLeaderBoardEntry>()
                .Select(e => e.LeaderBoardUserData).OrderBy(u => u.Rank).Select(u => u.Rank + "." + u.Name + ":" + u.Honour));

            CLogicManager.Instance.AddLogicExclusive<CCCMenuLeaderBoards>();
            string me = CGameManager.Instance.LocalPlayer.Name;
            Assert.True(GameHost.RunUntil(() => board() == "1.Alice:120 2.Bob:40 3." + me + ":0"));

            CServerUser alice = CGameServer.Users.FindByLogin("Alice");
            // The player wins 150 honour and the 120-honour user loses 30. That leaves 90 on the
            // server and puts the player first with 150.
            CCCFightDataManager.Instance.SaveFightToServer(new CCCBaseFight { WinnerId = CGameManager.Instance.LocalPlayer.Id, LoserId = alice.m_Id, WinnerHonour = 150, LoserHonour = -30 }, id => { });
            Assert.True(GameHost.RunUntil(() => alice.m_Honour == 90));
            CLogicManager.Instance.RemoveLogic(Logic<CCCMenuLeaderBoards>());
            // The menu is closed, the board timers are reset and the menu is opened again, so the
            // board is loaded anew.
            CCCLeaderBoardManager.Instance.ResetBoardTimers();
            CLogicManager.Instance.AddLogicExclusive<CCCMenuLeaderBoards>();
            Assert.True(GameHost.RunUntil(() => board() == "1." + me + ":150 2.Alice:90 3.Bob:40"));
        }

        [Fact]
        public void ADragOnTheLeaderboardBringsTheRowsBelowOnScreen()
        {
            LoginTests.StartServer();
            // Twenty seeded users plus the player give 21 rows, and rank 21 must start below the
            // screen's bottom (y < 0).
            for (int i = 0; i < 20; i++)
            {
                CGameServer.Users.Create("P" + i, "pw").m_Name = "P" + i;
            }
            LogInToHub(GameHost.NewSaveFolder());
            CLogicManager.Instance.AddLogicExclusive<CCCMenuLeaderBoards>();
            Assert.True(GameHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<CCCScrollAreaItemLeaderBoardEntry>().Length == 21));
            CGuiElement list = GameObject.Find("ScrollAreaVertical").GetComponent<CGuiElement>();
            Transform last = UnityEngine.Object.FindObjectsOfType<CCCScrollAreaItemLeaderBoardEntry>().Single(e => e.LeaderBoardUserData.Rank == 21).transform;
            Func<float> y = () => list.GetCamera().WorldToScreenPoint(last.position).y;
            Assert.True(y() < 0);

            Vector3 from = list.GetCamera().WorldToScreenPoint(list.transform.position);
            // Two upward drags of 300 screen pixels from the list's centre, then 30 frames, must
            // bring row 21's y between 0 and the screen height.
            GameHost.Drag(from, from + new Vector3(0, 300, 0));
            GameHost.Drag(from, from + new Vector3(0, 300, 0));
            GameHost.Run(30);

            Assert.InRange(y(), 0, Screen.height);
        }

        [Fact]
        public void DailyRewardIsPaidOnceADayAndTheCountGoesUpOnTheNextDay()
        {
            LoginTests.StartServer();
            string save = GameHost.NewSaveFolder();
            DateTime day = new DateTime(2030, 5, 10, 12, 0, 0, DateTimeKind.Utc);
            // logs in on the server's _Day, the last daily login _LastLogin days before
            Action<DateTime, int> logIn = (_Day, _LastLogin) =>
            {
                LogInToHub(save);
                // Server time is set after login. A positive _LastLogin then moves the stored last
                // daily login back that many days, while 0 leaves the date the first login stored.
                CTimeManager.Instance.Init((long)(_Day - DateTime.UnixEpoch).TotalSeconds, null, null);
                if (_LastLogin > 0)
                    CCCMemoryDB.DailyLoginDate = _Day.Date.AddDays(-_LastLogin);
            };

            logIn(day, 1);
            // The count is set to 5 before the popup is claimed. The claim pays 150 VC, and after
            // the second login the count must read 6.
            CCCMemoryDB.DailyLoginCount = 5;
            Assert.True(GameHost.RunUntil(() => Logic<CCCPopupDailyLogin>() != null));
            int vc = CGameManager.Instance.IngameCoins;
            GameHost.Run(5);
            GameHost.Click("GuiButton_ClaimBonus");
            Assert.Equal(vc + 150, CGameManager.Instance.IngameCoins);
            Assert.True(GameHost.RunUntil(() => Logic<CCCPopupDailyLogin>() == null));

            // Six hours later on the same day the popup must not open, and the count stays at 6.
            logIn(day.AddHours(6), 0);
            GameHost.Run(100);
            Assert.Null(Logic<CCCPopupDailyLogin>());
            Assert.Equal(6, CCCMemoryDB.DailyLoginCount);
        }

        [Fact]
        public void TutorialStepBlocksTheOtherButtonsAndGoesOnWithItsTrigger()
        {
            LoginTests.StartServer();
            string save = GameHost.NewSaveFolder();
            LogInToHub(save);
            Func<string> header = () => (Logic<CCCPopupTutorial>().FindElement("TutorialHeader") as CGuiTextBox).Text;

            // Firing the trigger by hand opens the tutorial popup, whose header names the current
            // step.
            CCCTutorialManager.ActivateTrigger("#FIRST_MATCH#");
            Assert.True(GameHost.RunUntil(() => Logic<CCCPopupTutorial>() != null && header() == "Your fortress"));
            GameHost.Run(30);
            // While the step is shown, clicking Options must not open the settings menu.
            GameHost.Click("GuiButton_Options");
            GameHost.Run(5);
            Assert.Null(Logic<CCCMenuSettings>());

            // Done moves to the achievements step, and clicking the Achievements button is what
            // that step waits for.
            GameHost.Click("BtnDone");
            Assert.True(GameHost.RunUntil(() => header() == "Achievements"));
            GameHost.Click("GuiButton_Achievements");
            Assert.True(GameHost.RunUntil(() => Logic<CCCMenuAchievements>() != null));
            GameHost.Run(30);

            // A new login on the same save must find the tutorial inactive, so its progress was
            // stored.
            LogInToHub(save);
            Assert.False(CCCTutorialManager.Instance.IsTutorialActive());
        }
    }
}

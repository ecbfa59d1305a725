/*
 * Plays campaign matches end to end against the in-process server. StartFirstMatch logs in a new
 * player, whose first Start click leads into the first field's match. The tests then fire the
 * player's weapon through FireAt or apply damage directly through the match manager's host calls.
 * FireAt solves for an angle and power toward a world point, and MultiplayerTests uses it too.
 * Dispose stops the server after each test, so the next test starts its own on fresh ports.
 * Assertions read the finished fight record, the saved player data and the results screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace CannonCracker.Tests
{
    // Campaign matches in the engine stand-in, logged in to the game server stand-in (in-process, free ports).
    public class MatchTests : System.IDisposable
    {
        public void Dispose()
        {
            CGameServer.Stop();
        }

        // A new player's start: logged in, the first field's match (the tutorial's: the AI does not fire) runs;
        // the countdown's end spends one energy point.
        static CCCMatchManager StartFirstMatch()
        {
            LoginTests.StartServer();
            GameHost.Start(GameHost.NewSaveFolder());
            GameHost.Click("GuiButton_Start");
            Assert.True(GameHost.RunUntil(() => CCCMatchManager.Instance != null));
            // Energy is read once the match manager exists but before MatchStart. That way the
            // later comparison sees the single point taken when the countdown ends.
            float energy = CGameManager.Instance.PremiumAmmos;
            Assert.True(GameHost.RunUntil(() => CCCMatchManager.Instance.MatchStart));
            Assert.Equal(energy - 1, CGameManager.Instance.PremiumAmmos);
            return CCCMatchManager.Instance;
        }

        // The local player's weapon fires as a drag would aim it: the lowest angle (from 10 degrees) whose shot reaches _Target.
        internal static bool FireAt(Vector3 _Target)
        {
            CCCWeaponController me = (CCCWeaponController)CCCMatchManager.Instance.GetController(PlayerType.Player1);
            CCCWeapon weapon = me.ActiveWeaponScript;
            float angle, power;
            // The solver gets the offset from the muzzle to the target, angles from 10 up to the
            // weapon's maximum, and the weapon's power limits. It also gets the wind with 98.1
            // taken off its y component, and it fills angle and power.
            CUnityUtils.GetSpeedAndAngle(_Target - weapon.AmmoSpawnPointPosition, 10, weapon.MaxAngle, 1, weapon.AdditionalPower, weapon.MaxPower, 1, CCCMatchManager.Wind - new Vector2(0, 98.1f), out angle, out power);
            weapon.SetAngle(angle);
            weapon.SetShotPower(power);
            // The caller gets HostRequestShoot's result; the first test counts the true results as
            // shots fired.
            return me.HostRequestShoot();
        }

        [Fact]
        public void ShotsDestroyTheAIsWeaponAndTheFightRecordCarriesTheRewards()
        {
            CCCMatchManager match = StartFirstMatch();
            CCCBasePlayer player = CGameManager.Instance.LocalPlayer;
            int coins = player.IngameCoins, xp = player.Xp;
            int shots = 0;
            // At most 600 rounds of ten frames each, which is 6000 frames or 200 seconds at 1/30 s
            // per frame. The loop stops as soon as the match finishes.
            for (int i = 0; i < 600 && !match.MatchFinished; i++)
            {
                // Every shot aims at the AI's first weapon, so each accepted shot is expected to
                // hit: WinnerTotalShots and WinnerShotsHit must both equal shots.
                shots += FireAt(match.GetController(PlayerType.Player2).Weapons[0].transform.position) ? 1 : 0;
                GameHost.Run(10);
            }

            CCCBaseFight fight = match.Fight;
            Assert.True(match.MatchFinished);
            Assert.Equal(player.Id, fight.WinnerId);
            // The fight against the AI records -1 as the loser id.
            Assert.Equal(-1, fight.LoserId);
            Assert.Equal(FightCategory.CAMPAIGN, fight.Category);
            Assert.Equal(shots, fight.WinnerTotalShots);
            Assert.Equal(shots, fight.WinnerShotsHit);
            Assert.Equal(CCCMedals.HIT_FIRST | CCCMedals.DESTROYED_FIRST | CCCMedals.MORE_OR_SAME_HITS, fight.WinnerMedals);
            Assert.Contains(fight, CCCMemoryDB.Fights);
            Assert.Equal(coins + fight.WinnerVc, player.IngameCoins);
            Assert.Equal(xp + fight.WinnerXp, player.Xp);
            // The first field's stars must equal CalculateStars for this fight, and the second
            // field's status must turn Available.
            Assert.Equal(CGameManager.Instance.CalculateStars(true, fight), CCCMemoryDB.PlayerFields[0].Stars);
            Assert.Equal(FieldStatus.Available, CCCMemoryDB.PlayerFields[1].Status);

            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuGameResults>() != null));
            // The results screen comes up after MatchFinished, so the test waits for it before
            // reading its VC text.
            Assert.Equal(fight.WinnerVc.ToString(), GameObject.Find("GuiTextBox_Result_VC").GetComponent<tk2dTextMesh>().text);
        }

        [Fact]
        public void DamageAsLargeAsItsHpDestroysAComponentWithWhatStandsOnIt()
        {
            CCCMatchManager match = StartFirstMatch();
            CCCController ai = match.GetController(PlayerType.Player2);
            CCCMatchComponent holder = ai.Components.First(c => c.ComponentFull.Category == ComponentCategory.WeaponHolder);

            // The weapon holder takes 80 damage and is left with 120 hp, so it started at 200 and
            // still stands. The next 120 damage equals what remains and destroys it, together with
            // the weapon standing on it.
            match.HostRequestCollision(PlayerType.Player2, holder, 0, holder.transform.position, 80, AmmoCategory.Cannon);
            Assert.Equal(120, holder.HpCurrent);
            Assert.False(match.MatchFinished);

            match.HostRequestCollision(PlayerType.Player2, holder, 0, holder.transform.position, 120, AmmoCategory.Cannon);
            Assert.Equal(ComponentStatus.Destroyed, holder.ComponentStatus);
            Assert.Equal(ComponentStatus.Destroyed, ai.Weapons[0].ComponentStatus);
            Assert.True(match.MatchFinished);
            // With the AI's weapon destroyed, the match finishes with Player1 as the winner.
            Assert.Equal(PlayerType.Player1, match.Winner);
        }

        [Fact]
        public void AIOfTheFieldsLevelFiresWhenItsActionTimerFromTheParamsRunsOut()
        {
            LoginTests.StartServer();
            GameHost.Start(GameHost.NewSaveFolder());
            // The tutorial is skipped here, so the match is reached through the hub's battle and
            // level selection screens. The AI then uses the field level's config.
            CCCLoginManager.Instance.SkipBaseTutorial = true;
            GameHost.Click("GuiButton_Start");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null));
            GameHost.Run(30);
            GameHost.Click("GuiButton_StartBattle");
            Assert.True(GameHost.RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuGameSelection>() != null));
            GameHost.Run(30);
            GameHost.Click("GuiButton_StartLevel");
            Assert.True(GameHost.RunUntil(() => CCCMatchManager.Instance != null && CCCMatchManager.Instance.MatchStart));

            CCCEnemyAIController ai = CCCEnemyAIController.GetInstance();
            Assert.True(ai.Active);
            Assert.Equal(CGameManager.Instance.Field.LevelIndex, ai.m_Config.Level);
            Assert.Equal(4f, ai.m_Config.ActionTimer);
            // Waits up to 300 frames for an ammo object owned by Player2 to appear among the
            // match's movable objects, which marks the AI's first shot.
            GameHost.RunUntil(() => CCCMatchManager.Instance.MovableObjects.Values.Any(o => o is CCCAmmo && ((CCCAmmo)o).PlayerType == PlayerType.Player2), 300);

            CCCWeapon weapon = ai.m_Controller.Weapons[0];
            // The first shot is due at ActionTimer plus ShotDelayTimer. With ActionTimer at 4,
            // MatchDuration must fall between 4 + ShotDelayTimer - 2/30 s and 4 + ShotDelayTimer +
            // 1/30 s.
            float firstShot = ai.m_Config.ActionTimer + ai.m_Config.ShotDelayTimer;
            Assert.InRange(CCCMatchManager.Instance.MatchDuration, firstShot - 2 * GameHost.Step, firstShot + GameHost.Step);
            Assert.InRange(weapon.Angle, weapon.MinAngle, weapon.MaxAngle);
            Assert.InRange(weapon.Power, 1f, weapon.MaxPower);
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace CannonCracker.Tests
{
    public class MatchTests
    {
        ITestOutputHelper m_Out;
        public MatchTests(ITestOutputHelper _Out) { m_Out = _Out; }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        static void StartServer()
        {
            int port = FreePort(), http = FreePort();
            string data = GameHost.NewSaveFolder();
            CGameServer.Start(port, http, data);
            CCCAppInfo.ServerName = "http://localhost:" + http + "/serverlist";
            CCCAppInfo.ServerPort = port;
            Thread.Sleep(500);
        }

        static bool RunUntil(Func<bool> _Done, int _MaxFrames)
        {
            for (int i = 0; i < _MaxFrames; i++)
            {
                if (_Done()) return true;
                GameHost.Run(1);
                Thread.Sleep(1);
            }
            return _Done();
        }

        [Fact]
        public void DevMatch()
        {
            StreamWriter log = new StreamWriter("/tmp/i8-game.log") { AutoFlush = true };
            Console.SetError(log); Console.SetOut(log);
            StartServer();
            GameHost.Start(GameHost.NewSaveFolder());
            GameHost.Click("GuiButton_Start");
            Assert.True(RunUntil(() => CCCMatchManager.Instance != null, 3000));
            RunUntil(() => CCCMatchManager.Instance.MatchStart, 600);
            int shots = 0;
            while (!CCCMatchManager.Instance.MatchFinished && shots < 20)
            {
                if (FireAt(CCCMatchManager.Instance.GetController(PlayerType.Player2).Weapons[0].transform.position)) shots++;
                GameHost.Run(30);
                Console.Error.WriteLine("shots " + shots + " finished " + CCCMatchManager.Instance.MatchFinished);
            }
            for (int k = 0; k < 10; k++) { GameHost.Run(30); Console.Error.WriteLine("logics: " + string.Join(",", Logics())); }
            RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuGameResults>() != null, 600);
            Console.Error.WriteLine("results: " + (CLogicManager.Instance.GetLogic<CCCMenuGameResults>() != null));
            CCCBaseFight fi = CCCMatchManager.Instance.Fight;
            CCCBasePlayer p = CGameManager.Instance.LocalPlayer;
            Console.Error.WriteLine("fight winner " + fi.WinnerId + " loser " + fi.LoserId + " wxp " + fi.WinnerXp + " wvc " + fi.WinnerVc + " lxp " + fi.LoserXp + " shots " + fi.WinnerTotalShots + " hits " + fi.WinnerShotsHit + " destr " + fi.WinnerTotalDestructions + " cat " + fi.Category);
            Console.Error.WriteLine("player id " + p.Id + " xp " + p.Xp + " level " + p.Level + " coins " + p.IngameCoins + " honour " + p.Honour + " energy " + CGameManager.Instance.PremiumAmmos + " levelup " + CGameManager.Instance.HasLeveldUp);
            foreach (CCCBasePlayerField pf in CCCMemoryDB.PlayerFields) Console.Error.WriteLine("field " + pf.FieldId + " " + pf.Status + " stars " + pf.Stars);
            GameHost.Click("GuiButton_Continue");
            RunUntil(() => false, 60);
            Dump();
            GameHost.Click("GuiButton_Ok");
            RunUntil(() => false, 200);
            RunUntil(() => CLogicManager.Instance.GetLogic<CCCGuiEditor>() != null, 300);
            Console.Error.WriteLine("hub logics: " + string.Join(",", Logics()));
            GameHost.Click("GuiButton_StartBattle");
            RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuGameSelection>() != null, 300);
            Console.Error.WriteLine("map logics: " + string.Join(",", Logics()));
            for (int q = 0; q < 30; q++) { Console.Error.WriteLine("frame " + q); GameHost.Run(1); }
            Dump();
            foreach (CCMonoBehaviour.CCCGuiLevelItem li in UnityEngine.Object.FindObjectsOfType<CCMonoBehaviour.CCCGuiLevelItem>())
                if (li.PlayerField.FieldId == 2) ClickObject(CUnityUtils.FindGameObject(li.gameObject, "GuiButton_StartLevel"));
            RunUntil(() => CCCMatchManager.Instance != null, 300);
            Console.Error.WriteLine("second match: " + (CCCMatchManager.Instance != null) + " field " + CGameManager.Instance.Field.Id + " ai level " + CGameManager.Instance.AILevel);
            RunUntil(() => CCCMatchManager.Instance.MatchStart, 600);
            for (int k = 0; k < 40 && !CCCMatchManager.Instance.MatchFinished; k++)
            {
                RunUntil(() => false, 30);
                CCCMatchManager m = CCCMatchManager.Instance;
                CCCEnemyAIController ai = CCCEnemyAIController.GetInstance();
                Console.Error.WriteLine("t=" + Time.time + " movables " + m.MovableObjects.Count + " finished " + m.MatchFinished + " start " + m.MatchStart + " tut " + CCCTutorialManager.IsBaseTutorialActiveStatic() + " ai " + ai.Active + " aw " + ai.m_Controller.Weapons[0].WeaponStatus + " " + ai.m_Controller.Weapons[0].Angle + " " + ai.m_Controller.Weapons[0].Power + " delayed " + ai.m_DelayedShotWaiting + " act " + ai.m_ActionTimer);
                foreach (PlayerType pt in new[] { PlayerType.Player1, PlayerType.Player2 })
                    foreach (CCCMatchComponent c in m.GetController(pt).Components) Console.Error.WriteLine("  " + pt + " " + c.ComponentFull.GameObjectName + " hp " + c.HpCurrent + " " + c.ComponentStatus);
            }
            RunUntil(() => CLogicManager.Instance.GetLogic<CCCMenuGameResults>() != null, 600);
            Dump();
        }

        static System.Collections.Generic.IEnumerable<string> Logics()
        {
            foreach (object l in (System.Collections.IList)typeof(CLogicManager).GetField("m_Logics", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CLogicManager.Instance)) yield return l.ToString();
        }

        // The local player's weapon fires at _Target as the drag would have aimed it: the lowest angle that reaches it.
        static bool FireAt(Vector3 _Target)
        {
            CCCWeaponController me = (CCCWeaponController)CCCMatchManager.Instance.GetController(PlayerType.Player1);
            CCCWeapon w = me.ActiveWeaponScript;
            float angle, power;
            Vector2 path = (Vector2)_Target - (Vector2)w.AmmoSpawnPointPosition;
            CUnityUtils.GetSpeedAndAngle(path, 10, w.MaxAngle, 1, w.AdditionalPower, w.MaxPower, 1, CCCMatchManager.Wind - new Vector2(0, 98.1f), out angle, out power);
            w.SetAngle(angle);
            w.SetShotPower(power);
            return me.HostRequestShoot();
        }

        static void ClickObject(GameObject _Go)
        {
            Vector3 point = _Go.GetComponent<CGuiElement>().GetCamera().WorldToScreenPoint(_Go.transform.position);
            EngineHost.SetMousePosition(point);
            EngineHost.SetMouseButton(0, true);
            GameHost.Run(1);
            EngineHost.SetMouseButton(0, false);
            GameHost.Run(1);
        }

        static void Dump()
        {
            foreach (GameObject go in EngineHost.GetRootObjects()) Dump(go.transform, 0);
        }
        static void Dump(Transform t, int d)
        {
            if (!t.gameObject.activeInHierarchy) return;
            tk2dTextMesh tm = t.GetComponent<tk2dTextMesh>();
            Console.Error.WriteLine(new string(' ', 2 * d) + t.name + (tm != null ? " \"" + tm.text + "\"" : ""));
            for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), d + 1);
        }
    }
}

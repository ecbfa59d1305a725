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
            new Thread(() => CGameServer.Main(new[] { "--port", port.ToString(), "--http", http.ToString(), "--data", data })) { IsBackground = true }.Start();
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
            for (int k = 0; k < 20; k++)
            {
                RunUntil(() => false, 30);
                CCCMatchManager m = CCCMatchManager.Instance;
                Console.Error.WriteLine("t=" + Time.time + " ready=" + m.ControllerReady + " matchReady=" + m.MatchReady + " start=" + m.MatchStart + " finished=" + m.MatchFinished
                    + " local=" + (m.LocalPlayerFortress ? m.LocalPlayerFortress.transform.position.ToString() : "-") + " other=" + (m.OtherPlayerFortress ? m.OtherPlayerFortress.transform.position.ToString() : "-"));
            }
        }
    }
}

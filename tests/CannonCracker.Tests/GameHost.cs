using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace CannonCracker.Tests
{
    // Starts the game in the engine stand-in as the Player does and drives its frames in fixed steps.
    static class GameHost
    {
        /// <summary>
        /// 30 frames per simulated second, so Run(30) is one second of game time.
        /// </summary>
        public const float Step = 1f / 30f;

        public static string NewSaveFolder()
        {
            // A new folder per call keeps tests from sharing save data; nothing here deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "cc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // _Start: the start component (CGameInit by default); _Editor: played as in Unity's editor.
        public static void Start(string _SaveFolder, Type _Start = null, bool _Editor = false)
        {
            // Ends whatever game an earlier Start left behind before the engine state is reset.
            EngineHost.Quit();
            EngineHost.Reset();
            // The master manager's singleton is cleared through reflection, so the new start
            // creates a fresh one.
            typeof(CDralaviaMasterManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // the hub adds the leaderboard manager when there is none yet
            typeof(CCCLeaderBoardManager).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // as in a new process: the save data's static lists, the sync's pending requests and the button filters
            // (the login manager's outlives it) start empty
            ClearStatics(typeof(CCCMemoryDB));
            ClearStatics(typeof(CCCLocalDataStorageSync));
            ClearStatics(typeof(CGuiButton));
            // and the data managers that hook their replies on the connection with their first request
            foreach (Type manager in new[] { typeof(CCCFortressConfigurationManager), typeof(CCCFightDataManager) })
                manager.GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Activator.CreateInstance(manager, true));
            CCCMemoryDB.LastPlayer = new CCCBasePlayer();
            EngineHost.Init(Path.Combine(AppContext.BaseDirectory, "Assets"), _SaveFolder);
            EngineHost.IsEditor = _Editor;
            PlayerPrefs.SetInt("AlwaysUseBuiltInData", 1);
            _Start = _Start ?? typeof(CGameInit);
            // The object carries the type's name, which EditorStartTests looks up with
            // GameObject.Find.
            new GameObject(_Start.Name).AddComponent(_Start);
            // One second of frames, so the start component has run before the caller clicks.
            Run(30);
        }

        static void ClearStatics(Type _Type)
        {
            foreach (FieldInfo field in _Type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = field.GetValue(null);
                // Only fields whose value has a public parameterless Clear are emptied; null
                // fields and other values are left as they are.
                MethodInfo clear = value != null ? value.GetType().GetMethod("Clear", Type.EmptyTypes) : null;
                if (clear != null)
                {
                    clear.Invoke(value, null);
                }
            }
        }

        public static void Run(int _Frames)
        {
            for (int i = 0; i < _Frames; i++)
            {
                EngineHost.Step(Step);
            }
        }

        // Runs frames until _Done holds (the server's replies come over the network), at most _MaxFrames.
        public static bool RunUntil(Func<bool> _Done, int _MaxFrames = 3000)
        {
            // _Done is checked before every frame, and once more at the end, so a condition met on
            // the last frame still counts. 3000 frames is 100 s of game time.
            for (int i = 0; i < _MaxFrames && !_Done(); i++)
            {
                Run(1);
                // The sleep gives the server's replies time to arrive between frames.
                Thread.Sleep(2);
            }
            return _Done();
        }

        public static void Click(string _Name)
        {
            Click(GameObject.Find(_Name));
        }

        public static void Click(GameObject target)
        {
            // The target needs a CGuiElement; a missing object or element throws here.
            Click(target.GetComponent<CGuiElement>().GetCamera().WorldToScreenPoint(target.transform.position));
        }

        public static void Click(Vector3 _Point)
        {
            // Down and up fall in separate frames, so the game sees a press and then a release.
            EngineHost.SetMousePosition(_Point);
            EngineHost.SetMouseButton(0, true);
            Run(1);
            EngineHost.SetMouseButton(0, false);
            Run(1);
        }

        // Mouse down on _From, moved over ten frames, up on _To.
        public static void Drag(Vector3 _From, Vector3 _To)
        {
            EngineHost.SetMousePosition(_From);
            EngineHost.SetMouseButton(0, true);
            // The pointer moves a tenth of the way each frame; after the fifth frame it is
            // halfway. It rests one frame on _To before the release.
            for (int i = 1; i <= 10; i++)
            {
                Run(1);
                EngineHost.SetMousePosition(Vector3.Lerp(_From, _To, i / 10f));
            }
            Run(1);
            EngineHost.SetMouseButton(0, false);
            Run(2);
        }
    }
}

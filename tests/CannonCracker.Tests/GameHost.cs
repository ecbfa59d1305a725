using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace CannonCracker.Tests
{
    // Starts the game in the engine stand-in as the Player does and drives its frames in fixed steps.
    static class GameHost
    {
        public const float Step = 1f / 30f;

        public static string NewSaveFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cc-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // _Start: the start component (CGameInit by default); _Editor: played as in Unity's editor.
        public static void Start(string _SaveFolder, Type _Start = null, bool _Editor = false)
        {
            EngineHost.Quit();
            EngineHost.Reset();
            typeof(CDralaviaMasterManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            EngineHost.Init(Path.Combine(AppContext.BaseDirectory, "Assets"), _SaveFolder);
            EngineHost.IsEditor = _Editor;
            PlayerPrefs.SetInt("AlwaysUseBuiltInData", 1);
            _Start = _Start ?? typeof(CGameInit);
            new GameObject(_Start.Name).AddComponent(_Start);
            Run(30);
        }

        public static void Run(int _Frames)
        {
            for (int i = 0; i < _Frames; i++)
            {
                EngineHost.Step(Step);
            }
        }

        public static void Click(string _Name)
        {
            GameObject target = GameObject.Find(_Name);
            Vector3 point = target.GetComponent<CGuiElement>().GetCamera().WorldToScreenPoint(target.transform.position);
            EngineHost.SetMousePosition(point);
            EngineHost.SetMouseButton(0, true);
            Run(1);
            EngineHost.SetMouseButton(0, false);
            Run(1);
        }
    }
}

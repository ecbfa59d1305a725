// Stand-in for Unity's runtime services: Time, Screen, Application, Random, Debug, SystemInfo, Profiler and their enums.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Dutch = 6, English = 10, French = 14, German = 15, Greek = 16, Italian = 21, Japanese = 22, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, Unknown = 42 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Time
	{
		static float s_Time, s_Unscaled, s_Delta, s_UnscaledDelta;
		static int s_Frame;
		public static float timeScale { get; set; } = 1;
		public static float deltaTime { get { return s_Delta; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		public static float smoothDeltaTime { get { return s_Delta; } }
		public static float time { get { return s_Time; } }
		public static float unscaledTime { get { return s_Unscaled; } }
		public static float realtimeSinceStartup { get { return s_Unscaled; } }
		public static float timeSinceLevelLoad { get { return s_Time - SceneManager.s_LoadTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return s_Frame; } }
		internal static void Advance(float dt) { s_Frame++; s_UnscaledDelta = dt; s_Unscaled += dt; s_Delta = dt * timeScale; s_Time += s_Delta; }
		internal static void Reset() { s_Time = s_Unscaled = s_Delta = s_UnscaledDelta = 0; s_Frame = 0; timeScale = 1; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		internal static int s_Width = 1024, s_Height = 768;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return 96; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
		public static void SetResolution(int w, int h, bool full) { s_Width = w; s_Height = h; fullScreen = full; }
		public static void SetResolution(int w, int h, bool full, int refreshRate) { SetResolution(w, h, full); }
	}

	public static class Application
	{
		internal static string s_DataPath = "Assets", s_PersistentDataPath = "Save";
		internal static bool s_IsEditor;
		internal static RuntimePlatform s_Platform = RuntimePlatform.WindowsPlayer;
		public static string dataPath { get { return s_DataPath; } }
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static string temporaryCachePath { get { return s_PersistentDataPath; } }
		public static string streamingAssetsPath { get { return s_DataPath + "/StreamingAssets"; } }
		public static RuntimePlatform platform { get { return s_IsEditor && s_Platform == RuntimePlatform.WindowsPlayer ? RuntimePlatform.WindowsEditor : s_Platform; } }
		public static bool isEditor { get { return s_IsEditor; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return s_Platform == RuntimePlatform.Android || s_Platform == RuntimePlatform.IPhonePlayer; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get { return "1.0"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static void OpenURL(string url) { EngineHost.s_OpenedUrls.Add(url); }
		public static void Quit() { EngineHost.s_QuitRequested = true; }
	}

	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);
		public static void InitState(int seed) { s_Rng = new System.Random(seed); }
		public static int seed { set { InitState(value); } }
		public static float value { get { return (float)s_Rng.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		public static Vector2 insideUnitCircle { get { float a = Range(0, 2 * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
		public static Vector3 onUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1 || v.sqrMagnitude < 1e-4f); return v.normalized; } }
		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3); } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0, 360f), Range(0, 360f), Range(0, 360f)); } }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object m) { Console.WriteLine(m); }
		public static void Log(object m, Object context) { Log(m); }
		public static void LogFormat(string f, params object[] a) { Log(string.Format(f, a)); }
		public static void LogWarning(object m) { Console.WriteLine("Warning: " + m); }
		public static void LogWarning(object m, Object context) { LogWarning(m); }
		public static void LogWarningFormat(string f, params object[] a) { LogWarning(string.Format(f, a)); }
		public static void LogError(object m) { Console.Error.WriteLine("Error: " + m); }
		public static void LogError(object m, Object context) { LogError(m); }
		public static void LogErrorFormat(string f, params object[] a) { LogError(string.Format(f, a)); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
		public static void LogException(Exception e, Object context) { LogException(e); }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
		public static void Break() { }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName.GetHashCode().ToString("x8") + "0000000000000000"; } }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return false; }
	}

	public static class Profiler
	{
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}

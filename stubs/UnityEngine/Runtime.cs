// Stand-in for Unity's runtime services: Time, Screen, Application, Random, Debug (to stderr, keeping stdout for the host), SystemInfo, Handheld, Profiler.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { Dutch = 6, English = 10, French = 14, German = 15, Greek = 16, Italian = 21, Japanese = 22, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, Unknown = 42 }
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Time
	{
		static float s_Time, s_Unscaled, s_Delta, s_UnscaledDelta;
		static int s_Frame;
		public static float timeScale { get; set; } = 1;
		public static float deltaTime { get { return s_Delta; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		public static float time { get { return s_Time; } }
		public static float unscaledTime { get { return s_Unscaled; } }
		/// <summary>
		/// Equals the unscaled time that Advance sums up, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_Unscaled; } }
		public static int frameCount { get { return s_Frame; } }
		internal static void Advance(float dt) { s_Frame++; s_Unscaled += dt; s_UnscaledDelta = dt; s_Delta = dt * timeScale; s_Time += s_Delta; }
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
		public static int sleepTimeout { get; set; }
		/// <summary>
		/// Fixed at 160 here, while Unity reports the display's actual dpi.
		/// </summary>
		public static float dpi { get { return 160f; } }
		public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }
		public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
		/// <summary>
		/// The fullscreen flag and refresh rate are ignored here, while Unity applies them.
		/// </summary>
		public static void SetResolution(int w, int h, bool full, int refreshRate) { s_Width = w; s_Height = h; }
	}

	public static class Application
	{
		internal static string s_DataPath = "Assets", s_PersistentDataPath = "Save";
		internal static bool s_IsEditor;
		internal static RuntimePlatform s_Platform = RuntimePlatform.WindowsPlayer;
		public static string dataPath { get { return s_DataPath; } }
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static RuntimePlatform platform { get { return s_IsEditor && s_Platform == RuntimePlatform.WindowsPlayer ? RuntimePlatform.WindowsEditor : s_Platform; } }
		public static bool isEditor { get { return s_IsEditor; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static void OpenURL(string url) { EngineHost.s_OpenedUrls.Add(url); }
		public static void Quit() { EngineHost.s_QuitRequested = true; }
	}

	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);
		public static void InitState(int seed) { s_Rng = new System.Random(seed); }
		public static float value { get { return (float)s_Rng.NextDouble(); } }
		/// <summary>
		/// The result never reaches max here because NextDouble stays below 1, while Unity's float
		/// Range can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		public static Vector2 insideUnitCircle { get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
	}

	public static class Debug
	{
		public static void Log(object m) { Console.Error.WriteLine(m); }
		public static void LogWarning(object m) { Console.Error.WriteLine("Warning: " + m); }
		public static void LogError(object m) { Console.Error.WriteLine("Error: " + m); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
		/// <summary>
		/// Draws nothing here, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int maxTextureSize { get { return 4096; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string deviceUniqueIdentifier { get { return Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); } }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		/// <summary>
		/// Plays nothing and always returns false in this stub.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return false; }
	}

	public static class Profiler
	{
		/// <summary>
		/// Records no sample here, unlike Unity's profiler.
		/// </summary>
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}

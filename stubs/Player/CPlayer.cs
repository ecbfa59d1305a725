// Stands in for Unity's player (the host): lays out the first scene (a GameObject carrying the start component,
// CGameInit), runs frames at a fixed step in real time and feeds them the input lines typed on stdin.
// Usage: Player [--data ASSETS] [--save DIR] [--editor] [--start TYPE] [--scene VIEW] [KEY=VALUE...]
// Input: click NAME | drag NAME TARGET | key CODE | type TEXT | screen | wait SECONDS | quit (NAME#K: the K-th of that name)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class CPlayer
{
	const float c_Step = 1f / 30f;
	const int c_DragFrames = 10;
	static ConcurrentQueue<string> s_Lines = new ConcurrentQueue<string>();
	static Queue<Action> s_Frames = new Queue<Action>();

	public static int Main(string[] _Args)
	{
		string data = Path.Combine(AppContext.BaseDirectory, "Assets"), save = Path.Combine(AppContext.BaseDirectory, "Save"), start = "CGameInit", scene = null;
		if (!Directory.Exists(data)) data = "Assets";
		bool editor = false;
		List<string> prefs = new List<string>();
		for (int i = 0; i < _Args.Length; i++)
		{
			switch (_Args[i])
			{
				case "--data": data = _Args[++i]; break;
				case "--save": save = _Args[++i]; break;
				case "--start": start = _Args[++i]; break;
				case "--scene": scene = _Args[++i]; break;
				case "--editor": editor = true; break;
				default:
					if (_Args[i].IndexOf('=') <= 0) { Console.Error.WriteLine("Usage: Player [--data ASSETS] [--save DIR] [--editor] [--start TYPE] [--scene VIEW] [KEY=VALUE...]"); return 1; }
					prefs.Add(_Args[i]);
					break;
			}
		}
		EngineHost.Init(Path.GetFullPath(data), Path.GetFullPath(save));
		EngineHost.IsEditor = editor;
		foreach (string p in prefs)
		{
			int eq = p.IndexOf('=');
			string key = p.Substring(0, eq), value = p.Substring(eq + 1);
			int n;
			float f;
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) PlayerPrefs.SetInt(key, n);
			else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) PlayerPrefs.SetFloat(key, f);
			else PlayerPrefs.SetString(key, value);
		}

		// Like Unity, load the game's scripts and plug-ins before the first scene, so views find their component types.
		Assembly game = Assembly.Load("CannonCracker");
		foreach (AssemblyName n in game.GetReferencedAssemblies()) Assembly.Load(n);
		Type type = Type.GetType(start) ?? game.GetType(start);
		GameObject init = new GameObject(start);
		if (type != null && typeof(Component).IsAssignableFrom(type)) init.AddComponent(type);
		else Console.Error.WriteLine("Player: no start component " + start + "; the first scene has none");
		// a level the first scene holds beside the start component (Resources/Scenes/VIEW.view), as the scene open in the editor
		if (scene != null) SceneManager.LoadScene(scene, LoadSceneMode.Additive);

		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) s_Lines.Enqueue(line);
			s_Lines.Enqueue(null);
		});
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		for (long frame = 1; ; frame++)
		{
			string line;
			while (s_Frames.Count == 0 && s_Lines.TryDequeue(out line))
				if (line == null || !Handle(line.Trim())) { EngineHost.Quit(); return 0; }
			if (s_Frames.Count > 0) s_Frames.Dequeue()();
			EngineHost.Step(c_Step);
			if (EngineHost.QuitRequested) { EngineHost.Quit(); return 0; }
			int sleep = (int)(frame * c_Step * 1000 - clock.ElapsedMilliseconds);
			if (sleep > 0) Thread.Sleep(sleep);
		}
	}

	// Handles one input line; false on quit.
	static bool Handle(string _Line)
	{
		if (_Line.Length == 0) return true;
		int sp = _Line.IndexOf(' ');
		string cmd = sp < 0 ? _Line : _Line.Substring(0, sp), arg = sp < 0 ? "" : _Line.Substring(sp + 1).Trim();
		Vector3 from, to;
		switch (cmd)
		{
			case "quit":
				return false;
			case "screen":
				foreach (GameObject go in EngineHost.GetRootObjects()) Print(go.transform, 0);
				break;
			case "click":
				if (!ScreenPoint(arg, out from)) break;
				s_Frames.Enqueue(() => { EngineHost.SetMousePosition(from); EngineHost.SetMouseButton(0, true); });
				s_Frames.Enqueue(() => EngineHost.SetMouseButton(0, false));
				Console.WriteLine("click " + arg + " at " + from.x + "," + from.y);
				break;
			case "drag":
				string[] a = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (a.Length != 2) { Console.WriteLine("error: drag NAME TARGET"); break; }
				if (!ScreenPoint(a[0], out from) || !ScreenPoint(a[1], out to)) break;
				s_Frames.Enqueue(() => { EngineHost.SetMousePosition(from); EngineHost.SetMouseButton(0, true); });
				for (int i = 1; i <= c_DragFrames; i++)
				{
					Vector3 p = Vector3.Lerp(from, to, (float)i / c_DragFrames);
					s_Frames.Enqueue(() => EngineHost.SetMousePosition(p));
				}
				s_Frames.Enqueue(() => EngineHost.SetMouseButton(0, false));
				Console.WriteLine("drag " + a[0] + " from " + from.x + "," + from.y + " to " + to.x + "," + to.y);
				break;
			case "key":
				KeyCode k;
				if (!Enum.TryParse(arg, true, out k)) { Console.WriteLine("error: no key code " + arg); break; }
				s_Frames.Enqueue(() => EngineHost.KeyDown(k));
				s_Frames.Enqueue(() => EngineHost.KeyUp(k));
				break;
			case "type":
				if (!TouchScreenKeyboard.visible) { Console.WriteLine("error: no on-screen keyboard open"); break; }
				EngineHost.SetKeyboardText(arg);
				break;
			case "wait":
				float s;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { Console.WriteLine("error: wait SECONDS"); break; }
				for (int i = (int)Math.Round(s / c_Step); i > 0; i--) s_Frames.Enqueue(() => { });
				break;
			default:
				Console.WriteLine("error: unknown command " + cmd);
				break;
		}
		return true;
	}

	// Drawn: active, its renderer (if any) enabled and seen by an enabled camera.
	static bool Visible(GameObject _Go)
	{
		Renderer r = _Go.GetComponent<Renderer>();
		return _Go.activeInHierarchy && (r == null || (r.enabled && Array.Exists(Camera.allCameras, c => (c.cullingMask & (1 << _Go.layer)) != 0)));
	}

	// The visible objects below _T as a tree; a hidden object's visible children stand at its depth.
	static void Print(Transform _T, int _Depth)
	{
		if (!_T.gameObject.activeInHierarchy) return;
		bool shown = Visible(_T.gameObject);
		if (shown)
		{
			string line = new string(' ', 2 * _Depth) + _T.name;
			foreach (Component c in _T.GetComponents(typeof(Component)))
			{
				string text = Text(c);
				if (text != null) line += " \"" + text.Replace("\n", "\\n") + "\"";
			}
			Console.WriteLine(line);
		}
		for (int i = 0; i < _T.childCount; i++) Print(_T.GetChild(i), shown ? _Depth + 1 : _Depth);
	}

	// The text a component shows: its string member "text", if it has one.
	static string Text(Component _C)
	{
		const BindingFlags pub = BindingFlags.Instance | BindingFlags.Public;
		FieldInfo f = _C.GetType().GetField("text", pub);
		if (f != null && f.FieldType == typeof(string)) return (string)f.GetValue(_C);
		PropertyInfo p = _C.GetType().GetProperty("text", pub);
		return p != null && p.PropertyType == typeof(string) && p.CanRead ? (string)p.GetValue(_C) : null;
	}

	static void Collect(Transform _T, string _Name, List<GameObject> _Found)
	{
		if (!_T.gameObject.activeInHierarchy) return;
		if (_T.name == _Name && Visible(_T.gameObject)) _Found.Add(_T.gameObject);
		for (int i = 0; i < _T.childCount; i++) Collect(_T.GetChild(i), _Name, _Found);
	}

	// The camera that renders _Go: the deepest enabled one whose culling mask holds its layer, else the main camera.
	static Camera CameraOf(GameObject _Go)
	{
		Camera[] all = Camera.allCameras;
		for (int i = all.Length - 1; i >= 0; i--)
			if ((all[i].cullingMask & (1 << _Go.layer)) != 0) return all[i];
		return Camera.main;
	}

	// The screen point of an "x,y" target or of the topmost visible object of that name; prints an error line when there is none.
	static bool ScreenPoint(string _Target, out Vector3 _Point)
	{
		_Point = Vector3.zero;
		string[] xy = _Target.Split(',');
		float x, y;
		if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
		{
			_Point = new Vector3(x, y, 0);
			return true;
		}
		// NAME#K: the K-th visible object of that name, in the order `screen` lists them
		int k = 0, hash = _Target.LastIndexOf('#');
		if (hash > 0 && int.TryParse(_Target.Substring(hash + 1), out k)) _Target = _Target.Substring(0, hash);
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject go in EngineHost.GetRootObjects()) Collect(go.transform, _Target, found);
		if (k > 0) found = found.Count >= k ? new List<GameObject> { found[k - 1] } : new List<GameObject>();
		GameObject top = null;
		Camera cam = null;
		foreach (GameObject go in found)
		{
			Camera c = CameraOf(go);
			if (c != null && (cam == null || c.depth >= cam.depth)) { top = go; cam = c; }
		}
		if (found.Count == 0) { Console.WriteLine("error: no visible object " + _Target); return false; }
		if (top == null) { Console.WriteLine("error: no camera shows " + _Target); return false; }
		if (found.Count > 1) Console.WriteLine("note: " + found.Count + " visible objects named " + _Target + "; took the one on top");
		_Point = cam.WorldToScreenPoint(top.transform.position);
		_Point.z = 0;
		return true;
	}
}

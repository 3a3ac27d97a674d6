// The start: Unity's part and no more. Builds the first scene (root InitLoad), runs frames, and takes
// typed commands in place of the screen and touch:
//   show              the open windows, with the text of their text meshes and the names to tap
//   tap NAME          a touch (down then up) on the InputElement of the object NAME (a path of names
//                     where leaf names repeat, e.g. barracks/inputElement; rows of one name: NAME#k);
//                     an object of the world with none is touched where the camera shows it (the main
//                     camera, or in an editor the editor's), and the camera's own InputElement takes it
//   tap NAME TO       on an object of the world: pressed there, dragged to TO (an object, or a floor hex
//                     "x,y,z") and let go there
//   type NAME TEXT    text into the text input on NAME
//   text NAME         the text of the text mesh NAME on screen (a label outside the windows, e.g. a bar's)
//   wait SECONDS      run frames
//   quit
// Unless GAME_SERVER names a server, or --no-server is given, the server stand-in runs beside the game
// on a free port.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Host {
	const float Settle = 1f;

	static int Main(string[] args) {
		string scene = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "InitLoad";
		System.Reflection.Assembly.Load("Game");
		if (Environment.GetEnvironmentVariable("GAME_SERVER") == null && !args.Contains("--no-server")) {
			int port = ServerStandIn.GameServer.FreePort();
			new ServerStandIn.GameServer(port).LoadCreators().Start();
			Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
		}
		Engine.LoadSceneNow(scene, false);
		Engine.RunFor(3f);
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			try {
				switch (parts[0]) {
					case "quit": Engine.Quit(); return 0;
					case "show": Show(); break;
					case "wait": Engine.RunFor(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
					case "tap": if (parts.Length > 2) Drag(Find(parts[1]), parts[2]); else Tap(Find(parts[1])); Engine.RunFor(Settle); break;
					case "type": Type(Find(parts[1]), parts.Length > 2 ? parts[2] : ""); Engine.RunFor(Settle); break;
					case "text": Console.WriteLine(parts[1] + ": " + Find(parts[1]).GetComponent<tk2dTextMesh>().text); break;
					default: Console.WriteLine("commands: show | tap NAME | type NAME TEXT | text NAME | wait SECONDS | quit"); break;
				}
			}
			catch (Exception e) {
				while (e.InnerException != null) e = e.InnerException;
				bool hosts = e.GetType() == typeof(Exception);
				Console.WriteLine("! " + (hosts ? "" : "Exception " + e.GetType().Name + ": ") + e.Message);
				if (!hosts) Console.Error.WriteLine(e.StackTrace);
			}
		}
		Engine.Quit();
		return 0;
	}

	static bool Is(object o, string typeName) {
		for (var t = o.GetType(); t != null; t = t.BaseType) if (t.Name == typeName) return true;
		return false;
	}

	static string PathOf(Transform t, Transform top) {
		var names = new List<string>();
		for (; t != null && t != top; t = t.parent) names.Insert(0, t.name);
		return string.Join("/", names);
	}

	// The windows on screen: every active Window2, the front one last.
	static List<Component> Windows() {
		return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => Is(m, "Window2")).Cast<Component>()
			.OrderBy(w => w.transform.position.z * -1).ToList();
	}

	static void Show() {
		Console.WriteLine("scene: " + Application.loadedLevelName);
		var windows = Windows();
		var sceneTaps = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
			.Where(m => Is(m, "InputElement") && !Is(m, "CameraInputHandler") && !windows.Any(w => m.transform.IsChildOf(w.transform)))
			.Select(m => PathOf(m.transform, m.transform.root.parent)).Distinct().OrderBy(p => p);
		Console.WriteLine("  tap: " + string.Join(", ", sceneTaps));
		// The game's passing notices (GameNotificationUI), shown for a few seconds.
		foreach (var notice in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => Is(m, "GameNotificationUIItem"))) {
			foreach (var text in notice.GetComponentsInChildren<tk2dTextMesh>()) if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("  notice: " + text.text);
		}
		// In an editor: where its camera is, and the placeables on the hex grid.
		var cam = EditorCamera();
		if (cam != null) {
			Console.WriteLine("  view: at " + Round(cam.transform.position) + " facing " + Round(cam.transform.forward));
			var placed = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => Is(m, "HexEntity") && m.gameObject.activeInHierarchy).Select(Placed).Where(p => p != null);
			Console.WriteLine("  placeables: " + string.Join(", ", placed.OrderBy(p => p)));
		}
		foreach (var w in windows) {
			Console.WriteLine("window " + w.GetType().Name);
			foreach (var text in w.GetComponentsInChildren<tk2dTextMesh>()) {
				if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("  " + PathOf(text.transform, w.transform) + ": " + text.text);
			}
			var paths = Tappable(w).Select(t => PathOf(t, w.transform)).Where(p => p.Length > 0).ToList();
			// Rows repeat their names: the k-th of a repeated path is tapped as path#k.
			var taps = paths.Select((p, i) => paths.Count(q => q == p) > 1 ? p + "#" + (paths.Take(i).Count(q => q == p) + 1) : p);
			Console.WriteLine("  tap: " + string.Join(", ", taps));
		}
	}

	static List<Transform> Tappable(Component w) {
		return w.GetComponentsInChildren<MonoBehaviour>().Where(m => Is(m, "InputElement") && !Is(m, "CameraInputHandler") && m.enabled)
			.Select(m => m.transform).Distinct().ToList();
	}

	// The active object NAME names: its path ends with NAME's names; the one in the front window wins
	// (NAME#k: the k-th of them there, in the order show lists them).
	static GameObject Find(string name) {
		int index = 0, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index)) name = name.Substring(0, hash);
		string[] want = name.Split('/');
		var matches = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => {
			var tt = t;
			for (int i = want.Length - 1; i >= 0; i--, tt = tt.parent) {
				if (tt == null || tt.name != want[i]) return false;
			}
			return true;
		}).ToList();
		if (matches.Count == 0) throw new Exception("nothing named " + name);
		var windows = Windows();
		for (int i = windows.Count - 1; i >= 0; i--) {
			var inWindow = matches.Where(m => m.IsChildOf(windows[i].transform)).ToList();
			if (index > 0 && inWindow.Count > 0) {
				var rows = Tappable(windows[i]).Where(inWindow.Contains).ToList();
				if (index > rows.Count) throw new Exception("no " + name + "#" + index);
				return rows[index - 1].gameObject;
			}
			if (inWindow.Count > 0) return inWindow.Last().gameObject;
		}
		return matches.OrderBy(m => m.GetInstanceID()).Last().gameObject;
	}

	// A touch as CameraInputHandler delivers it after its ray cast: down, then up on the same element.
	// An object of the world with no InputElement of its own is touched where the camera shows it.
	static void Tap(GameObject go) {
		var element = go.GetComponents<MonoBehaviour>().FirstOrDefault(m => Is(m, "InputElement"));
		if (element == null && TouchCamera() != null) {
			Drag(go, null);
			return;
		}
		if (element == null) throw new Exception(go.name + " has no InputElement");
		var inputType = Prefabs.FindType("MouseInput");
		object input = Activator.CreateInstance(inputType, 0, null);
		element.GetType().GetMethod("OnNewInput").Invoke(element, new[] { input });
		Engine.Frame();
		element.GetType().GetMethod("OnInputUp").Invoke(element, new[] { input });
	}

	// The camera whose own InputElement takes touches on the world: the main camera, or an editor's.
	static Camera TouchCamera() {
		Func<Camera, bool> takes = c => c.enabled && c.GetComponents<MonoBehaviour>().Any(m => Is(m, "InputElement") && m.enabled);
		var main = Camera.main;
		return main != null && takes(main) ? main : UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(takes);
	}

	// In an editor (village or defence), its camera.
	static Camera EditorCamera() {
		var cam = TouchCamera();
		return cam != null && cam.GetComponents<MonoBehaviour>().Any(m => m.GetType().Name.EndsWith("EditorInput")) ? cam : null;
	}

	// Where the camera shows a point of the world: the host's touch goes there.
	static Vector3 ScreenPoint(Camera cam, Vector3 world, string name) {
		Vector3 point = cam.WorldToScreenPoint(world);
		if (point.z <= 0f) throw new Exception(name + " is not in view");
		return point;
	}

	static string Round(Vector3 v) {
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0},{1:0.0},{2:0.0}", v.x, v.y, v.z);
	}

	// A placeable (HexEntity) with its hex and turn; null for one not placed (no definition yet).
	static string Placed(MonoBehaviour m) {
		object v, turn;
		try {
			v = m.GetType().GetProperty("hexPosition").GetValue(m);
			turn = m.GetType().GetProperty("hexRotation").GetValue(m);
		} catch (System.Reflection.TargetInvocationException) { return null; }
		var t = v.GetType();
		return PathOf(m.transform, m.transform.root.parent) + " at hex " + t.GetField("x").GetValue(v) + "," + t.GetField("y").GetValue(v) + "," + t.GetField("z").GetValue(v) + " turned " + turn;
	}

	// A floor point: the world centre of hex "x,y,z" on the scene's hex grid, or the place of an object.
	static Vector3 Point(string name) {
		var c = name.Split(',');
		if (c.Length != 3) return Find(name).transform.position;
		var holder = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Select(m => m.GetType().GetProperty("hexGrid")?.GetValue(m)).FirstOrDefault(g => g != null);
		if (holder == null) throw new Exception("no hex grid here");
		var vector = Activator.CreateInstance(Prefabs.FindType("HexVector"), int.Parse(c[0]), int.Parse(c[1]), int.Parse(c[2]), 1, 1);
		var hex = holder.GetType().GetMethod("GetHexAtHexVector").Invoke(holder, new[] { vector });
		if (hex == null) throw new Exception("no hex " + name);
		return (Vector3)hex.GetType().GetField("globalLoc").GetValue(hex);
	}

	// A press on an object of the world where the camera shows it, moved to where it shows TO (none: not
	// moved), let go there; the camera's own InputElement takes it.
	static void Drag(GameObject go, string to) {
		var cam = TouchCamera();
		if (cam == null) throw new Exception("no camera takes touches here");
		var element = cam.GetComponents<MonoBehaviour>().First(m => Is(m, "InputElement") && m.enabled);
		var collider = go.GetComponents<Collider>().FirstOrDefault();
		Input.mousePosition = ScreenPoint(cam, collider != null ? collider.bounds.center : go.transform.position, go.name);
		var input = Activator.CreateInstance(Prefabs.FindType("MouseInput"), 0, null);
		element.GetType().GetMethod("OnNewInput").Invoke(element, new[] { input });
		Engine.Frame();
		if (to != null) {
			Input.mousePosition = ScreenPoint(cam, Point(to), to);
			element.GetType().GetMethod("OnInputMove").Invoke(element, new[] { input });
			Engine.Frame();
		}
		element.GetType().GetMethod("OnInputUp").Invoke(element, new[] { input });
	}

	static void Type(GameObject go, string text) {
		Tap(go);
		Engine.Frame();
		var keyboard = TouchScreenKeyboard.current;
		if (keyboard == null) throw new Exception(go.name + " opened no keyboard");
		keyboard.text = text;
		Engine.Frame();
		keyboard.done = true;
	}
}

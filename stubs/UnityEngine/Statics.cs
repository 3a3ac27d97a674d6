// Stand-in for Unity's static services: Time (fixed step per frame), Debug, PlayerPrefs (kept in a file),
// Application and scene loading, Resources, Screen, Input (no device: the host delivers taps), and the
// settings classes the game sets but that render nothing here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	public static class Time {
		public static float time { get; private set; }
		static float frameDeltaTime;
		internal static bool inFixedStep;
		// Within FixedUpdate, as in Unity, deltaTime is the fixed step.
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } private set { frameDeltaTime = value; } }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Grows by each frame's step, not by the wall clock; in Unity it is real elapsed time.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		/// <summary>
		/// Unity restarts this count when a level loads; here it is the whole game time since
		/// start.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Unity smooths this value over several frames; here it is the current frame's plain
		/// delta.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static int frameCount { get; private set; }

		// The wall clock of this run: its start, plus the game time that has passed (not a Unity member;
		// WWW sends it so a server stand-in elsewhere keeps the game's pace).
		public static readonly DateTime startedUtc = DateTime.UtcNow;
		public static DateTime clockUtc { get { return startedUtc.AddSeconds(realtimeSinceStartup); } }

		internal static void Advance(float step) {
			unscaledDeltaTime = step;
			unscaledTime += step;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Debug {
		/// <summary>
		/// Always true; Unity answers true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		// Where the log goes; the host and tests may point it elsewhere.
		public static TextWriter Output = Console.Error;
		public static bool Quiet = Environment.GetEnvironmentVariable("UNITY_QUIET") == "1";

		static void Write(string level, object message, LogType type = LogType.Log) {
			if (!Quiet || level != "") Output.WriteLine(level + (message == null ? "Null" : message.ToString()));
			Application.RaiseLog(message, type);
		}

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message, LogType.Warning); }
		public static void LogError(object message) { Write("Error: ", message, LogType.Error); }
		public static void LogError(object message, Object context) { Write("Error: ", message, LogType.Error); }
		public static void LogException(Exception exception) { Write("Exception: ", exception, LogType.Exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception: ", exception, LogType.Exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}

	// Kept in prefs.json in the folder the setting UNITY_PREFS_DIR names (default: ~/.local/share/game-prefs).
	public static class PlayerPrefs {
		static Dictionary<string, JsonElement> values;

		public static string Folder {
			get {
				var env = Environment.GetEnvironmentVariable("UNITY_PREFS_DIR");
				if (!string.IsNullOrEmpty(env)) return env;
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-prefs");
			}
		}

		static string FilePath { get { return Path.Combine(Folder, "prefs.json"); } }

		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, JsonElement>();
					if (File.Exists(FilePath)) {
						values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
					}
				}
				return values;
			}
		}

		static void Set(string key, object value) {
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Every change is written to the file at once; Unity keeps changes in memory until
			// Save is called or the application quits.
			Save();
		}

		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) {
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) {
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key) {
			if (Values.Remove(key)) Save();
		}

		public static void DeleteAll() {
			Values.Clear();
			Save();
		}

		public static void Save() {
			Directory.CreateDirectory(Folder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		// Forgets what was read, so the next call reads the file again (a new run of the program).
		public static void Reload() {
			values = null;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 20 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, Unknown = 42 }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application {
		static readonly List<string> urls = new List<string>();
		static LogCallback logCallback;
		static bool inLogCallback;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		// What is logged goes to the one callback the game registers (a log inside the callback does not).
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		internal static void RaiseLog(object message, LogType type) {
			if (logCallback == null || inLogCallback) return;
			var e = message as Exception;
			inLogCallback = true;
			try {
				logCallback(e != null ? e.GetType().Name + ": " + e.Message : message == null ? "Null" : message.ToString(), e != null ? e.StackTrace ?? "" : type == LogType.Log ? "" : Environment.StackTrace, type);
			}
			finally { inLogCallback = false; }
		}

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// False although platform says Android; on an Android device Unity answers true.
		/// </summary>
		public static bool isMobilePlatform { get { return false; } }
		// The game is built for Android (its live store is Google's): its plug-in calls go to the stand-ins.
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "4.6.0"; } }
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static string loadedLevelName { get; internal set; } = "";
		/// <summary>
		/// Always 0, even after a level loads; Unity gives the build index of the loaded level.
		/// </summary>
		public static int loadedLevel { get { return 0; } }
		public static bool isLoadingLevel { get { return false; } }
		public static string persistentDataPath { get { return Dir("persistent"); } }
		public static string temporaryCachePath { get { return Dir("cache"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		static string Dir(string name) {
			var d = Path.Combine(PlayerPrefs.Folder, name);
			Directory.CreateDirectory(d);
			return d;
		}

		// URLs the game asked the system to open (a browser or store page); nothing opens here.
		public static IList<string> OpenedURLs { get { return urls; } }

		public static void OpenURL(string url) {
			urls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		public static void ExternalCall(string functionName, params object[] args) { }
		/// <summary>
		/// Only logs; Unity ends the player, and ignores the call only in the editor.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }

		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.QueueLoad(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
	}

	public static class Resources {
		public static Object Load(string path) { return Prefabs.Load(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return Prefabs.Load(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return Prefabs.Load(path, typeof(T)) as T; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		public static void UnloadAsset(Object assetToUnload) { }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.AllObjects(type).ToArray(); }
	}

	public static class Screen {
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get { return 160f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
		/// <summary>
		/// Applies at once; Unity switches the resolution only when the current frame has finished.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

	public static class SleepTimeout {
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo {
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "Stand-in"; } }
		public static string deviceUniqueIdentifier {
			get {
				// The ID is kept in PlayerPrefs, so DeleteAll or another prefs folder yields a new
				// one; Unity's identifier does not depend on the prefs.
				var id = PlayerPrefs.GetString("__deviceId", "");
				if (id == "") {
					id = Guid.NewGuid().ToString("N");
					PlayerPrefs.SetString("__deviceId", id);
				}
				return id;
			}
		}
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, M = 109, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

	// No device: no touches, keys or mouse; the host delivers taps to InputElements directly.
	public static class Input {
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index"); }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static bool multiTouchEnabled { get; set; }
		// Where the last touch was: the host sets it when it taps a point of the world.
		public static Vector3 mousePosition { get; set; }
		public static string inputString { get { return ""; } }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetButton(string name) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static string[] GetJoystickNames() { return new string[0]; }
		public static void ResetInputAxes() { }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: the host's "type" command fills the open one.
	public class TouchScreenKeyboard {
		public static TouchScreenKeyboard current { get; private set; }
		public string text { get; set; }
		public bool done { get; set; }
		public bool active { get; set; }
		public bool wasCanceled { get; set; }
		public static bool hideInput { get; set; }

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) { return Open(text, keyboardType, autocorrection, false, false); }
		/// <summary>
		/// The keyboard type, autocorrection, multiline and secure flags are ignored; Unity passes
		/// them to the device keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) {
			current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return current;
		}
	}

	public static class QualitySettings {
		public static float shadowDistance { get; set; } = 40f;
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; }
		static int level = 3;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
		/// <summary>
		/// There is no upper bound, so the level can pass the last entry of names; Unity stops at
		/// the highest level.
		/// </summary>
		public static void IncreaseLevel() { level++; }
		public static void IncreaseLevel(bool applyExpensiveChanges) { level++; }
		public static void DecreaseLevel() { if (level > 0) level--; }
		public static void DecreaseLevel(bool applyExpensiveChanges) { if (level > 0) level--; }
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings {
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static float fogDensity { get; set; }
		public static Color fogColor { get; set; }
	}

	public static class Gizmos {
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public class Shader : Object {
		/// <summary>
		/// Gives a shader for any name; Unity returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void WarmupAllShaders() { }
	}

	public static class Profiler {
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}

	public static class GL {
		public static void LoadIdentity() { }
		public static void LoadProjectionMatrix(Matrix4x4 mat) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
	}

	public static class Graphics {
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}

	public static class StaticBatchingUtility {
		public static void Combine(GameObject staticBatchRoot) { }
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	public class GUIStyleState {
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public class GUIStyle {
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyle() { }
		/// <summary>
		/// Copies only fontSize; Unity's copy constructor copies all of the other style's settings.
		/// </summary>
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class GUI {
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Box(Rect position, string text) { }
	}

	public static class GUILayout {
		public static void Label(string text, params object[] options) { }
		public static bool Button(string text, params object[] options) { return false; }
	}

	// The crashes of earlier runs, as the device keeps them: one file each in the folder crashes/ beside PlayerPrefs.
	public class CrashReport {
		static string Folder { get { return Path.Combine(PlayerPrefs.Folder, "crashes"); } }
		string file;
		public static CrashReport[] reports {
			get {
				if (!Directory.Exists(Folder)) return new CrashReport[0];
				return Directory.GetFiles(Folder).OrderBy(f => f).Select(f => new CrashReport { file = f, time = File.GetLastWriteTime(f), text = File.ReadAllText(f) }).ToArray();
			}
		}
		public DateTime time { get; private set; }
		public string text { get; private set; }
		public void Remove() { File.Delete(file); }
		public static void RemoveAll() { foreach (var r in reports) r.Remove(); }
	}

	// No Java runtime here: a call goes to the plug-in stand-in marked [AndroidPlugin("java.class.Name")] for
	// its class (a static method of the call's name), and otherwise answers the type's default.
	[AttributeUsage(AttributeTargets.Class)]
	public class AndroidPluginAttribute : Attribute {
		public readonly string className;
		public AndroidPluginAttribute(string className) { this.className = className; }
	}

	public class AndroidJavaObject : IDisposable {
		readonly Type plugin;

		/// <summary>
		/// The args are ignored, as no Java constructor runs; Unity passes them to the Java class's
		/// constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) {
			plugin = typeof(AndroidJavaObject).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes(typeof(AndroidPluginAttribute), false).Cast<AndroidPluginAttribute>().Any(a => a.className == className));
		}

		object Run(string methodName, object[] args) {
			var m = plugin?.GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
			return m == null ? null : m.Invoke(null, args);
		}

		public void Call(string methodName, params object[] args) { Run(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { var r = Run(methodName, args); return r is T ? (T)r : default(T); }
		public void CallStatic(string methodName, params object[] args) { Run(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { var r = Run(methodName, args); return r is T ? (T)r : default(T); }
		/// <summary>
		/// Always the type's default; Unity reads the Java class's static field.
		/// </summary>
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	// Unity's Java side: UnityPlayer.UnitySendMessage(object, method, text) reaches the object at the next frame.
	public static class UnityPlayer {
		public static void UnitySendMessage(string objectName, string methodName, string message) {
			Engine.Later(() => {
				var go = GameObject.Find(objectName);
				if (go != null) go.SendMessage(methodName, message);
			});
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}
}

// Stand-in for the iTween tweening library: a component that really moves, scales, rotates, fades and counts values over frames, then sends the callbacks; renders nothing.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	/// <summary>
	/// Only these easings exist here. iTween's spring, bounce, back, elastic and punch types are
	/// missing, so Launch cannot parse such a name given as a string and the tween keeps the
	/// default easeOutExpo.
	/// </summary>
	public enum EaseType {
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear
	}

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, MoveBy, Scale, Rotate, Value, Audio, PunchScale, CameraFade }

	static GameObject cameraFade;
	static float cameraFadeAlpha;
	static int cameraFadeDepth;

	Kind kind;
	Hashtable args;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;
	LoopType loop = LoopType.none;
	bool local, started, reverse, stopped, ignoreTimeScale, fromKnown;
	float lastRealtime;
	Vector3 from, to;
	float lastEased;
	bool isFloat = true;
	Space space = Space.Self;
	AudioSource audioSource;

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd count keeps every full pair and drops only the last argument, whereas iTween logs
		// its error and returns null instead of a table.
		if (args.Length % 2 != 0) Debug.LogError("iTween.Hash: odd number of arguments, the last one is ignored");
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, args, Kind.Move);
	}

	public static void MoveFrom(GameObject target, Hashtable args) {
		iTween t = Launch(target, args, Kind.Move);
		if (t == null) return;
		t.to = t.GetPosition();
		t.from = t.VectorArg("position", t.to);
		t.fromKnown = true;
		t.SetPosition(t.from);
	}

	public static void MoveBy(GameObject target, Hashtable args) {
		iTween t = Launch(target, args, Kind.MoveBy);
		if (t == null) return;
		t.to = t.VectorArg("amount", Vector3.zero);
		if (t.args["space"] is Space) t.space = (Space)t.args["space"];
	}

	public static void MoveUpdate(GameObject target, Vector3 position, float time) {
		if (target == null) return;
		float k = time > 0f ? System.Math.Min(1f, Time.deltaTime / time) : 1f;
		Transform tr = target.transform;
		tr.position = tr.position + (position - tr.position) * k;
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch(target, args, Kind.Scale);
	}

	public static void ScaleFrom(GameObject target, Hashtable args) {
		iTween t = Launch(target, args, Kind.Scale);
		if (t == null) return;
		t.to = target.transform.localScale;
		t.from = t.VectorArg("scale", t.to);
		t.fromKnown = true;
		target.transform.localScale = t.from;
	}

	public static void RotateTo(GameObject target, Hashtable args) {
		Launch(target, args, Kind.Rotate);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time) {
		iTween t = Launch(target, Hash("amount", amount, "time", time), Kind.PunchScale);
		if (t != null) t.to = amount;
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		iTween t = Launch(target, args, Kind.Value);
		if (t == null) return;
		object a = t.args["from"], b = t.args["to"];
		if (a is Vector3 || b is Vector3) {
			t.isFloat = false;
			t.from = a is Vector3 ? (Vector3)a : Vector3.zero;
			t.to = b is Vector3 ? (Vector3)b : Vector3.zero;
		} else {
			t.from = new Vector3(ToFloat(a, 0f), 0f, 0f);
			t.to = new Vector3(ToFloat(b, 0f), 0f, 0f);
		}
		t.fromKnown = true;
	}

	// Fades the volume and pitch of the target's AudioSource from the given ones to its current ones.
	public static void AudioFrom(GameObject target, float volume, float pitch, float time) {
		if (target == null) return;
		AudioSource source = target.GetComponent<AudioSource>();
		if (source == null) return;
		iTween t = Launch(target, Hash("volume", volume, "pitch", pitch, "time", time), Kind.Audio);
		t.audioSource = source;
		t.from = new Vector3(volume, pitch, 0f);
		t.to = new Vector3(source.volume, source.pitch, 0f);
		t.fromKnown = true;
		source.volume = volume;
		source.pitch = pitch;
	}

	// The camera fade is a bare GameObject holding an alpha value; nothing is drawn.
	public static GameObject CameraFadeAdd() {
		// A later call returns the existing fade object again, whereas iTween returns null once a
		// fade has been added.
		if (cameraFade == null) {
			cameraFade = new GameObject("iTween Camera Fade");
			cameraFadeAlpha = 0f;
		}
		return cameraFade;
	}

	public static void CameraFadeDepth(int depth) {
		// The depth is only stored, and nothing reads it. In iTween it sets the z position of the
		// fade object.
		cameraFadeDepth = depth;
	}

	public static void CameraFadeTo(float amount, float time) {
		CameraFade(cameraFadeAlpha, amount, time);
	}

	public static void CameraFadeFrom(float amount, float time) {
		CameraFade(amount, cameraFadeAlpha, time);
	}

	public static void CameraFadeDestroy() {
		if (cameraFade != null) Destroy(cameraFade);
		cameraFade = null;
	}

	static void CameraFade(float fromAlpha, float toAlpha, float time) {
		if (cameraFade == null) {
			Debug.LogError("iTween: call CameraFadeAdd before fading the camera");
			return;
		}
		iTween t = Launch(cameraFade, Hash("time", time, "easetype", EaseType.linear), Kind.CameraFade);
		t.from = new Vector3(fromAlpha, 0f, 0f);
		t.to = new Vector3(toAlpha, 0f, 0f);
		t.fromKnown = true;
		cameraFadeAlpha = fromAlpha;
	}

	public static void Stop(GameObject target) {
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	public static int Count(GameObject target) {
		if (target == null) return 0;
		int n = 0;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.stopped) n++;
		return n;
	}

	static iTween Launch(GameObject target, Hashtable args, Kind kind) {
		if (target == null) return null;
		Hashtable clean = new Hashtable();
		if (args != null) foreach (DictionaryEntry e in args) clean[e.Key is string ? ((string)e.Key).ToLowerInvariant() : e.Key] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = clean;
		t.time = System.Math.Max(0f, ToFloat(clean["time"], 1f));
		t.delay = ToFloat(clean["delay"], 0f);
		t.local = clean["islocal"] is bool && (bool)clean["islocal"];
		t.ignoreTimeScale = clean["ignoretimescale"] is bool && (bool)clean["ignoretimescale"];
		t.lastRealtime = Time.realtimeSinceStartup;
		object ease = clean["easetype"], loop = clean["looptype"];
		if (ease is EaseType) t.ease = (EaseType)ease;
		else if (ease is string) System.Enum.TryParse((string)ease, true, out t.ease);
		if (loop is LoopType) t.loop = (LoopType)loop;
		else if (loop is string) System.Enum.TryParse((string)loop, true, out t.loop);
		return t;
	}

	void Update() {
		if (stopped || args == null) return;
		float dt = Time.deltaTime;
		if (ignoreTimeScale) {
			float now = Time.realtimeSinceStartup;
			dt = Time.timeScale > 0f ? Time.deltaTime / Time.timeScale : now - lastRealtime;
			lastRealtime = now;
		}
		if (!started) {
			delay -= dt;
			if (delay > 0f) return;
			dt = -delay;
			Begin();
			if (stopped) return;
		}
		elapsed += dt;
		while (elapsed >= time - 1e-5f) {
			if (loop == LoopType.none) {
				Apply(reverse ? 0f : 1f);
				Callback("onupdate");
				if (stopped) return;
				Callback("oncomplete");
				Dispose();
				return;
			}
			Apply(reverse ? 0f : 1f);
			if (loop == LoopType.pingPong) reverse = !reverse;
			else lastEased = 0f;
			if (time <= 0f) { Callback("onupdate"); return; }
			elapsed -= time;
		}
		float t = elapsed / time;
		Apply(Ease(reverse ? 1f - t : t));
		Callback("onupdate");
	}

	// Start values of the "to" tweens are taken when the tween starts (after its delay).
	void Begin() {
		started = true;
		if (kind != Kind.Value && kind != Kind.CameraFade)
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && !other.stopped && other.started && SameGroup(other.kind, kind)) other.Dispose();
		Transform tr = transform;
		switch (kind) {
		case Kind.Move:
			if (!fromKnown) { from = GetPosition(); to = VectorArg("position", from); }
			break;
		case Kind.Scale:
			if (!fromKnown) { from = tr.localScale; to = VectorArg("scale", from); }
			break;
		case Kind.Rotate:
			from = local ? tr.localRotation.eulerAngles : tr.rotation.eulerAngles;
			to = VectorArg("rotation", from);
			to = new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
			break;
		case Kind.PunchScale:
			from = tr.localScale;
			break;
		}
		Callback("onstart");
	}

	static bool SameGroup(Kind a, Kind b) {
		if (a == Kind.MoveBy) a = Kind.Move;
		if (b == Kind.MoveBy) b = Kind.Move;
		return a == b;
	}

	void Apply(float e) {
		Transform tr = transform;
		switch (kind) {
		case Kind.Move:
			SetPosition(Lerp(from, to, e));
			break;
		case Kind.MoveBy:
			tr.Translate(to * (e - lastEased), space);
			lastEased = e;
			break;
		case Kind.Scale:
			tr.localScale = Lerp(from, to, e);
			break;
		case Kind.Rotate:
			Quaternion q = Quaternion.Euler(Lerp(from, to, e));
			if (local) tr.localRotation = q; else tr.rotation = q;
			break;
		case Kind.PunchScale:
			float t = time > 0f ? System.Math.Min(1f, elapsed / time) : 1f;
			tr.localScale = from + to * (float)(System.Math.Sin(t * System.Math.PI * 3.0) * (1.0 - t));
			break;
		case Kind.Audio:
			if (audioSource != null) {
				Vector3 v = Lerp(from, to, e);
				audioSource.volume = v.x;
				audioSource.pitch = v.y;
			}
			break;
		case Kind.CameraFade:
			if (gameObject == cameraFade) cameraFadeAlpha = Lerp(from, to, e).x;
			break;
		case Kind.Value:
			lastEased = e;
			break;
		}
	}

	void Callback(string key) {
		string method = args[key] as string;
		if (method == null) return;
		GameObject target = args[key + "target"] as GameObject;
		if (ReferenceEquals(target, null)) target = gameObject;
		if (target == null) return;
		object param = args[key + "params"];
		if (kind == Kind.Value && key == "onupdate") {
			Vector3 v = Lerp(from, to, lastEased);
			param = isFloat ? (object)v.x : v;
		}
		target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose() {
		if (stopped) return;
		stopped = true;
		Destroy(this);
	}

	Vector3 GetPosition() {
		return local ? transform.localPosition : transform.position;
	}

	void SetPosition(Vector3 p) {
		if (local) transform.localPosition = p; else transform.position = p;
	}

	// A Vector3 (or a Transform's matching value, or one number for all axes) under key, with "x"/"y"/"z" overriding axes.
	Vector3 VectorArg(string key, Vector3 current) {
		Vector3 v = current;
		object o = args[key];
		if (o is Vector3) v = (Vector3)o;
		else if (o is Vector2) v = new Vector3(((Vector2)o).x, ((Vector2)o).y, current.z);
		else if (o is Transform) {
			Transform t = (Transform)o;
			if (key == "scale") v = t.localScale;
			else if (key == "rotation") v = local ? t.localRotation.eulerAngles : t.rotation.eulerAngles;
			else v = local ? t.localPosition : t.position;
		} else if (o is float || o is int || o is double) {
			float f = ToFloat(o, 0f);
			v = new Vector3(f, f, f);
		}
		if (args.ContainsKey("x")) v.x = ToFloat(args["x"], v.x);
		if (args.ContainsKey("y")) v.y = ToFloat(args["y"], v.y);
		if (args.ContainsKey("z")) v.z = ToFloat(args["z"], v.z);
		return v;
	}

	// Shortest signed turn from angle a to angle b, in degrees.
	static float DeltaAngle(float a, float b) {
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		else if (d < -180f) d += 360f;
		return d;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
		return a + (b - a) * t;
	}

	static float ToFloat(object o, float fallback) {
		if (o is float) return (float)o;
		if (o is int) return (int)o;
		if (o is double) return (float)(double)o;
		if (o is long) return (long)o;
		return fallback;
	}

	float Ease(float t) {
		if (ease == EaseType.linear) return t;
		string name = ease.ToString();
		if (name.StartsWith("easeInOut")) return t < 0.5f ? EaseIn(name, t * 2f) / 2f : 1f - EaseIn(name, 2f - t * 2f) / 2f;
		if (name.StartsWith("easeOut")) return 1f - EaseIn(name, 1f - t);
		return EaseIn(name, t);
	}

	static float EaseIn(string name, float t) {
		if (name.EndsWith("Quad")) return t * t;
		if (name.EndsWith("Cubic")) return t * t * t;
		if (name.EndsWith("Quart")) return t * t * t * t;
		if (name.EndsWith("Quint")) return t * t * t * t * t;
		if (name.EndsWith("Sine")) return 1f - (float)System.Math.Cos(t * System.Math.PI / 2.0);
		if (name.EndsWith("Expo")) return t <= 0f ? 0f : (float)System.Math.Pow(2.0, 10.0 * (t - 1.0));
		if (name.EndsWith("Circ")) return 1f - (float)System.Math.Sqrt(System.Math.Max(0.0, 1.0 - t * t));
		return t;
	}
}

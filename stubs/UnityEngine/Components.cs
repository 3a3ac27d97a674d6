// Stand-in for Unity's built-in components and assets (cameras, lights, renderers, meshes, materials,
// colliders, physics, animation, audio): they keep the state the game sets and render or simulate nothing,
// except the camera's screen/world mapping and ray casts against box, sphere and capsule colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }
		public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }

		public static Camera main {
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		public static Camera current { get { return main ?? allCameras.FirstOrDefault(); } }

		public static Camera[] allCameras {
			get { return Engine.FindObjectsOfType(typeof(Camera), false).Cast<Camera>().ToArray(); }
		}

		public void Render() { }

		float HalfHeightAt(float distance) {
			return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p) {
			float h = HalfHeightAt(p.z), w = h * aspect;
			Vector3 local = new Vector3((p.x * 2f - 1f) * w, (p.y * 2f - 1f) * h, p.z);
			return transform.TransformPoint(local);
		}

		public Vector3 WorldToViewportPoint(Vector3 world) {
			Vector3 local = transform.InverseTransformPoint(world);
			float h = HalfHeightAt(local.z), w = h * aspect;
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / w * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			return ViewportToWorldPoint(ScreenToViewportPoint(p));
		}

		public Vector3 WorldToScreenPoint(Vector3 p) {
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) {
			var r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 p) {
			var r = pixelRect;
			return new Vector3(p.x * r.width + r.x, p.y * r.height + r.y, p.z);
		}

		public Ray ViewportPointToRay(Vector3 p) {
			if (orthographic) {
				Vector3 o = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
				return new Ray(o, transform.forward);
			}
			Vector3 far = ViewportToWorldPoint(new Vector3(p.x, p.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 p) {
			return ViewportPointToRay(ScreenToViewportPoint(p));
		}
	}

	public enum LightType { Spot, Directional, Point }
	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour {
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public int cullingMask { get; set; } = -1;
		public LightShadows shadows { get; set; }
		public LightType type { get; set; } = LightType.Directional;
	}

	public class Texture : Object {
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	// Blank art: missing textures are placeholders of one pixel.
	public class Texture2D : Texture {
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
		public void SetPixel(int x, int y, Color color) { }
		public Color GetPixel(int x, int y) { return Color.clear; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public bool LoadImage(byte[] data) { return true; }
	}

	public class RenderTexture : Texture {
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { }
		public void DiscardContents() { }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Material : Object {
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material() { }
		public Material(Material source) {
			name = source.name;
			foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
			foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
			foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}
		public Material(string contents) { }
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		public void SetTexture(string name, Texture texture) { textures[name] = texture; }
		public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
		public void SetColor(string name, Color color) { colors[name] = color; }
		public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetTextureOffset(string name, Vector2 offset) { if (name == "_MainTex") mainTextureOffset = offset; }
		public void SetTextureScale(string name, Vector2 scale) { if (name == "_MainTex") mainTextureScale = scale; }
		public bool HasProperty(string name) { return true; }
		public bool SetPass(int pass) { return true; }

		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Renderer : Component {
		Material[] sharedMaterialsValue = { new Material() };
		Material[] materialsValue;
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public int sortingOrder { get; set; }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial {
			get { return sharedMaterialsValue.Length > 0 ? sharedMaterialsValue[0] : null; }
			set { sharedMaterialsValue = new[] { value }; materialsValue = null; }
		}

		public Material[] sharedMaterials {
			get { return sharedMaterialsValue; }
			set { sharedMaterialsValue = value ?? new Material[0]; materialsValue = null; }
		}

		// The renderer's own copies, made on first use as Unity does.
		public Material[] materials {
			get {
				if (materialsValue == null) {
					materialsValue = sharedMaterialsValue.Select(m => m == null ? null : new Material(m)).ToArray();
					sharedMaterialsValue = materialsValue;
				}
				return materialsValue;
			}
			set { materialsValue = value; sharedMaterialsValue = value ?? new Material[0]; }
		}

		public Material material {
			get { var m = materials; return m.Length > 0 ? m[0] : null; }
			set { materials = new[] { value }; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } public Color color { get; set; } = Color.white; }
	public class ParticleSystemRenderer : Renderer { public float lengthScale { get; set; } }

	public class LineRenderer : Renderer {
		public void SetPosition(int index, Vector3 position) { }
		public void SetVertexCount(int count) { }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
		public bool useWorldSpace { get; set; }
	}

	public class TrailRenderer : Renderer { public float time { get; set; } public float startWidth { get; set; } public float endWidth { get; set; } }

	public class Mesh : Object {
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }
		public int vertexCount { get { return vertices.Length; } }

		public void Clear() {
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			triangles = new int[0];
		}

		public void RecalculateBounds() {
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void RecalculateNormals() { normals = vertices.Select(v => Vector3.back).ToArray(); }
		public void Optimize() { }
		public void MarkDynamic() { }
	}

	public class MeshFilter : Component {
		Mesh meshValue;
		Mesh sharedMeshValue;
		// An editor-made object's filter holds its mesh asset: a blank one here.
		public Mesh sharedMesh {
			get { if (sharedMeshValue == null && gameObject != null && gameObject.standIn) sharedMeshValue = new Mesh(); return sharedMeshValue; }
			set { sharedMeshValue = value; }
		}
		public Mesh mesh {
			get { if (meshValue == null) meshValue = sharedMesh ?? new Mesh(); sharedMesh = meshValue; return meshValue; }
			set { meshValue = value; sharedMesh = value; }
		}
	}

	public class TextMesh : Component {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
	}

	public class Font : Object { }
	public class Sprite : Object { }
	public class AnimationClip : Object { public float length { get; set; } }
	public class RuntimeAnimatorController : Object { }
	public class AudioClip : Object { public float length { get; set; } }

	public class TextAsset : Object {
		readonly string content;
		public TextAsset() { content = ""; }
		public TextAsset(string text) { content = text ?? ""; }
		public string text { get { return content; } }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Play(ulong delay) { Play(); }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour {
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, BasedOnRenderers = 1, CullUpdateTransforms = 1, CullCompletely = 2 }

	public struct AnimatorStateInfo {
		internal int nameHash;
		public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
		public float normalizedTime { get; internal set; }
		public float length { get { return 1f; } }
	}

	// One animation the controller plays while a bool parameter is set: the events it sends, by name, to
	// the Animator's object at their times in the clip, over and over while the bool stays set.
	[Serializable]
	public class AnimatorClip {
		public string param = "";
		public float length = 1f;
		public bool loop = true;
		public List<AnimatorEvent> events = new List<AnimatorEvent>();
		[NonSerialized] internal float time = -1f;
	}

	[Serializable]
	public class AnimatorEvent {
		public float time;
		public string name = "";
	}

	// The animation controller: it keeps the parameters the game sets; what the editor's controller would
	// do with them comes from view data (Views/Animator.json): root motion moves the object forward at
	// rootMotionSpeed metres a second times the "Speed" parameter, and each clip sends its events while
	// its bool is set. Played at Animator.speed.
	public class Animator : Behaviour {
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		static readonly List<Animator> live = new List<Animator>();
		public float speed { get; set; } = 1f;
		public AnimatorCullingMode cullingMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; } = true;
		public float rootMotionSpeed;
		public List<AnimatorClip> clips = new List<AnimatorClip>();

		public static int StringToHash(string name) {
			unchecked {
				int h = 17;
				foreach (char ch in name ?? "") h = h * 31 + ch;
				return h;
			}
		}

		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is bool && (bool)v; }
		public bool GetBool(int id) { object v; return parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is float ? (float)v : 0f; }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
		public void ResetTrigger(string name) { parameters.Remove(StringToHash(name)); }
		public void SetLayerWeight(int layerIndex, float weight) { }
		public void Play(string stateName) { }
		public void Play(string stateName, int layer) { }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		void OnEnable() { if (!live.Contains(this)) live.Add(this); }
		void OnDisable() { live.Remove(this); }

		// The engine plays every enabled animator once a frame, after the scripts' Update. Root motion of an
		// object on a non-kinematic rigidbody goes with the physics step instead, as Unity moves it there.
		internal static void StepAll(float deltaTime) {
			foreach (var a in live.ToArray()) {
				if (IsNull(a) || !a.isActiveAndEnabled) continue;
				if (!a.OnDynamicBody()) a.RootMotion(deltaTime * a.speed);
				a.Step(deltaTime * a.speed);
			}
		}

		internal static void FixedStepAll(float deltaTime) {
			foreach (var a in live.ToArray()) {
				if (!IsNull(a) && a.isActiveAndEnabled && a.OnDynamicBody()) a.RootMotion(deltaTime * a.speed);
			}
		}

		bool OnDynamicBody() {
			var body = gameObject.FindOwn(typeof(Rigidbody)) as Rigidbody;
			return body != null && !body.isKinematic;
		}

		void RootMotion(float dt) {
			if (applyRootMotion && rootMotionSpeed > 0f) {
				float s = GetFloat("Speed");
				if (s > 0f) transform.position += transform.forward * (s * rootMotionSpeed * dt);
			}
		}

		void Step(float dt) {
			foreach (var clip in clips) {
				if (!GetBool(clip.param)) {
					clip.time = -1f;
					continue;
				}
				if (clip.time < 0f) clip.time = 0f;
				else if (clip.time >= clip.length) continue;
				float from = clip.time, to = clip.time + dt;
				foreach (var e in clip.events) {
					if (e.time >= from && e.time < to) {
						gameObject.SendMessage(e.name, SendMessageOptions.DontRequireReceiver);
						if (IsNull(this) || !GetBool(clip.param)) break;
					}
				}
				if (clip.time < 0f) continue;
				clip.time = to;
				if (clip.loop && clip.time >= clip.length) clip.time -= clip.length;
			}
		}
	}

	public class AnimationState {
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length { get { return 1f; } }
		public float normalizedTime { get; set; }
		public string name { get; set; }
	}

	public class Animation : Behaviour, System.Collections.IEnumerable {
		public bool isPlaying { get; private set; }
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public AnimationState this[string name] { get { return new AnimationState { name = name }; } }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string animation) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
		public void Stop(string name) { isPlaying = false; }
		public void CrossFade(string animation) { isPlaying = true; }
		public void CrossFade(string animation, float fadeLength) { isPlaying = true; }
		public bool IsPlaying(string name) { return isPlaying; }
		public System.Collections.IEnumerator GetEnumerator() { return new AnimationState[0].GetEnumerator(); }
	}

	public class ParticleSystem : Component {
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 1f;
		public float startLifetime { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float duration { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public bool isStopped { get { return !isPlaying; } }
		public int particleCount { get { return 0; } }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
		public bool IsAlive() { return isPlaying; }
	}

	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component {
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddTorque(Vector3 torque) { }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void Sleep() { }
		public void WakeUp() { }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal virtual bool Intersect(Ray ray, out float distance) {
			distance = 0f;
			return false;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) {
			hitInfo = new RaycastHit();
			float d;
			if (!enabled || !gameObject.activeInHierarchy || !Intersect(ray, out d) || d > distance) return false;
			hitInfo = new RaycastHit(this, ray.GetPoint(d), d);
			return true;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }

		internal override bool Intersect(Ray ray, out float distance) {
			// In the box's own space, a slab test; an affine map keeps the ray's parameter, so t is the world distance.
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++) {
				float half = size[i] * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-8f) {
					if (o[i] < -half || o[i] > half) return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmax < Mathf.Max(tmin, 0f)) return false;
			distance = tmin >= 0 ? tmin : tmax;
			return true;
		}
	}

	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool Intersect(Ray ray, out float distance) {
			Vector3 s = transform.lossyScale;
			return SphereHit(ray, transform.TransformPoint(center), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))), out distance);
		}

		internal static bool SphereHit(Ray ray, Vector3 c, float r, out float distance) {
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			distance = 0f;
			if (disc < 0f) return false;
			float sq = Mathf.Sqrt(disc);
			distance = -b - sq;
			if (distance < 0f) distance = -b + sq;
			return distance >= 0f;
		}
	}

	public class CapsuleCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override bool Intersect(Ray ray, out float distance) {
			Vector3 s = transform.lossyScale;
			float r = Mathf.Max(radius, height * 0.5f) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return SphereCollider.SphereHit(ray, transform.TransformPoint(center), r, out distance);
		}
	}

	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override bool Intersect(Ray ray, out float distance) {
			// The plane of the object's own XZ (a floor mesh), as far as the collider goes.
			distance = 0f;
			Vector3 n = transform.up;
			float denom = Vector3.Dot(n, ray.direction);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			distance = Vector3.Dot(transform.position - ray.origin, n) / denom;
			return distance >= 0f;
		}
	}

	public class CharacterController : Collider {
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; }
		public bool isGrounded { get { return true; } }
		public void Move(Vector3 motion) { transform.position += motion; }
		public bool SimpleMove(Vector3 speed) { transform.position += speed * Time.deltaTime; return true; }
	}

	public struct RaycastHit {
		readonly Collider hitCollider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }

		internal RaycastHit(Collider collider, Vector3 point, float distance) {
			hitCollider = collider;
			this.point = point;
			this.distance = distance;
			normal = Vector3.up;
		}

		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return hitCollider == null ? null : hitCollider.transform; } }
		public Rigidbody rigidbody { get { return hitCollider == null ? null : hitCollider.attachedRigidbody; } }
	}

	public struct ContactPoint {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider otherCollider { get; set; }
	}

	public class Collision {
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; set; }
	}

	// Ray casts against the colliders of the active objects; nothing moves by physics here (Simulation tells overlaps).
	public static class Physics {
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static void IgnoreCollision(Collider a, Collider b) { Simulation.IgnorePair(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) { Simulation.IgnorePair(a, b, ignore); }
		public static void IgnoreLayerCollision(int a, int b) { Simulation.IgnoreLayers(a, b, true); }
		public static void IgnoreLayerCollision(int a, int b, bool ignore) { Simulation.IgnoreLayers(a, b, ignore); }

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }

		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (Collider c in Engine.FindObjectsOfType(typeof(Collider), false)) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			var hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) {
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) {
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, DefaultRaycastLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			return Engine.FindObjectsOfType(typeof(Collider), false).Cast<Collider>()
				.Where(c => Vector3.Distance(c.transform.position, position) <= radius).ToArray();
		}
	}
}

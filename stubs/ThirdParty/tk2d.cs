// Stand-in for the 2D Toolkit plug-in (tk2d): keeps text and sprite state, renders nothing.
using System;
using UnityEngine;

// Text label. Commit() only sizes an invisible box mesh (for callers that read the MeshFilter's bounds).
[RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
public class tk2dTextMesh : MonoBehaviour {
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] float _spacing;
	[SerializeField] float _lineSpacing;
	[SerializeField] int _maxChars = 16;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	Mesh mesh;

	public string text { get { return _text; } set { _text = value ?? ""; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public float Spacing { get { return _spacing; } set { _spacing = value; } }
	public float LineSpacing { get { return _lineSpacing; } set { _lineSpacing = value; } }
	public int maxChars { get { return _maxChars; } set { _maxChars = value; } }
	public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }

	void Awake() {
		mesh = null; // a copy made by Instantiate must not share the original's mesh
	}

	public void Commit() {
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null) filter = gameObject.AddComponent<MeshFilter>();
		if (mesh == null || filter.sharedMesh != mesh) {
			mesh = new Mesh();
			filter.sharedMesh = mesh;
		}
		// One unit per character and per line, times scale, placed around the anchor.
		string[] lines = _text.Split('\n');
		int columns = 0;
		foreach (string line in lines) columns = Math.Max(columns, line.Length);
		float w = columns * (1f + _spacing) * _scale.x;
		float h = (1f + (lines.Length - 1) * (1f + _lineSpacing)) * _scale.y;
		int a = (int)_anchor;
		float x0 = -w * (a % 3) / 2f, y0 = -h * (2 - a / 3) / 2f;
		mesh.Clear();
		mesh.vertices = new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0 + w, y0, 0f), new Vector3(x0, y0 + h, 0f), new Vector3(x0 + w, y0 + h, 0f) };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		mesh.RecalculateBounds();
	}
}

public class tk2dSpriteDefinition {
	public string name;
}

public class tk2dSpriteCollectionData : MonoBehaviour {
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int Count { get { return spriteDefinitions.Length; } }

	public int GetSpriteIdByName(string name) {
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
		return -1;
	}
}

public class tk2dBaseSprite : MonoBehaviour {
	public tk2dSpriteCollectionData Collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public tk2dSpriteDefinition CurrentSprite {
		get {
			if (Collection == null || _spriteId < 0 || _spriteId >= Collection.spriteDefinitions.Length) return null;
			return Collection.spriteDefinitions[_spriteId];
		}
	}

	public void SetSprite(int newSpriteId) {
		_spriteId = newSpriteId;
	}

	public bool SetSprite(string spriteName) {
		int id = Collection != null ? Collection.GetSpriteIdByName(spriteName) : -1;
		if (id < 0) {
			Debug.LogError("SetSprite - Sprite not found in collection: " + spriteName);
			return false;
		}
		_spriteId = id;
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) {
		Collection = newCollection;
		SetSprite(newSpriteId);
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) {
		Collection = newCollection;
		return SetSprite(spriteName);
	}

	/// <summary>
	/// Build does nothing here, and SetSprite only stores the id. In tk2d both rebuild the sprite's
	/// mesh.
	/// </summary>
	public virtual void Build() { }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite {
	public Vector2 dimensions = new Vector2(50f, 50f);
	public float borderLeft = 0.2f, borderRight = 0.2f, borderTop = 0.2f, borderBottom = 0.2f;
}

public class tk2dClippedSprite : tk2dBaseSprite {
	public Vector2 clipBottomLeft = new Vector2(0f, 0f);
	public Vector2 clipTopRight = new Vector2(1f, 1f);
}

public class tk2dTiledSprite : tk2dBaseSprite {
	public Vector2 dimensions = new Vector2(50f, 50f);
}

public class tk2dCamera : MonoBehaviour {
	public static tk2dCamera inst;
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;

	void Awake() {
		inst = this;
	}
}

public class tk2dSpriteAnimationClip {
	public string name;
}

public class tk2dSpriteAnimation : MonoBehaviour {
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name) {
		foreach (tk2dSpriteAnimationClip clip in clips)
			if (clip != null && clip.name == name) return clip;
		return null;
	}
}

// Playing only records the clip; no frames advance, so AnimationCompleted never fires on its own.
public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimation Library;
	public event Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	tk2dSpriteAnimationClip currentClip;
	bool playing;

	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public bool Playing { get { return playing; } }

	public void Play(string name) {
		// A name missing from the Library is recorded as a new clip of that name, so
		// IsPlaying(name) turns true. In tk2d no such clip is found and nothing plays.
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(name) : null;
		Play(clip ?? new tk2dSpriteAnimationClip { name = name });
	}

	public void Play(tk2dSpriteAnimationClip clip) {
		currentClip = clip;
		playing = clip != null;
	}

	public bool IsPlaying(string name) {
		return playing && currentClip != null && currentClip.name == name;
	}

	public void Stop() {
		playing = false;
	}
}

public class tk2dUIItem : MonoBehaviour {
	public event Action OnDown, OnUp, OnClick, OnRelease;
	public event Action<tk2dUIItem> OnClickUIItem;
	public bool IsPressed { get; private set; }

	public void SimulateClick() {
		IsPressed = true;
		if (OnDown != null) OnDown();
		IsPressed = false;
		if (OnUp != null) OnUp();
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		if (OnRelease != null) OnRelease();
	}
}

/// <summary>
/// Only holds the button's settings. Nothing here reads input, swaps sprites or raises the three
/// events, which tk2d's button does when touched through its view camera.
/// </summary>
public class tk2dButton : MonoBehaviour {
	public delegate void ButtonHandlerDelegate(tk2dButton source);
	public event ButtonHandlerDelegate ButtonPressedEvent, ButtonDownEvent, ButtonUpEvent;
	public Camera viewCamera;
	public string buttonDownSprite = "button_down", buttonUpSprite = "button_up", buttonPressedSprite = "button_up";
	public GameObject targetObject;
	public string messageName = "";
}

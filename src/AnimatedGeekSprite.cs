/*
 * Steps a GeekSprite through the frames of a named animation from its sprite's collection. When
 * the frame index computed from elapsed time changes, it swaps in that frame's sprite and config.
 * Play selects the animation, and Stop and Pause halt playback without resetting elapsed time.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(GeekSprite))]
public class AnimatedGeekSprite : MonoBehaviour {

	[HideInInspector] private float position=0;
	private bool isPlaying=false;
	[HideInInspector] public GeekSpriteAnimation currentAnimation;
	[HideInInspector] public int frame;

	public System.Collections.Generic.List<string> animations = new System.Collections.Generic.List<string>();
	public float speedMulti = 1;

	GeekSprite geekSprite {
		get { return GetComponent<GeekSprite> (); }
	}

	void Start () {
		position = 0;
		isPlaying = false;
		if(currentAnimation!=null){
			isPlaying = true;
		}
	}
	
	void Update () {
		if (isPlaying&&currentAnimation!=null) {
			position+=Time.deltaTime; 
			
			// Elapsed time measured in frames, wrapped by the frame count; at frameRate 30,
			// speedMulti 2 and 0.1 s that is 6 frames, which is index 2 for four sprites.
			int newFrame = Mathf.FloorToInt(position/(1f/(currentAnimation.frameRate*speedMulti)))%currentAnimation.sprites.Count;
			
			// The sprite is swapped only when the index differs from the stored frame, so index 0
			// right after Start causes no swap.
			if(frame!=newFrame){
				frame = newFrame;
				geekSprite.SwapSprite((GeekSpriteReference)currentAnimation.sprites[frame], currentAnimation.sprites[frame].config);
			}
		}
	}

	public bool Play(string name){
		System.Collections.Generic.List<GeekSpriteAnimation> anims = geekSprite.sprite.collection.animations;
		foreach (GeekSpriteAnimation anim in anims) {
			// Returns false for an unknown name or for the animation that is already current,
			// leaving play state unchanged; elapsed time is not reset here.
			if(anim.name == name && (currentAnimation == null || currentAnimation.name != anim.name)) {
				currentAnimation = anim;
				isPlaying = true;
				return true;
			}
		}
		return false;
	}

	void OnEnable() {
		geekSprite.hideFlags = HideFlags.HideInInspector;
	}

	void OnDisable() {
		geekSprite.hideFlags = HideFlags.None;
	}

	public void ClearAnimation(){
		Stop ();
		currentAnimation = null;
	}

	public void Stop () {
		isPlaying = false;
	}

	public void Pause () {
		isPlaying = false;
	}
}

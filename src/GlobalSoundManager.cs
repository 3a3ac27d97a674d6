using UnityEngine;

/** GlobalSoundManager
 *  This class is a manually managed Singleton, made once at start (InitLoad) and kept across scene transitions, that handles:
 *  - the audio listener used while no hero carries one (the village and battle turn it off while the hero's is on)
 *  - the interface sounds, played by id from the AudioCache
 *  - the sound on/off setting, kept in PlayerPrefs
 */

public class GlobalSoundManager : StaticScript
{
	private const string SOUND_KEY = "soundOn";

	private static GlobalSoundManager _instance;
	public static GlobalSoundManager instance
	{
		get
		{
			// Made on first use if it does not exist yet.
			if (_instance == null)
				Init();
			return _instance;
		}
	}

	private AudioListener globalListener;
	private AudioSource source;

	public static void Init()
	{
		if (_instance == null)
			_instance = new GameObject("GlobalSoundManager").AddComponent<GlobalSoundManager>();
	}

	protected override void Awake()
	{
		// The first instance to wake claims the singleton.
		if (_instance == null)
		{
			_instance = this;
		}

		base.Awake();

		globalListener = GetComponent<AudioListener>();
		if (globalListener == null)
			globalListener = gameObject.AddComponent<AudioListener>();
		source = GetComponent<AudioSource>();
		if (source == null)
			source = gameObject.AddComponent<AudioSource>();
		// The added source plays only through PlayOneShotById.
		source.playOnAwake = false;

		// With no saved setting, sound starts on.
		ApplySound(PlayerPrefs.GetInt(SOUND_KEY, 1) == 1);
	}

	public void PlayOneShotById(string id)
	{
		PlayOneShotById(id, 1f);
	}

	public void PlayOneShotById(string id, float volume)
	{
		AudioClip clip = AudioCache.GetClip(id);
		// Ids with no cached clip are skipped without a sound.
		if (clip != null)
			source.PlayOneShot(clip, volume);
	}

	public void ToggleGlobalListener(bool isOn)
	{
		globalListener.enabled = isOn;
	}

	public void ToggleSound(bool isOn)
	{
		ApplySound(isOn);
		PlayerPrefs.SetInt(SOUND_KEY, isOn ? 1 : 0);
	}

	void ApplySound(bool isOn)
	{
		// AudioListener.volume is global, so this mutes every source in the game, not only this
		// one.
		AudioListener.volume = isOn ? 1f : 0f;
	}
}

using System.Collections.Generic;
using UnityEngine;

/** AudioCache
 *  Loads each sound effect once, by its id, from Resources/Audio, and keeps it for the next caller.
 */
public static class AudioCache
{
	private const string FOLDER = "Audio/";

	private static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	public static AudioClip GetClip(string id)
	{
		AudioClip clip;
		// A cached null is loaded again, so a missing clip is retried, and warned about, on every
		// call.
		if (!clips.TryGetValue(id, out clip) || clip == null)
		{
			clip = Resources.Load(FOLDER + id, typeof(AudioClip)) as AudioClip;
			if (clip == null)
			{
				Debug.LogWarning("AudioCache: no clip " + id);
			}
			// Failed loads are stored too, as null.
			clips[id] = clip;
		}
		return clip;
	}
}

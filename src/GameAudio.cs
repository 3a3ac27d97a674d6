using UnityEngine;

// The Game scene's music: a loop for editing, for a normal and for a corrupted defence, and the
// short strings played over it when an attack is won or lost. Clips come from Resources/Audio.
[RequireComponent(typeof(AudioSource))]
public class GameAudio : MonoBehaviour
{
    public enum Type
    {
        EDIT,
        NORMAL,
        CORRUPTED
    }

    /// <summary>
    /// Sets the volume to 1 and plays the loop while iTween fades the volume in from 0 over 2
    /// seconds.
    /// </summary>
    public void StartAudio(Type type)
    {
        audio.clip = AudioCache.GetClip(GetMusicId(type));
        audio.loop = true;
        audio.volume = 1f;
        iTween.AudioFrom(gameObject, 0f, 1f, 2f);
        audio.Play();
    }

    public void TriggerVictoryString()
    {
        PlayString("victory_string");
    }

    public void TriggerDefeatString()
    {
        PlayString("defeat_string");
    }

    // the loop stops and the string plays once
    private void PlayString(string id)
    {
        audio.Stop();
        audio.PlayOneShot(AudioCache.GetClip(id));
    }

    private static string GetMusicId(Type type)
    {
        // NORMAL and any other value fall through to the normal loop.
        switch (type)
        {
            case Type.EDIT:
                return "music_edit";
            case Type.CORRUPTED:
                return "music_corrupted";
            default:
                return "music_normal";
        }
    }
}

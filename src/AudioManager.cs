using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music (clips under Resources/Sounds) and keeps the sound and music
/// switches of the settings window, saved in PlayerPrefs.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private const string SOUND_ENABLED_KEY = "SoundEnabled";
	private const string MUSIC_ENABLED_KEY = "MusicEnabled";

	public static AudioManager instance { get; private set; }

	/// <summary>
	/// Music playing now, by key ("map", "level"); each entry is the object PlayLooped made.
	/// </summary>
	private Dictionary<string, GameObject> musics = new Dictionary<string, GameObject>();

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool GetSoundEnabled()
	{
		return PlayerPrefs.GetInt(SOUND_ENABLED_KEY, 1) == 1;
	}

	public bool GetMusicEnabled()
	{
		return PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) == 1;
	}

	public void ToggleSound()
	{
		PlayerPrefs.SetInt(SOUND_ENABLED_KEY, GetSoundEnabled() ? 0 : 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Music already playing is muted or unmuted at once.
	/// </summary>
	public void ToggleMusic()
	{
		PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, GetMusicEnabled() ? 0 : 1);
		PlayerPrefs.Save();

		foreach (GameObject music in musics.Values)
		{
			if (music != null)
			{
				music.GetComponent<AudioSource>().mute = !GetMusicEnabled();
			}
		}
	}

	/// <summary>
	/// A one-off sound under parent (this object when null); nothing plays while sound is off. The
	/// object goes when the clip ends, unless it loops.
	/// </summary>
	public GameObject Play(string name, bool loop = false, GameObject parent = null, float volume = 1f)
	{
		if (!GetSoundEnabled())
		{
			return null;
		}

		AudioSource source = CreateSource(name, loop, parent);
		source.volume = volume;
		source.Play();

		if (!loop)
		{
			Destroy(source.gameObject, source.clip.length);
		}

		return source.gameObject;
	}

	/// <summary>
	/// Music under parent; it plays muted while music is off, so turning music on lets it be heard.
	/// </summary>
	public GameObject PlayLooped(string name, bool everLooping, GameObject parent)
	{
		AudioSource source = CreateSource(name, everLooping, parent);
		source.mute = !GetMusicEnabled();
		source.Play();

		return source.gameObject;
	}

	public void AddMusic(string key, GameObject music)
	{
		musics[key] = music;
	}

	public bool HasMusic(string key)
	{
		return musics.ContainsKey(key) && musics[key] != null;
	}

	public void RemoveMusic(string key)
	{
		if (musics.ContainsKey(key))
		{
			if (musics[key] != null)
			{
				Destroy(musics[key]);
			}
			musics.Remove(key);
		}
	}

	private AudioSource CreateSource(string name, bool loop, GameObject parent)
	{
		GameObject sound = new GameObject("Sound " + name);
		sound.transform.parent = (parent != null ? parent : gameObject).transform;

		AudioSource source = sound.AddComponent<AudioSource>();
		source.clip = Resources.Load<AudioClip>("Sounds/" + name);
		source.loop = loop;

		return source;
	}
}

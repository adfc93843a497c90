using UnityEngine;

/// <summary>
/// Plays the music and the named sound effects. The Music and SFX settings (PlayerPrefs, 1 on,
/// 0 off) are applied to every volume.
/// </summary>
public class AudioControl : MonoBehaviour
{
	public AudioClip[] effects = new AudioClip[0];
	public AudioClip menuMusic;
	public AudioClip gameMusic;

	AudioSource music;
	AudioClip nextMusic;
	// fade is moved by the transitions, musicLevel by AnimateMusicVolume.
	float fade = 1f;
	float musicLevel = 1f;

	static AudioControl _sharedControl;
	public static AudioControl sharedControl {
		get {
			if (! _sharedControl) {
				// The one in the Menu scene, or a bare one when there is none.
				_sharedControl = FindObjectOfType<AudioControl> ();
				if (! _sharedControl)
					_sharedControl = new GameObject ("AudioControl").AddComponent<AudioControl> ();
				DontDestroyOnLoad (_sharedControl.gameObject);
			}
			return _sharedControl;
		}
	}

	void Awake ()
	{
		music = gameObject.AddComponent<AudioSource> ();
		music.loop = true;
	}

	/// <summary>
	/// Null when the effect is unknown or sound effects are off.
	/// </summary>
	public static SoundEffect PlaySoundEffect (string name)
	{
		AudioClip clip = sharedControl.GetEffect (name);
		if (clip == null || PlayerPrefs.GetInt ("SFX") == 0)
			return null;
		SoundEffect effect = new GameObject (name).AddComponent<SoundEffect> ();
		effect.Play (clip);
		return effect;
	}

	public AudioClip GetEffect (string name)
	{
		return System.Array.Find (effects, clip => clip.name == name);
	}

	public static void PlayMenuMusic ()
	{
		sharedControl.PlayMusic (sharedControl.menuMusic);
	}

	public static void PlayGameMusic ()
	{
		sharedControl.PlayMusic (sharedControl.gameMusic);
	}

	public static void StopMusic ()
	{
		iTween.Stop (sharedControl.gameObject);
		sharedControl.music.Stop ();
		sharedControl.music.clip = null;
	}

	void PlayMusic (AudioClip clip)
	{
		iTween.Stop (gameObject);
		fade = 1f;
		music.clip = clip;
		music.Play ();
		UpdateVolume ();
	}

	public void TransitionToMenuMusic ()
	{
		TransitionTo (menuMusic);
	}

	public void TransitionToGameMusic ()
	{
		TransitionTo (gameMusic);
	}

	/// <summary>
	/// Fades the playing track out, then the new one in; nothing changes when it already plays.
	/// </summary>
	void TransitionTo (AudioClip clip)
	{
		if (music.clip == clip)
			return;
		nextMusic = clip;
		iTween.ValueTo (gameObject, iTween.Hash ("from", fade, "to", 0f, "time", 0.5f, "easetype", "linear", "onupdate", "FadeUpdate", "oncomplete", "FadeOutEnd"));
	}

	public void FadeUpdate (float value)
	{
		fade = value;
		UpdateVolume ();
	}

	public void FadeOutEnd ()
	{
		music.clip = nextMusic;
		music.Play ();
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "time", 0.5f, "easetype", "linear", "onupdate", "FadeUpdate"));
	}

	/// <summary>
	/// Moves the music level from one value to another over time seconds.
	/// </summary>
	public void AnimateMusicVolume (float from, float to, float time)
	{
		MusicLevelUpdate (from);
		iTween.ValueTo (gameObject, iTween.Hash ("from", from, "to", to, "time", time, "easetype", "linear", "onupdate", "MusicLevelUpdate"));
	}

	public void MusicLevelUpdate (float value)
	{
		musicLevel = value;
		UpdateVolume ();
	}

	void UpdateVolume ()
	{
		music.volume = fade * musicLevel * PlayerPrefs.GetInt ("Music");
	}

	public static void SetMusicVolume (int on)
	{
		PlayerPrefs.SetInt ("Music", on);
		sharedControl.UpdateVolume ();
	}

	public static void SetSFXVolume (int on)
	{
		PlayerPrefs.SetInt ("SFX", on);
	}
}

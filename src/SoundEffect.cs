using UnityEngine;

/// <summary>
/// One playing sound effect; its object is destroyed when the clip ends.
/// </summary>
public class SoundEffect : MonoBehaviour
{
	public AudioSource source;
	Timer life;

	public void Play (AudioClip clip)
	{
		source = gameObject.AddComponent<AudioSource> ();
		source.clip = clip;
		source.Play ();
		life = new Timer (clip.length, true);
	}

	/// <summary>
	/// Seeks the clip; the object then lives for what is left of it.
	/// </summary>
	public void SetTimePosition (float seconds)
	{
		source.time = seconds;
		life.currentTime = source.clip.length - seconds;
	}

	void Update ()
	{
		if (life.Update (Time.deltaTime) == TimerStatus.COMPLETE)
			Destroy (gameObject);
	}
}

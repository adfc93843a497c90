using UnityEngine;

public class Effect : MonoBehaviour
{
	Timer life = new Timer (1);

	// Use this for initialization
	void Start ()
	{
		// The timer length is taken from the particle system's duration, so the object lives
		// exactly as long as one emission cycle.
		life.time = GetComponent<ParticleSystem> ().duration;
		life.Start ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (life.Update (Time.deltaTime) == TimerStatus.COMPLETE) {
			Destroy (gameObject);
		}
	}
}

/*
 * Scrolls a credits list down on its own: Initialize jumps to the top, Interupt stops scrolling
 * and restarts the pause timer, and Update resumes scrolling once that timer completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
	public ScrollRect scrollRect;
	Timer pauseTimer = new Timer (2);
	bool autoScroll = false;

	void Start ()
	{

	}

	void Update ()
	{
		// Start autoscroll after finger off screen
		if (pauseTimer.Update (Time.deltaTime) == TimerStatus.COMPLETE)
			autoScroll = true;

		if (autoScroll && scrollRect.verticalNormalizedPosition > 0) {
			// At 0.05 per second, going from the top (1) to the bottom (0) takes 20 seconds.
			scrollRect.verticalNormalizedPosition -= Time.deltaTime * 0.05f;
		}
	}
	
	public void Initialize ()
	{
		scrollRect.verticalNormalizedPosition = 1;
		Interupt ();
	}
	
	public void Interupt ()
	{
		pauseTimer.Start ();
		autoScroll = false;
	}
}

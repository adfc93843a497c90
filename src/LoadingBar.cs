/*
 * Shows a fading loading indicator. Initialize resets every image and fades the CanvasGroup in
 * over 0.25 seconds. It then starts AnimateLoading, which highlights one image every 0.15 seconds
 * by restarting itself. Complete fades the group out, and its CompleteEnd callback marks the bar
 * complete and stops the coroutine and any tweens. The complete flag keeps the fade-out from
 * running twice and stops the animation chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
	CanvasGroup _group;
	public CanvasGroup group {
		get {
			if (_group == null) {
				_group = GetComponent<CanvasGroup>();
			}
			return _group; }
		set { _group = value; }
	}
	
	public Image[] loadingImages;
	public Sprite[] loadingSprites;
	int loadingIndex;
	bool complete;
	public IEnumerator animator;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Initialize ()
	{
		// Reset images
		foreach (Image img in loadingImages) {
			img.sprite = loadingSprites [0];
		}

		// C#'s remainder keeps the sign, so the first step gives (-2 + 1) % 4 = -1 and highlights
		// nothing; the second step gives 0.
		loadingIndex = -2;
		complete = false;
		group.alpha = 0;

		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0.25f, "onupdate", "AlphaUpdate", "onupdatecallback", gameObject));
		// The object must be active before StartCoroutine, since Unity cannot start coroutines on
		// an inactive object.
		gameObject.SetActive (true);
		animator = AnimateLoading ();
		StartCoroutine (animator);
	}

	/// <summary>
	/// Fades out over 0.25 seconds after delay and calls CompleteEnd when done; once complete,
	/// further calls do nothing.
	/// </summary>
	public void Complete (float delay = 0)
	{
		if (! complete)
			iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 0, "delay", delay, "time", 0.25f, "onupdate", "AlphaUpdate", "onupdatecallback", gameObject, "oncomplete", "CompleteEnd", "oncompletecallback", gameObject));
	}

	public void CompleteEnd ()
	{
		if (! complete) {
            group.alpha = 0;
			complete = true;
			if (animator != null) {
				StopCoroutine (animator);
				animator = null;
			}
			// Stops any tween still running on this object, such as the fade-in.
			iTween.Stop (gameObject);
		}
	}

	public IEnumerator AnimateLoading ()
	{
		if (! complete) {
			yield return new WaitForSeconds (0.15f);
			// The index cycles from 0 to 3, so only the first four images are ever highlighted.
			loadingIndex = (loadingIndex + 1) % 4;
			for (int i=0; i<loadingImages.Length; i++) {
				loadingImages [i].sprite = loadingSprites [loadingIndex == i ? 1 : 0];
			}
			// Each step starts its successor and stores it in animator, so CompleteEnd always
			// stops the latest link in the chain.
			animator = AnimateLoading ();
			StartCoroutine (animator);
		}
	}

    public void AlphaUpdate(float value)
    {
        group.alpha = value;
    }
}

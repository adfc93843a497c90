using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating "+N" points or "+Ns" time popup (pooled): it rises, fades and goes back to its pool.
/// </summary>
public class ScoreEffect : MonoBehaviour
{
	Timer life = new Timer (0.75f);
	Text text;

	/// <summary>
	/// Type 0 shows points, type 1 seconds of time.
	/// </summary>
	public void Initialize (int value, Vector3 position, int type)
	{
		text = GetComponentInChildren<Text> ();
		if (! text)
			text = gameObject.AddComponent<Text> ();
		text.text = (value > 0 ? "+" : "") + value + (type == 1 ? "s" : "");
		transform.position = position;
		life.Start ();
	}

	void Update ()
	{
		transform.position += new Vector3 (0, Time.deltaTime, 0);
		text.color = Fnc.SetColorAlpha (text.color, life.percentLeft);
		if (life.Update (Time.deltaTime) == TimerStatus.COMPLETE)
			PoolManager.Despawn (this);
	}
}

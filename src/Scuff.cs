using UnityEngine;

/// <summary>
/// A puck mark on the boards (pooled): it fades out and goes back to its pool.
/// </summary>
public class Scuff : MonoBehaviour
{
	Timer life = new Timer (2f);

	public void Spawned ()
	{
		life.Start ();
	}

	void Update ()
	{
		Material material = GetComponent<Renderer> ().material;
		material.color = Fnc.SetColorAlpha (material.color, life.percentLeft);
		if (life.Update (Time.deltaTime) == TimerStatus.COMPLETE)
			PoolManager.Despawn (this);
	}
}

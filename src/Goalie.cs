/*
 * Pops a goalie up and drops it again. SetGoalie picks a material and swaps in a pooled model
 * under this object. It then rotates the goalie from -90 to 0 degrees and starts the active timer.
 * GoalieUp enables the Score collider only once the rotation ends. When the timer completes or
 * ScoredOn is called, DropGoalie rotates back down; its GoalieDown callback calls SetGoalie(-1),
 * which despawns the model and hides the renderer.
 */
using UnityEngine;

public class Goalie : MonoBehaviour
{
	Timer activeTimer = new Timer (5);
	GameObject _mesh;
	public GameObject mesh {
		get {
			if (! _mesh)
				_mesh = transform.Find ("Mesh").gameObject;

			return _mesh;
		}
	}

	bool _up = false;
	public bool up {
		get { return _up; }
		set { _up = value; }
	}

	public Material[] materials;

	void Start ()
	{
		// The renderer stays hidden until SetGoalie is given a real index.
		GetComponentInChildren<MeshRenderer> ().enabled = false;
	}

	void Update ()
	{
		if (activeTimer.Update (Time.deltaTime) == TimerStatus.COMPLETE)
			DropGoalie ();
	}

	public void SetGoalie (int index)
	{
		// An index of -1 means no goalie: the renderer is hidden and no model is spawned.
		GetComponentInChildren<MeshRenderer> ().enabled = index != -1;
		GetComponentInChildren<MeshRenderer> ().material = index == -1 ? null : materials [index];

		// Pooling and animation only run in play mode; outside it, only the material and a preview
		// rotation are set.
		if (Application.isPlaying) {
			// Despawn old goalie model
			foreach (GoalieCollision col in GetComponentsInChildren<GoalieCollision>())
				PoolManager.Despawn (col, PoolManager.poolManager.GetPool ("Goalie" + col.goalieIndex));
			// Add new goalie model
			if (index != -1) {
				GoalieCollision model = PoolManager.Spawn<GoalieCollision> (PoolManager.poolManager.GetPool ("Goalie" + index), PoolManager.poolManager.control.references.GetGoalieRef (index));
				model.transform.parent = transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localEulerAngles = Vector3.zero;
			}
		}

		if (index != -1) {
			if (Application.isPlaying) {
				// Starts flat at -90 degrees and rises to 0 over 0.25 seconds; the collider waits
				// for GoalieUp when the rise completes.
				transform.localEulerAngles = new Vector3 (-90, 0, 0);
				iTween.RotateTo (gameObject, iTween.Hash ("x", 0, "time", 0.25f, "easetype", "easeOutBack", "oncompletetarget", gameObject, "oncomplete", "GoalieUp"));
				up = true;
				activeTimer.Start ();
			} else {
				transform.localEulerAngles = new Vector3 (0, 180, 0);
			}
		}
	}

	public void GoalieUp ()
	{
		transform.Find ("Score").GetComponent<MeshCollider> ().enabled = true;
	}
	
	public void DropGoalie ()
	{
		iTween.RotateTo (gameObject, iTween.Hash ("x", -90, "time", 0.25f, "easetype", "easeInBack", "oncompletetarget", gameObject, "oncomplete", "GoalieDown"));
		// The collider is turned off at once, before the drop finishes, so the falling goalie no
		// longer registers hits.
		transform.Find ("Score").GetComponent<MeshCollider> ().enabled = false;
	}

	public void GoalieDown ()
	{
		SetGoalie (-1);
		up = false;
	}

	public void ScoredOn ()
	{
		DropGoalie ();
	}

}

/*
 * Holds prefab references. GetGameRef returns the first game prefab that carries component T, and
 * GetGoalieRef returns the goalie prefab at an index. Both return null when nothing matches.
 */
using UnityEngine;

public class ReferenceLibrary : MonoBehaviour
{
	Control _control;
	public Control control {
		get{ 
			if (! _control)
				_control = FindObjectOfType (typeof(Control)) as Control;
			return _control; 
		}
		set{ _control = value; }
	}

	public GameObject[] gameRefs;
	public GameObject[] goalieRefs;

	void Start ()
	{

	}

	void Update ()
	{

	}

	public GameObject GetGameRef <T>() where T : Component
	{
		foreach (GameObject r in gameRefs) {
			if (r.GetComponent<T> ())
				return r;
		}
		return null;
	}

	public GameObject GetGoalieRef (int index)
	{
		// Out-of-range indices, including -1, return null; for example, index 3 with three
		// references.
		if (index >= 0 && index < goalieRefs.Length) {
			return goalieRefs [index];
		}
		return null;
	}
}

using UnityEngine;

/// <summary>
/// An arena advertising board showing one of its designs.
/// </summary>
public class Ad : MonoBehaviour
{
	public Material[] designs;

	int _variety;
	public int variety {
		get{ return _variety; }
	}

	public void SetAdVariety (int newVariety)
	{
		_variety = newVariety;
		GetComponent<Renderer> ().material = designs [newVariety];
	}
}

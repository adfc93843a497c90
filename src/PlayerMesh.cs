/*
 * Gives access to a character's skinned body mesh and stick renderer so they can be recoloured.
 */
using UnityEngine;

public class PlayerMesh : MonoBehaviour {
	public SkinnedMeshRenderer mesh{
		get{
			return transform.Find("mesh").GetComponent<SkinnedMeshRenderer>();
		}
	}
	public MeshRenderer stick;

	void Start () {
	
	}
	
	void Update () {
	
	}
}

/*
 * Forwards trigger and collision events from this object's collider to the assigned Puck's
 * handlers.
 */
using UnityEngine;

public class PuckCollision : MonoBehaviour {

	public Puck puck;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void OnTriggerEnter(Collider collider){
		puck.OnTriggerEnter(collider);
	}

	public void OnCollisionEnter(Collision collision){
		puck.OnCollisionEnter(collision);
	}
}

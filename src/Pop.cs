/*
 * When a puck enters this trigger, it pops the water bottles found by a sphere cast along +X from
 * the puck's x. This happens at most once per 0.25 s.
 */
using UnityEngine;

public class Pop : MonoBehaviour {

	private Timer popped = new Timer(0.25f);

	void Start () {
	
	}
	
	void Update () {
		popped.Update(Time.deltaTime);
	}

	public void OnTriggerEnter(Collider collider){
		if(!popped.running && collider.gameObject.tag == "Puck"){
			popped.Start();

			// Only x comes from the puck; y and z come from the first child.
			Vector3 popPos = new Vector3(collider.gameObject.transform.position.x, transform.GetChild(0).transform.position.y, transform.GetChild(0).transform.position.z);

			// Hits are limited to the Bottle layer, and the cast has unlimited distance.
			RaycastHit[] hits = Physics.SphereCastAll(popPos, 0.05f, new Vector3(1, 0, 0), Mathf.Infinity, 1 << LayerMask.NameToLayer("Bottle"));
			foreach(RaycastHit hit in hits) hit.collider.gameObject.GetComponent<WaterBottle>().Pop(popPos);
		}
	}

}

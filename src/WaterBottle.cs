using UnityEngine;

public class WaterBottle : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () 
    {
        
	}

    public void Pop(Vector3 pos)
    {
        // A kinematic body ignores forces, so physics must be enabled first.
        GetComponent<Rigidbody>().isKinematic = false;

        // Pushes upward by 10–15 with a random sideways push of up to ±10, applied at pos.
        GetComponent<Rigidbody>().
            AddForceAtPosition(new Vector3(Random.Range(-1f,1f), Random.Range(1f, 1.5f), Random.Range(-1f, 1f)) * 10f, pos);
    }

    public void OnCollisionEnter(Collision collision)
    {
    }
}

using UnityEngine;

/// <summary>
/// Both Unity message methods are empty, so this component does nothing.
/// </summary>
public class SelectParent : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
    void Update()
    {
	    
	}
}

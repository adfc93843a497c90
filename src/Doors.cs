/*
 * An empty behaviour with no fields and no-op Start and Update methods.
 */
using UnityEngine;

public class Doors : MonoBehaviour
{
 
	void Start ()
	{

	}
	
	void Update ()
	{

	}
}

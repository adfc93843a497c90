/*
 * Holds the serialized index Goalie uses to send this model back to its matching pool; its Spawned
 * and Despawned hooks are empty.
 */
using UnityEngine;

public class GoalieCollision : MonoBehaviour
{
	[SerializeField] int _goalieIndex;
	public int goalieIndex {
		get{ return _goalieIndex; }
		set{ _goalieIndex = value; }
	}

	void Start ()
	{
	}
	
	void Update ()
	{

	}

	public void Spawned ()
	{
		
	}

	public void Despawned ()
	{
	}
}

using UnityEngine;

/// <summary>
/// Each override only passes through to the base Menu behaviour.
/// </summary>
public class FindMenu : Menu
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}

	public override void Enter ()
	{
		base.Enter ();
	}

	public override void EnterEnd ()
	{
		base.EnterEnd ();
	}
	
	public override void Leave ()
	{
		base.Leave ();
	}
	
	public override void LeaveEnd ()
	{
		base.LeaveEnd ();
	}
}

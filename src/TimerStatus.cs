using UnityEngine;

/// <summary>
/// The values Timer.Update returns; COMPLETE comes once, on the frame the timer runs out.
/// </summary>
public static class TimerStatus
{
	public const int COMPLETE = -1;
}

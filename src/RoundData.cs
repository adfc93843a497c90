/*
 * Serializable description of one round: its name, target sets, puck count and medal values.
 */
using UnityEngine;

[System.Serializable]
public struct RoundData
{
    public string roundName;
    public TargetSet[] targetSets;
    public int numPucks;
    public int[] medals;
}

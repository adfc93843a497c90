/*
 * Serializable save bundle holding arcade, trial and versus records, per-mode medals, unsaved
 * online records, friends and a user ID.
 */
using UnityEngine;

[System.Serializable]
public struct RecordData
{
    public RoundRecord[] arcadeRecords;
    public RoundRecord[] trialRecords;
    public GameRecord[] vsRecords;

    public int[][] arcadeMedals;
    public int[][] trialMedals;

    public OnlineRecord[] unsavedRecords;

    public FriendData[] friends;

    public string userID;
}

/*
 * Holds one friend's record (user and Facebook IDs, name, win/loss counts and three color values)
 * and refreshes it from a string-keyed dictionary. The dictionary constructor and Update use the
 * same path, and Update reports whether any value changed.
 */
using SimpleFirebaseUnity.MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FriendData : EntryData
{
    public string userID;
    public string name;
	public string facebookID = string.Empty;
    public int wins, losses;
    public int colorA, colorB, colorTape;
    
    public FriendData() { }

    /// <summary>
    /// Wins and losses start at zero, and the color fields keep their default of 0.
    /// </summary>
    public FriendData( string _userID, string _name, string _facebookID = "" )
    {
        userID = _userID;
        name = _name;
        facebookID = _facebookID;
        wins = losses = 0;
    }

    public FriendData( Dictionary<string, object> info )
    {
        Update( info );
    }

    /// <summary>
    /// Every one of the seven keys must be present, and the counts and colors must be boxed as int.
    /// facebookID is not read from the dictionary and stays as it is. The method returns true only
    /// when at least one of the seven values differs, and it copies the values in only in that
    /// case.
    /// </summary>
    public bool Update( Dictionary<string, object> info)
    {
        string infoUserID = (string)info["userID"];
        string infoName = (string)info["name"];
        int infoWins = (int)info["wins"];
        int infoLosses = (int)info["losses"];
        int infoColorA = (int)info["colorA"];
        int infoColorB = (int)info["colorB"];
        int infoColorTape = (int)info["colorTape"];
        bool changed = infoUserID != userID || infoName != name || infoWins != wins || infoLosses != losses
            || infoColorA != colorA || infoColorB != colorB || infoColorTape != colorTape;
        if ( changed )
        {
            userID = infoUserID;
            name = infoName;
            wins = infoWins;
            losses = infoLosses;
            colorA = infoColorA;
            colorB = infoColorB;
            colorTape = infoColorTape;
        }

        return changed;
    }
}

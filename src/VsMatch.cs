/*
 * Models a two-player challenge. MatchRecord holds the data for both sides: the two user IDs, an
 * answer state, each side's result string and each side's viewed flag. GameRecord wraps one
 * MatchRecord from the local player's point of view, using the UserID stored in PlayerPrefs. It
 * parses "score:accuracy:bonus" strings into RoundRecords, resolves the opponent through
 * RecordManager, and derives a status word for the UI from answer, results and viewed flags. The
 * result string "nothing" marks a side that has not played yet, and "0:0:0" marks a forfeit.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;



#region Class MatchRecord
[Serializable]
public class MatchRecord
{
    public string userA;
    public string userB;
    public int answer;
    public int level;
    public int mode;
    public string resultsA;
    public string resultsB;
    public bool resultsViewedA;
    public bool resultsViewedB;
    public int timeSinceAction;
    
    public MatchRecord()
    {
        userA = userB;
        answer = level = mode = 0;
        resultsViewedA = resultsViewedB = false;
        resultsA = resultsB = "nothing";
    }
    /// <summary>
    /// level, mode and timeSinceAction are not compared, so records that differ only in those
    /// fields count as the same.
    /// </summary>
    public static bool TheSame(MatchRecord recordA, MatchRecord recordB)
    {
        return( 
            recordA.userA           == recordB.userA &&
            recordA.userB           == recordB.userB &&
            recordA.answer          == recordB.answer &&
            recordA.resultsA        == recordB.resultsA &&
            recordA.resultsB        == recordB.resultsB &&
            recordA.resultsViewedA  == recordB.resultsViewedA &&
            recordA.resultsViewedB  == recordB.resultsViewedB
        );
	}
    
}
#endregion


#region Class GameRecord
[Serializable]
public class GameRecord
{
    public FriendData opponent;
    public RoundRecord result;
    public RoundRecord resultOpponent;
    public MatchRecord record;
    public bool won;
    string userID;

    public GameRecord(MatchRecord _record)
    {
        UpdateFromMatch(_record);
    }
    /// <summary>
    /// A new challenge makes the local player userA and the friend userB; answer stays 0 and both
    /// results stay "nothing" from the MatchRecord constructor.
    /// </summary>
    public GameRecord(FriendData data)
    {
        opponent = data;
        record = new MatchRecord();
        
        userID = record.userA = PlayerPrefs.GetString("UserID");
        record.userB = data.userID;
    }

    public string opponentResults
    {
        get{
            // The opponent's column is chosen by matching their ID; for example, when userA is the
            // opponent, resultsA is returned. playerResults picks the other column.
            return record.userA == opponent.userID ?  record.resultsA : record.resultsB;
        }
    }
    public string playerResults
    {
        get{
            return record.userB == opponent.userID ?  record.resultsA : record.resultsB;
        }
    }
    public bool opponentForfeit
    {
        get{return(opponentResults == "0:0:0");}
    }
    public bool playerForfeit
    {
        get{return(playerResults == "0:0:0");}
    }
    public bool playerViewed
    {
        // Only a setter exists; it writes the local player's flag, which is the column not owned
        // by the opponent.
        set{
            if(record.userA == opponent.userID)
                record.resultsViewedB = value;
            else
                record.resultsViewedA = value;
        }
    }

    /// <summary>
    /// Roles are swapped so the opponent becomes userA, and answer is set to 2. Clearing the cached
    /// RoundRecords makes GetStatus parse the reset "nothing" results again.
    /// </summary>
    public void Rematch()
    {
        record.userA = opponent.userID;
        record.userB = PlayerPrefs.GetString("UserID");
        record.answer = 2;

        record.resultsA = "nothing";
        record.resultsB = "nothing";
        record.resultsViewedA = false;
        record.resultsViewedB = false;
        result = resultOpponent = null;
    }
    public void UpdateFromMatch(MatchRecord _record)
    {
        record = _record;
        userID = PlayerPrefs.GetString("UserID");
        string opponentID;
        // Whichever ID matches the local player decides which result string is theirs.
        if(userID == record.userA)
        {
            opponentID = record.userB;
            result = StringToRoundRecord(record.resultsA);
            resultOpponent = StringToRoundRecord(record.resultsB);
        }
        else
        {
            opponentID = record.userA;
            result = StringToRoundRecord(record.resultsB);
            resultOpponent = StringToRoundRecord(record.resultsA);
        }
        // The previous opponent is held so it can be reused when RecordManager does not know this
        // ID.
        FriendData loaded = opponent;
        opponent = RecordManager.sharedRecordManager.GetFriend(opponentID);
        // An opponent who is not a friend keeps the data loaded for them.
        if(opponent == null && loaded != null && loaded.userID == opponentID)
        {
            opponent = loaded;
        }
        
        //opponent may not be instantiated when using shared record manager.. 
        if(opponent == null)
        {
            opponent = new FriendData();
            opponent.userID = opponentID;
        }
    }
    public string GetStatus()
    {
        string userID = PlayerPrefs.GetString("UserID");
        // RoundRecords are parsed lazily here when the constructor path left them null.
        if(result == null && playerResults != "nothing")
            result = StringToRoundRecord(playerResults);
        if(resultOpponent == null && opponentResults != "nothing")
            resultOpponent = StringToRoundRecord(opponentResults);
        //if at uncomfirmed game ID= 0:WAITING
        if(record.answer == 0)
        {
            //user started game, awaiting opponent to resolve
            if(record.userA == userID)
            {
                // With answer 0, the starter sees "awaiting" once they have played and "play"
                // before; the other side gets "accept".
                if(result != null)
                    return "awaiting";
                return "play";
            }
            //if user has not played , they get to accept a game (and play)
            else
                return "accept";

        }
        //post game state
        if(record.answer > 0)
        {

            //user recevied challenge and has played
            if(result != null)
            {
                //opponent has also played
                if(resultOpponent != null)
                {
                    //user has viewed result
                    if(HaveViewed())
                    {
                        // With answer above 0, both played and results viewed, answer 2 gives
                        // "awaiting" and any other positive value gives "challenge"; for example,
                        // answer 1 gives "challenge".
                        if(record.answer == 2)
                            return "awaiting";
                        //otherwise, there must be 1 winner , offer rematch
                        return "challenge";
                    }

                    //quit without viewing result, view now
                    return "results";
                }
                //NEED RESULT but opponent has not yet played
                return "awaiting";
            }
            //User needs to play
            return "play";
        }
        //game was denied,user can see this,and rematch
        if(record.answer == -1)
        {
            //sent by opponent, offer rematch instead of view denied
            if(record.userB == userID)
                return "challenge";
            else
                return "denied";
        }
        // Reached for negative answers other than -1.
        return string.Empty;

    }

    //check have/they viewed results
    public bool HaveViewed()
    {
        // HaveViewed reads the local player's flag and TheyViewed reads the other one; both
        // refresh the userID field.
        userID = PlayerPrefs.GetString("UserID");
        if(userID == record.userA)
            return record.resultsViewedA;
        return record.resultsViewedB;
    }
    public bool TheyViewed()
    {
        userID = PlayerPrefs.GetString("UserID");
        if(userID == record.userA)
            return record.resultsViewedB;
        return record.resultsViewedA;
    }
    public bool RoundComplete()
    {
        return result != null && resultOpponent != null;
    }
    public static RoundRecord StringToRoundRecord(string record)
    {
        if(record == "nothing") return null;
        RoundRecord roundRec = null;
        // Empty pieces are dropped, so "1::2" yields two pieces and returns null. "120:85:10"
        // gives score 120, accuracy 85 and bonus 10. A non-numeric piece makes int.Parse throw.
        string[] recArray = record.Split(new string[]{":"},StringSplitOptions.RemoveEmptyEntries);
        if(recArray.Length == 3)
        {
            roundRec = new RoundRecord();
            roundRec.score = int.Parse(recArray[0]);
            roundRec.accuracy = int.Parse(recArray[1]);
            roundRec.bonus = int.Parse(recArray[2]);
        }
        return roundRec;
    }
    public static string RoundRecordToString(RoundRecord record)
    {
        // Produces the same three-part format that StringToRoundRecord parses.
        return record.score + ":" + record.accuracy + ":" + record.bonus;
        
    }
    
}
#endregion

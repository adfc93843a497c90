/*
 * Holds one leaderboard row and draws it: Leader.Initialize reads a LeaderData and fills the rank,
 * name, score and medal widgets. The highlight methods are meant to be called after Initialize,
 * because Initialize turns the highlight off.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LeaderData : EntryData
{
    public int rank;
    public int medal;
    public string name;
    public int total;
    public bool online;
    public LeaderData()
    {
    }
    public LeaderData(int _rank , int _medal, string _name, int _total)
    {
        rank = _rank;
        medal = _medal;
        name = _name; 
        total = _total;
        online = false;
    }
    
}
public class Leader : ListEntry {

    public Text rankText;
    public Image medalImage;
    public Sprite[] medals;
    public Text nameText;
    public Text scoreText;
    public Image highlightImage;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	}

	
	public override void Initialize(EntryData eData){
        LeaderData leaderData = eData as LeaderData;
        
        // The rank is zero-based, so a rank of 0 is displayed as "1".
        rankText.text =  (leaderData.rank + 1).ToString();
        
        nameText.text = leaderData.name;
        
        highlightImage.enabled = false;
        if(leaderData.online){
            medalImage.enabled = false;
            // Online rows hide the medal and show both numbers as text, for example "250 / 3".
            scoreText.text = leaderData.total + " / " + leaderData.medal;
        }
        else{
            medalImage.enabled = true;
            // medal is used as an index, so it must lie within the medals array.
            medalImage.sprite = medals[leaderData.medal];
            // The n0 format adds group separators and no decimals, for example 12345 becomes
            // "12,345" under an English culture.
            scoreText.text = string.Format("{0:n0}",leaderData.total);
        }
        // The font shrinks as the rank grows: rank 999 (shown as 1000) gets 18, and rank 1000 gets
        // 14.
        if (leaderData.rank >= 10000) rankText.fontSize = 10;
        else if(leaderData.rank >= 1000) rankText.fontSize = 14;
        else if(leaderData.rank >= 100) rankText.fontSize = 18;
        else rankText.fontSize = 24;
        
        // Zeroing the horizontal offsets stretches the entry to its parent's left and right edges
        // while keeping the vertical offsets.
        rect.offsetMin = new Vector2(0,rect.offsetMin.y);
        rect.offsetMax = new Vector2(0,rect.offsetMax.y);
        
    }
    public void HighlightPlayer()
    {
        highlightImage.enabled = true;
        highlightImage.color = new Color(0.31764705882352939f, 0.23921568627450981f, 0.078431372549019607f);
    }
    public void HighlightFriend()
    {
        highlightImage.enabled = true;
        highlightImage.color = new Color(0.2f, 0.2f, 0.2f);
    }
}

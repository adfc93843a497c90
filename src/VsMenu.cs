/*
 * Versus-mode menu. On entry it resets the friends list and leaderboard, registers the user for
 * matchmaking, and keeps the find button disabled until MatchmakingRegistered is called.
 * FindMatch, FindResult, MatchmakingSuccess and MatchmakingFail carry a match search through its
 * steps, reporting progress in one Message overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleFirebaseUnity;

public class VsMenu : Menu
{
	public FriendsMenu friendsMenu;
	public PlayerList leaderboard;
    public Button findButton;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void Enter()
    {
        base.Enter();

        if ( friendsMenu )
        {
            friendsMenu.Clear();
            friendsMenu.Initialize();
        }

        if ( leaderboard )
        {
            leaderboard.Initialize( false );
        }

        // Matchmaking needs registration first, and MatchmakingRegistered re-enables the button.
        findButton.interactable = false;
        StartCoroutine( FriendControl.sharedControl.RegisterMatchmaking( PlayerPrefs.GetString( "UserID" )));

        MenuControl.sharedMenu.ShowSidebar();
        MenuControl.sharedMenu.GetMenu( "SideBar" ).GetComponent<SideBar>().Clear();

        Reload();
    }

    public override void EnterEnd()
    {
        base.EnterEnd();
    }

    /// <summary>
    /// Binds the leaderboard to VS games and shows the top view when the ShowTop preference is 1,
    /// or the local view otherwise.
    /// </summary>
    public void Reload()
    {
        if ( !leaderboard )
        {
            return;
        }

        LeaderboardControl.sharedControl.Initialize( leaderboard, Control.GameType.VS, -1 );
        if ( PlayerPrefs.GetInt( "ShowTop" ) == 1 )
        {
            LeaderboardControl.sharedControl.ShowTop( true );
        }
        else
        {
            LeaderboardControl.sharedControl.ShowLocal( true );
        }
    }

    public override void Leave()
    {
        base.Leave();
    }

    public override void LeaveEnd()
    {
        base.LeaveEnd();

        // Leaderboard and friends list are released only if they were assigned, matching the
        // checks in Enter.
        if ( leaderboard )
        {
            LeaderboardControl.sharedControl.Uninitialize();
        }

        if ( friendsMenu )
        {
            friendsMenu.Uninitialize();
        }
    }

    public void MatchmakingRegistered()
    {
        findButton.interactable = true;
    }

    public void FindMatch()
    {
        MessageMenu message = MenuControl.sharedMenu.OverlayMenu( "Message" ).GetComponent<MessageMenu>();

        // At the ongoing-match limit only a notice is shown and no search starts. Otherwise the
        // search runs under a Finding Match message.
        if ( RecordManager.sharedRecordManager.MatchmakingLimitReached() )
        {
            message.Initialize( "Too many ongoing matches. Complete some first then try again", 1.5f, false, false );
        }
        else
        {
            message.Initialize( "Finding Match", -1f, true, false );
            StartCoroutine( FriendControl.sharedControl.FindMatch( PlayerPrefs.GetString( "UserID" ) ) );
        }
    }

    /// <summary>
    /// result is "error", "none" or otherwise an opponent user ID, which goes to MakeMatch with the
    /// current user's ID. Errors update the Message menu that is already open instead of opening a
    /// new one.
    /// </summary>
    public void FindResult( string result )
    {
        MessageMenu message = MenuControl.sharedMenu.GetMenu( "Message" ).GetComponent<MessageMenu>();

        if ( result == "error" )
        {
            message.UpdateText( "Error finding match", -1f );
        }
        else if ( result == "none" )
        {
            message.UpdateText( "No matches found. Check back soon", -1f );
        }
        else
        {
            StartCoroutine( FriendControl.sharedControl.MakeMatch( PlayerPrefs.GetString( "UserID" ), result ) );
        }
    }

    /// <summary>
    /// Starts a versus game against the matched opponent.
    /// </summary>
    public void MatchmakingSuccess( string opponentID )
    {
        HeadToHeadMenu.PlayVs( opponentID );
    }

    public void MatchmakingFail()
    {
        MessageMenu message = MenuControl.sharedMenu.GetMenu( "Message" ).GetComponent<MessageMenu>();
        message.UpdateText( "Error creating match", -1f );
    }
}

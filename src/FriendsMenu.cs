/*
 * Drives a friends panel that switches between a matches list, a player search and Facebook
 * friends, filling one shared PlayerList and holding friend and unfriend choices until they are
 * applied. SetScreen records the previous screen and sets the title. The Load methods purge and
 * refill the list. SetReload, SetBack, SetConfirm and SetHidden reuse a single back button, and
 * its state decides what Back does. Choices queued through Friend and the toFriend/toUnFriend
 * lists reach RecordManager only in ApplyChanges, which Back calls when the button shows Apply.
 * Initialize hands this menu and the list to FriendControl, which supplies the data.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;

public class FriendsMenu : MonoBehaviour 
{
	public enum FriendScreen{
		FRIENDS,
		SEARCH,
		FACEBOOK,
		MATCHES
	}

	public PlayerList friendsList;

	public InputField searchBar;
	public Text defaultSearch;
	
	/// <summary>
	/// True only while the back button reads Apply; Back uses it to decide whether to commit
	/// pending changes and whether the list must be rebuilt.
	/// </summary>
	bool backConfirm;
	private FriendScreen _screen;
	[HideInInspector]
	public FriendScreen screen{
		get{ return _screen; }
		set{ _screen = value; }
	}

	/// <summary>
	/// Screen that was active before the latest SetScreen call; Back reads it after moving to
	/// FRIENDS to decide whether to restore the Facebook button and reload.
	/// </summary>
	private FriendScreen prevScreen;

	/// <summary>
	/// Friend entries queued for adding; they stay pending until ApplyChanges writes them to
	/// RecordManager.
	/// </summary>
	private ArrayList _toFriend = new ArrayList();
	public ArrayList toFriend{
		get{ return _toFriend; }
		set{ _toFriend = value; }
	}

	private ArrayList _toUnFriend = new ArrayList();
	public ArrayList toUnFriend{
		get{ return _toUnFriend; }
		set{ _toUnFriend = value ; }
	}

	/// <summary>
	/// Last full list shown by a load; on the Facebook screen, SearchFriends filters this array
	/// locally instead of asking the server.
	/// </summary>
	private FriendData[] _data;
	public FriendData[] data{
		get{ return _data; }
		set{ _data = value; }
	}

	public Text titleText;
	public GameObject[] tabs;
	public Button findButton;
	public Button backButton;
	public Button facebookButton;
	public Sprite[] facebookSprites;
	public Button inviteButton;

	void Start (){}
	
	void Update (){
		// Placeholder text shows only while the search bar is unfocused and empty.
		defaultSearch.enabled = !searchBar.isFocused && searchBar.text == string.Empty;
	}
	
	/// <summary>
	/// Resets the Facebook button, the search text and both pending lists, but leaves the list
	/// entries and FriendControl untouched.
	/// </summary>
	public void Clear(){
		InitFacebookButton();
		ResetSearch();
		toFriend.Clear();
		toUnFriend.Clear();
	}

	public void Initialize(){
		FriendControl.sharedControl.Initialize( friendsList, this );
		InfoControl.sharedInfo.CheckForInfo(true);
	}

	public void Uninitialize(){
		friendsList.PurgeList();
		FriendControl.sharedControl.Uninitialize();
		ResetSearch();
		toFriend.Clear();
		toUnFriend.Clear();
	}

	public void MatchesFailed(){
	}
	
	/// <summary>
	/// Acts only on the FRIENDS screen. With change true or an empty list, it rebuilds the list
	/// from opponents who are not friends and have unviewed vs records, plus all stored friends,
	/// sorted by MatchSorter; otherwise it only refreshes each entry's status.
	/// </summary>
	public void MatchesLoaded( bool change = true ) {
		if(screen == FriendScreen.FRIENDS){
			if( change || friendsList.entries.Count == 0 ){
				ArrayList unread = new ArrayList();
				foreach( GameRecord record in RecordManager.sharedRecordManager.vsRecords ){
					// An opponent who is not a friend is listed only while their record is
					// unviewed, so they are absent from the next rebuild once it has been viewed.
					if( !RecordManager.sharedRecordManager.FriendExists(record.opponent.userID) && !record.HaveViewed() ){
						unread.Add(record.opponent);
					}
				}
				
				ArrayList list = new ArrayList();
				list.AddRange( unread );
				list.AddRange( RecordManager.sharedRecordManager.friends );
				list.Sort( new MatchSorter() );
				LoadFriends( RecordManager.FriendsListToArray( list ) );
				// With entries the back button is hidden; an empty list keeps the Reload button
				// that LoadFriends set.
				if( list.Count > 0 )
					SetHidden();
			}else{
				foreach( Friend friend in friendsList.entries ){
					friend.GetStatus();
				}
			}
		}
	}
	
	public void LoadFriends(){
		LoadFriends(RecordManager.sharedRecordManager.GetFriends());
	}
	
	public void LoadFriends(FriendData[] _data, bool search = false){
		// Search results are shown without replacing the loaded list, so the next search looks
		// through all of it again.
		if( !search )
			data = _data;
		
		findButton.interactable = true;
		
		friendsList.pad = 2;

		// Purging is skipped only when there is nothing new to show and nothing already shown.
		if( (_data != null && _data.Length > 0) || friendsList.entries.Count > 0 ) 
			friendsList.PurgeList();
		
		if( _data != null && _data.Length > 0 ){
			friendsList.PopulateWithFriends( _data );
		}else{
			if(search)
				friendsList.UpdateError ("No matches found");
			else
				friendsList.UpdateError( "Add friends through search or facebook!" );
			// An empty result turns the back button into Reload, which also clears any pending
			// Apply state.
			SetReload();
		}
	}
	
	public void LoadSearch(){
		SetScreen(FriendScreen.SEARCH);

		// Passing init true suppresses the "No players found" message and clears the search bar,
		// so the hint below is the only text shown.
		LoadSearch(null, true);
		friendsList.UpdateError( "Use the search bar to find friends" );
	}
	
	/// <summary>
	/// Shows server search results with a Back button; the find button stays disabled until
	/// LoadFriends re-enables it.
	/// </summary>
	public void LoadSearch(FriendData[] players, bool init = false){
		data = players;
		
		friendsList.pad = 0;
		friendsList.PurgeList();
		SetBack();
		
		findButton.interactable = false;
		if( players != null && players.Length > 0 ){
			friendsList.PopulateWithFriends( players );
		}else if(!init){
			friendsList.UpdateError( "No players found" );
		}

		if( init ) 
			ResetSearch();
	}

	public void LoadFacebook(){
		LoadFacebook(null, true);
	}
	
	/// <summary>
	/// With results, the Facebook button swaps its logo for an AddAll control and each entry loads
	/// its Facebook info; an empty result after a real load shows a message and the invite button.
	/// </summary>
	public void LoadFacebook(FriendData[] friends, bool init = false){
		data = friends;
		
		friendsList.pad = 0;
		friendsList.PurgeList();
		SetBack();
		
		facebookButton.interactable = false;
		if( friends != null && friends.Length > 0 ){
			friendsList.PopulateWithFriends( friends );
			facebookButton.transform.Find("AddAll").gameObject.SetActive( true );
			facebookButton.transform.Find("Image").gameObject.SetActive( false );
			foreach(Friend friend in friendsList.entries){
				friend.LoadFacebookInfo();
			}
		}else if(!init){
			friendsList.UpdateError( "No friends to add" );
			inviteButton.gameObject.SetActive(true);
		}

		ResetSearch();
	}
	
	/// <summary>
	/// Commits pending changes only when the button showed Apply, then always returns to FRIENDS.
	/// The list is rebuilt unless the user applied while already on FRIENDS, because ApplyChanges
	/// has then updated the list in place.
	/// </summary>
	public void Back(){
		switch(screen){
			case FriendScreen.FRIENDS:
			case FriendScreen.SEARCH:
			case FriendScreen.FACEBOOK:
				if( backConfirm )
					ApplyChanges();
				break;
			default:
				break;
		}

		ResetSearch();
		
		SetScreen( FriendScreen.FRIENDS );
		// SetScreen has just moved the screen being left into prevScreen.
		if(prevScreen == FriendScreen.FACEBOOK)	
			InitFacebookButton();
		
		if(prevScreen != FriendScreen.FRIENDS || !backConfirm){
			friendsList.PurgeList();
			MatchesLoaded();
		}
	}
	
	public void SearchFriends(){
		// Lowercased for the local Facebook filter; StartSearch receives the raw text.
		string search = searchBar.text.ToLower();
		
		// An empty query does nothing on FRIENDS, but on FACEBOOK it reloads the full friend list.
		if(search == string.Empty && screen == FriendScreen.FRIENDS){
			return;
		}
		
		switch(screen){
			case FriendScreen.FACEBOOK:
				if(search == string.Empty){
					FriendControl.sharedControl.LoadFacebook();
				}else{	
					LoadFriends( SearchFriends(data, search), true );
					SetBack();
				}
				break;
				
			case FriendScreen.SEARCH:
			case FriendScreen.FRIENDS:
				FriendControl.sharedControl.StartSearch( searchBar.text );
				SetScreen( FriendScreen.SEARCH );
				break;
		}
	}

	/// <summary>
	/// SetReload, SetBack and SetConfirm differ only in label and backConfirm; the button is
	/// resized after each label change.
	/// </summary>
	public void SetReload(){
		backButton.gameObject.SetActive ( true );
		backButton.GetComponentInChildren<Text>().text = "Reload";
		backButton.GetComponent<TextDisplay>().Resize();
		backConfirm = false;
	}
	
	public void SetBack(){
		backButton.gameObject.SetActive ( true );
		backButton.GetComponentInChildren<Text>().text = "Back";
		backButton.GetComponent<TextDisplay>().Resize();
		backConfirm = false;
	}
	
	public void SetConfirm(){
		backButton.gameObject.SetActive ( true );
		backButton.GetComponentInChildren<Text>().text = "Apply";
		backButton.GetComponent<TextDisplay>().Resize();
		backConfirm = true;
	}
	
	public void SetHidden(){
		backButton.gameObject.SetActive ( false );
	}
	
	/// <summary>
	/// Writes removals, then additions, to RecordManager and saves once if anything changed. On
	/// FRIENDS it also updates the visible list in place: it deselects entries, removes unfriended
	/// ones and their matches, and refreshes the friendship status of new ones. Both pending lists
	/// are then cleared, and a parent VsMenu, if any, reloads its leaderboard.
	/// </summary>
	public void ApplyChanges(){
		foreach(Friend friend in toUnFriend){
			RecordManager.sharedRecordManager.RemoveFriend( friend.data, false );
		}
		
		foreach(Friend friend in toFriend){
			RecordManager.sharedRecordManager.AddFriend( friend.data, false );
		}
		
		if( toFriend.Count > 0 || toUnFriend.Count > 0 )
			RecordManager.sharedRecordManager.SaveRecords();
		
		if( screen == FriendScreen.FRIENDS ){
			if( toUnFriend.Count > 0 || toFriend.Count > 0 ){
				// UNSELECT FRIENDS
				foreach(Friend friend in friendsList.entries){
					friend.Deselect();
				}
				
				// DELETE UNFRIENDS
				ArrayList entriesToRemove = new ArrayList();
				for(int i = 0; i < toUnFriend.Count; i++){
					Friend friend = toUnFriend[i] as Friend;
					GameRecord entry = RecordManager.sharedRecordManager.GetMatch( friend.data.userID );
					
					entriesToRemove.Add(friend);
					
					// When the match's userA equals the stored UserID a delete is sent; otherwise
					// AnswerChallenge is sent with -1. Either way the local match record is
					// removed.
					if(entry != null){
						// DELETING SERVER MATCH
						if( entry.record.userA == PlayerPrefs.GetString("UserID") ){
							// SENDING DELETION
							StartCoroutine( FriendControl.sharedControl.DeleteMatch( friend ) );
							
						}else{
							// SENDING DECLINE CHALLENGE
							StartCoroutine( FriendControl.sharedControl.AnswerChallenge(friend, -1) );
						}
						
						RecordManager.sharedRecordManager.DeleteMatch( friend.data.userID );
					}
				}
				
				friendsList.RemoveEntries(entriesToRemove);
				entriesToRemove.Clear();
				
				// An emptied list falls back to the add-friends message and the Reload button.
				if(friendsList.entries.Count == 0)
					LoadFriends(null);

				// DETERMINE FRIENDSHIP STATUS FOR NEW 
				foreach(Friend friend in toFriend){
					friend.DetermineFriendship();
				}
				
				SetHidden();
			}
		}
		
		toFriend.Clear();
		toUnFriend.Clear();

		VsMenu menu = GetComponentInParent<VsMenu>();
		if( menu != null )
			menu.leaderboard.Reload();
	}
	
	/// <summary>
	/// Called after a selection changes. With nothing pending, the button returns to the screen's
	/// default (hidden on FRIENDS, Back on SEARCH or FACEBOOK); otherwise it becomes Apply.
	/// </summary>
	public void ChangeMade(){
		if(toFriend.Count == 0 && toUnFriend.Count == 0){
			switch(screen){
				case FriendScreen.FRIENDS:
					SetHidden();
					break;
				case FriendScreen.SEARCH:
				case FriendScreen.FACEBOOK:
					SetBack();
					break;
				default:
					SetHidden();
					break;
			}
		}else{
			SetConfirm();
		}
	}
	
	public void FacebookLogin(){
		friendsList.PurgeList();
		SetScreen(FriendScreen.FACEBOOK);
		FriendControl.sharedControl.LoadFacebook();
		facebookButton.interactable = false;
	}
	
	/// <summary>
	/// Stacks entries downward: each one is placed at the running offset, which then drops by its
	/// stretch. For example, stretches of 60 and 80 place the first three entries at 0, -60 and
	/// -140.
	/// </summary>
	public void UpdateListOffset(){
		float offset = 0;
		
		for(int i = 0; i < friendsList.entries.Count; i++){
			Friend friend = friendsList.entries[i] as Friend;
			friend.UpdatePosition( offset );
			
			offset -= friend.stretch;
		}
	}
	
	/// <summary>
	/// Case-insensitive substring match on name, which expects search to be lowercase already; a
	/// null array gives an empty result, and matches are sorted by NameSorter.
	/// </summary>
	public FriendData[] SearchFriends( FriendData[] friends, string search ){
		ArrayList entries = new ArrayList();
		
		foreach(FriendData data in friends ?? new FriendData[0]){
			if(data.name.ToLower().Contains(search)){
				entries.Add(data);
			}
		}
		
		entries.Sort(new NameSorter());
		return entries.ToArray( typeof( FriendData ) ) as FriendData[];
	}

	public void SetScreen(FriendScreen fScreen){
		// prevScreen is overwritten even when fScreen equals the current screen, and every switch
		// hides the back button.
		prevScreen = screen;
		screen = fScreen;

		backButton.gameObject.SetActive ( false );
		
		switch( screen ){
			case FriendScreen.MATCHES:
			
				break;
			case FriendScreen.FRIENDS:
				titleText.text = "Matches";
				break;
				
			case FriendScreen.SEARCH:
				titleText.text = "Search";
				break;
				
			case FriendScreen.FACEBOOK:
				titleText.text = "Facebook";
				break;
		}
	}

	/// <summary>
	/// Queues every listed entry not already queued. ChangeMade sets Apply when anything is
	/// pending, so the following Back applies the queue.
	/// </summary>
	public void AddAllFriends(){
		foreach(Friend friend in friendsList.entries){
			if(!toFriend.Contains(friend))
				toFriend.Add(friend);
		}
		ChangeMade ();
		Back ();
	}

	public void InitFacebookButton(){
		facebookButton.interactable = true;

		facebookButton.transform.Find("AddAll").gameObject.SetActive( false );
		facebookButton.transform.Find("Image").gameObject.SetActive( true );
		// Logged in uses sprite 1 at 45x45; logged out uses sprite 0 at 202x45.
		facebookButton.transform.Find("Image").GetComponent<Image>().sprite = facebookSprites[FB.IsLoggedIn?1:0];
		facebookButton.transform.Find("Image").GetComponent<RectTransform>().sizeDelta = new Vector2(FB.IsLoggedIn?45:202,45);
		inviteButton.gameObject.SetActive(false);
	}


	public void InviteFriends(){
		FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), null /*customImage*/,	AppInviteCallback);
	}

	public void AppInviteCallback(IResult result){
	}


	/// <summary>
	/// Returns true if the entry is already queued or fits under FRIEND_LIMIT, counting both saved
	/// and queued friends; otherwise it shows a message and returns false. With 3 saved, 1 queued
	/// and a limit of 5, 1+3=4 &lt; 5 admits the entry; the next gives 2+3=5 and is refused.
	/// </summary>
	public bool Friend(Friend friend){
		if(toFriend.Contains(friend))
			return true;

		if(toFriend.Count + RecordManager.sharedRecordManager.GetFriendCount() < RecordManager.FRIEND_LIMIT){
			toFriend.Add (friend);
			return true;
		}else{
			MessageMenu menu = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
			menu.Initialize("Friend limit reached!", -1.0f, false, false);
		}
		return false;
	}

	public void ResetSearch(){
		searchBar.text = string.Empty;
	}

	public void UpdateDefaultSearch(){
	}
}

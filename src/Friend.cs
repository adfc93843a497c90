/*
 * A list row for one other player in the friends menu, showing their name, Facebook picture,
 * colour swatches, series record and the state of any head-to-head match. Initialize fills it from
 * FriendData and works out friendship and match status from RecordManager's stored match.
 * Selecting the row expands it through iTween tweens that drive ActionUpdate, and starts Facebook
 * requests whose callbacks set flags that Update polls before animating the swatches. Friend and
 * unfriend choices go onto the FriendsMenu's toFriend and toUnFriend lists, and match actions
 * start FriendControl coroutines. Update also counts down a 48-hour limit on the match and deletes
 * the match when it runs out.
 */
using Facebook.Unity;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Friend : ListEntry{
	public FriendData data;

	public Image background;
	public Image highlight;
	public Text nameText;
	public Image viewPort;
	public CanvasGroup viewportObjects;
	public CanvasGroup profilePic;
	public CanvasGroup colors;
	public Text recordText;
	public CanvasGroup friendGroup;
	public Image minusText;
	public Image cancelText;
	public Image plusText;
	public Text statusText;
	public Button statusButton;
	public Button acceptButton;
	public Button denyButton;
	public CanvasGroup actionButtons;
	public Text infoText;
	public Image statusBar;

	private bool processingAction;

	/// <summary>
	/// When set, Update calls GetStatus once the row is collapsed and no select/deselect tween is
	/// running, then clears the flag.
	/// </summary>
	private bool _refreshOnDeselect;
	public bool refreshOnDeselect{
		get{
			return _refreshOnDeselect;
		} set{
			_refreshOnDeselect = value;
		}
	}

	/// <summary>
	/// Extra viewport height from ActionUpdate: 0 when collapsed, 70 when fully expanded.
	/// </summary>
	private float _stretch;
	public float stretch{
		get{
			return _stretch;
		} set{
			_stretch = value;
		}
	}

	/// <summary>
	/// Last expand/collapse tween value, used as the "from" of the next tween so a reversed tween
	/// continues from where the row is.
	/// </summary>
	private float actionAlpha;

	private bool selected;
	private bool amFriend;

	private FriendsMenu _menu;
	public FriendsMenu menu{
		get{
			// Looked up once in the scene and cached. Later reads reuse it unless it is assigned
			// again.
			if( _menu == null ){
				_menu = FindObjectOfType<FriendsMenu>();
			}
			return _menu;
		}
		set{
			_menu = value;
		}
	}

	/// <summary>
	/// Seconds remaining at startTime, or -1 before any match record has been found.
	/// </summary>
	int timeLeft = -1;
	/// <summary>
	/// Last whole second shown, so the timer text is rebuilt only when the second changes.
	/// </summary>
	float prevTime = -1;
	int timeLimit = 172800;//in seconds, time limit is 48 hours
	
	private bool infoLoaded;
	/// <summary>
	/// Stays 0 while no picture result has arrived.
	/// </summary>
	private int picResult;//1 = yes, -1 = no
	private bool profileLoaded;
	private bool nameLoaded;

	/// <summary>
	/// Target top offset for the swatches: 10 when a picture is shown and 66 when it is not, so
	/// they fill the empty space.
	/// </summary>
	private float colorHeight;

	public enum FriendStatus{ CHALLENGE, DENIED, AWAITING_RESPONSE, ONGOING, ACCEPT, PLAY, RESULTS, ERROR };
	private FriendStatus _status;
	public FriendStatus status{
		get{
			return _status;
		} set{
			_status = value;
		}
	}
	/// <summary>
	/// SetFriendship treats any positive value as an add action, and 2 also marks a row that can be
	/// challenged.
	/// </summary>
	private int operation;//1 friend, -1 unfriend, 2 challenge, -2 quit
	/// <summary>
	/// True while a select/deselect tween runs. It holds back the deferred refresh in Update.
	/// </summary>
	private bool animating;

	public LoadingBar loadingBar;
	public Image exclamation;

	public Text timeText;
	private float startTime;
	private GameRecord timeRecord;

	/// <summary>
	/// While true, UnFriendMe and NeutralMe leave the background colour to the running flash.
	/// </summary>
	private bool colorAnimating;
	
	// Use this for initialization
	void Start(){

	}
	
	// Update is called once per frame
	void Update () {
		// Waits until LoadInfo has run and the picture request has resolved either way, then fades
		// and raises the swatches once. profileLoaded keeps this from repeating.
		if( !profileLoaded && picResult != 0 && infoLoaded ){
			FadeColors();
			colorHeight = picResult == 1 ? 10 : 66;
			RaiseColors();
			profileLoaded = true;
		}
		if( refreshOnDeselect && !selected && !animating ){
			refreshOnDeselect = false;
			GetStatus();
		}
		// Whole seconds left, rounded up. Example: timeLeft 3600 with 10.2 s elapsed gives
		// ceil(3589.8) = 3590, shown as "00:59:50".
		int timer = Mathf.CeilToInt(timeLeft - (Time.time - startTime));
		if( timeRecord != null ){
			if( prevTime != timer ){
				prevTime = (int)timer;
				timeText.text = "time left: " + string.Format("{0:00}:{1:00}:{2:00}",timer/3600,(timer/60)%60,timer%60);
				// Writes elapsed time back into the stored record (172800 - 3590 = 169210 in the
				// example above) so the record stays in step with the countdown.
				timeRecord.record.timeSinceAction = timeLimit - timer;
				CheckExpiry();
			}
		} else {
			timeText.text = string.Empty;
		}
	}

	public override void Initialize( EntryData eData ){
		// data must be set first, because UpdateName and DetermineFriendship both read it.
		data = eData as FriendData;
		UpdateName(data.name);
		DetermineFriendship();
		background.color = new Color(.2f,.2f,.2f);
		rect.offsetMin = new Vector2(0, rect.offsetMin.y);
		rect.offsetMax = new Vector2(0, rect.offsetMax.y);
		// Value 0 puts the row in its collapsed layout, the same state Deselect tweens to.
		ActionUpdate(0);//hide all the extra elements and set heights
		// Match status and action buttons apply only on these two screens. Elsewhere the row is
		// only for adding or removing friends.
		if( menu.screen == FriendsMenu.FriendScreen.FRIENDS || menu.screen == FriendsMenu.FriendScreen.MATCHES ){
			GetStatus();
			if( !amFriend ){
				operation = 2;
			}
		} else {
			actionButtons.gameObject.SetActive(false);
			statusText.gameObject.SetActive(false);
		}
	}

	public void LoadInfo(){
		// After the first full load, a reselect only replays the swatch rise.
		if( profileLoaded ){
			RaiseColors();
			return;
		}
		if( amFriend ){//already a friend, show the series record
			recordText.text = "series: " + data.wins + " won / " + data.losses + " lost";
		} else {//not a friend, give option to add
			recordText.text = "press + to add friend";
		}
		LoadFacebookInfo();
		Image[] colorsImages = colors.GetComponentsInChildren<Image>();
		foreach( Image icon in colorsImages ){
			icon.enabled = true;
		}

		// The first three child images take colorA, colorB and the tape colour from SwatchBoard.
		// Any further images keep their current colour.
		for(int x = 0;x < colorsImages.Length;x ++){
			Image icon = colorsImages[x];
			if(x == 0){
				icon.color = SwatchBoard.colors[data.colorA];
			} else if(x == 1){
				icon.color = SwatchBoard.colors[data.colorB];
			} else if(x == 2){
				icon.color = SwatchBoard.colors[data.colorTape];
			}
		}
		// This is the flag Update waits on before animating the swatches.
		infoLoaded = true;
	}

	public void LoadFacebookInfo(){
		// Without a Facebook ID no request is made. picResult -1 lets Update go ahead with the
		// taller swatch height.
		if(data.facebookID != null && data.facebookID != string.Empty){
			// picResult stays 0 until ProfileCallback runs, so a reselect before the reply arrives
			// sends another request.
			if( picResult == 0 ){
				FB.API(Util.GetPictureURL(data.facebookID, 128, 128), HttpMethod.GET, ProfileCallback);
			}
			if( !nameLoaded ){
				string query = "/" + data.facebookID + "?fields=first_name";
				// The first name is only requested on the FRIENDS screen and only when logged in.
				// Otherwise nameLoaded stays false and the request is tried again on the next
				// select.
				if( menu.screen == FriendsMenu.FriendScreen.FRIENDS && FB.IsLoggedIn ){
					FB.API(query, HttpMethod.GET, NameCallback);
				}
			}
		} else {
			if(profilePic != null){
				profilePic.alpha = 0;
			}
			picResult = -1;
		}
	}

	/// <summary>
	/// The sprite rect is fixed at 128x128, the same size requested in LoadFacebookInfo.
	/// </summary>
	public void ProfileCallback(IGraphResult result){
		if(result.Error != null) {
			Debug.Log("Error getting profile picture");
			if(profilePic != null){
				profilePic.alpha = 0;
				picResult = -1;
			}
		} else {
			if(profilePic != null){
				profilePic.GetComponent<Image>().sprite = Sprite.Create(result.Texture, new Rect(0, 0, 128, 128), Vector2.zero);
				picResult = 1;
				FadeProfile();
			}
		}
	}

	/// <summary>
	/// On success the first name is appended in brackets after the stored name, and nameLoaded
	/// stops further requests.
	/// </summary>
	public void NameCallback(IResult result){
		if(result.Error != null) {
			Debug.Log("Error getting name");
		} else {
			IDictionary<string,string> dict = Util.DeserializeJSONProfile(result.RawResult);
			string addon = dict["first_name"];
			UpdateName(data.name + "(" + addon + ")", true);
			nameLoaded = true;
		}
	}

	/// <summary>
	/// A null name leaves the text unchanged. For non-friends, the name is also copied onto the
	/// opponent in the stored match.
	/// </summary>
	public void UpdateName(string newName, bool animate = false){
		if( newName != null ){
			nameText.text = newName;
		}
		if( !amFriend ){
			GameRecord record = RecordManager.sharedRecordManager.GetMatch(data.userID);
			if( record != null ){
				record.opponent.name = newName;
			}
		}
		// If animated, the name fades from 0 to 1 over .25 s through NameAlphaUpdate. Otherwise it
		// is visible only when non-empty.
		if( animate ){
			nameText.GetComponent<CanvasGroup>().alpha = 0;
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "onupdate", "NameAlphaUpdate", "onupdatecallback", gameObject));
		} else if( newName != string.Empty && newName != null){
			nameText.GetComponent<CanvasGroup>().alpha = 1;
		} else {
			nameText.GetComponent<CanvasGroup>().alpha = 0;
		}
	}

	public void NameAlphaUpdate( float value ){
		nameText.GetComponent<CanvasGroup>().alpha = value;
	}

	/// <summary>
	/// Scans RecordManager's friends for a matching userID. Friends get -1 (can unfriend), others
	/// get 2 on the friends and matches screens and 1 elsewhere.
	/// </summary>
	public void DetermineFriendship(){
		amFriend = false;
		foreach( FriendData friend in RecordManager.sharedRecordManager.friends ){
			if( friend.userID == data.userID ){
				amFriend = true;
			}
		}
		if( amFriend ){
			operation = -1;
		} else if( menu.screen == FriendsMenu.FriendScreen.FRIENDS || menu.screen == FriendsMenu.FriendScreen.MATCHES ){
			operation = 2;
		} else {
			operation = 1;
		}
		// Passing the current state hits SetFriendship's neutral branch. For example, a friend
		// with operation -1 calls NeutralMe, which resets the grey and takes the row off
		// toUnFriend.
		SetFriendship(amFriend);
	}

	//***************************************************
	//********       Friend/Unfriend Functions    *******
	//***************************************************

	public void ToggleFriendship(){
		// Stops if the menu refused the add. Otherwise it tells the menu a change was made and
		// collapses the row.
		if( !SetFriendship(!amFriend) ){
			return;
		}
		if( menu ){
			menu.ChangeMade();
		}
		Deselect();
	}

	/// <summary>
	/// Compares the requested state with operation: -1 with false marks an unfriend, positive with
	/// true tries an add, and a request that matches the starting state returns to neutral. It
	/// returns false only when FriendMe fails.
	/// </summary>
	public bool SetFriendship( bool friend ){
		bool success = true;
		amFriend = friend;
		//check if it needs to be a color change
		if( operation == -1 && !friend ){//unfriend
			UnFriendMe();
		} else if( operation > 0 && friend ){//friend
			success = FriendMe();
			amFriend = success;
			if( operation == 1 ){
				return success;
			}
		}
		//otherwise set it to neutral
		else if( (operation == -1 && friend) || (operation > 0 && !friend) ){
			NeutralMe();
		}
		return success;
	}

	public void UnFriendMe(){
		if( !colorAnimating ){
			// A red tint (.88/2.55, about .345). The Contains check keeps the row from going onto
			// the list twice.
			background.color = new Color(.88f/2.55f,0/2.55f,0/2.55f);
		}
		if( !menu.toUnFriend.Contains(this) ){
			menu.toUnFriend.Add(this);
		}
	}

	public bool FriendMe(){
		// The menu decides whether the add is accepted. The green tint is applied only when it is.
		if( menu.Friend(this) ){
			background.color = new Color(0,.88f/2.55f,0/2.55f);
			return true;
		} else {
			return false;
		}
	}

	public void NeutralMe(){
		if( !colorAnimating ){
			background.color = new Color(.2f,.2f,.2f);
		}
		// Removes the row from whichever list its operation would have put it on.
		if( operation == -1 ){
			menu.toUnFriend.Remove(this);
		} else {
			menu.toFriend.Remove(this);
		}
	}

	public void FlashFriendUpdate( float value ){
		// Abs lets a signed tween value work: 0 gives the friend green, and -1 or 1 give the
		// neutral grey.
		background.color = Color.Lerp(new Color(0,.88f/2.55f,0/2.55f), new Color(.2f,.2f,.2f), Mathf.Abs(value));
	}

	public void FlashFriendEnd(){
		colorAnimating = false;
	}

	//***************************************************
	//********             Animations             *******
	//***************************************************

	public void ToggleSelection(){
		// Rows that can only be added toggle friendship on tap instead of expanding.
		if( operation == 1 ){
			ToggleFriendship();
		} else if( selected ){
			Deselect();
		} else {
			Select();
		}
	}

	public void Select(){
		if( selected ){
			return;
		}
		// Collapses every sibling row so only one row is expanded at a time.
		foreach( Friend other in transform.parent.GetComponentsInChildren<Friend>() ){
			if( other != this ){
				other.Deselect();
			}
		}
		highlight.enabled = true;
		selected = true;
		viewportObjects.gameObject.SetActive(true);
		viewportObjects.interactable = true;
		// Stops any running tween on this object, including a collapse, so DeselectEnd does not
		// hide the viewport after this select.
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("from", actionAlpha, "to", 1, "time", .1f, "easetype", "easeInOutQuad", "onupdate", "ActionUpdate", "onupdatetarget", gameObject, "oncomplete", "SelectEnd", "oncompletetarget", gameObject));
		// Plus shows when a challengeable non-friend is not yet added, minus shows for a current
		// friend, and cancel shows when a pending change can be undone.
		plusText.enabled = (operation == 2 && !amFriend);
		minusText.enabled = (operation == -1 && amFriend);
		cancelText.enabled = ((operation == -1 && !amFriend) || (operation == 2 && amFriend));
		LoadInfo();
		actionButtons.interactable = true && !processingAction;
		friendGroup.interactable = true;
		animating = true;

		//see if the user was denied (delete the match in the case that they are the challengee)
		if( status == FriendStatus.DENIED ){
			GameRecord match = RecordManager.sharedRecordManager.GetMatch(data.userID);
			bool isChallengee = (match.record.userB == data.userID);
			if( isChallengee ){
				StartCoroutine(FriendControl.sharedControl.DeleteMatch(this));
			}
		}
	}

	public void SelectEnd(){
		animating = false;
	}

	public void Deselect(){
		if( !selected ){
			return;
		}
		
		friendGroup.interactable = false;
		highlight.enabled = false;
		selected = false;
		actionButtons.interactable = false;
		viewportObjects.interactable = false;
		iTween.ValueTo(gameObject, iTween.Hash("from", actionAlpha, "to", 0, "time", .1f, "easetype", "easeInOutQuad", "onupdate", "ActionUpdate", "onupdatetarget", gameObject, "oncomplete", "DeselectEnd", "oncompletetarget", gameObject));
		animating = true;
	}

	/// <summary>
	/// Runs when the collapse tween ends. The viewport is hidden only then, so it stays visible
	/// while shrinking.
	/// </summary>
	public void DeselectEnd(){
		viewportObjects.gameObject.SetActive(false);
		animating = false;
	}

	/// <summary>
	/// value runs from 0 (collapsed) to 1 (expanded). At .5: stretch 35, viewport height 68, info
	/// text x -29.5, status bar height 66, friend group x 12.5. The menu then re-lays out the list
	/// for the new height.
	/// </summary>
	public void ActionUpdate( float value ){
		actionAlpha = value;
		stretch = 35f/.5f * value;
		viewPort.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 33 + stretch);
		friendGroup.alpha = value;
		infoText.GetComponent<RectTransform>().anchoredPosition = new Vector3(-12 - 35*value, 0);
		statusBar.GetComponent<RectTransform>().sizeDelta = new Vector2(2, Mathf.Lerp(31,101, value));
		menu.UpdateListOffset();
		FriendGroupUpdate( value );
	}

	public void FriendGroupUpdate( float value ){
		friendGroup.GetComponent<RectTransform>().anchoredPosition = new Vector3(-5 + 35*(1-value), 0);
	}

	public void FadeColors(){
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "onupdate", "ColorsUpdate", "onupdatecallback", gameObject));
	}

	public void ColorsUpdate( float value ){
		colors.alpha = value;
	}

	public void FadeProfile(){
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "onupdate", "ProfileUpdate", "onupdatecallback", gameObject));
	}

	public void ProfileUpdate( float value ){
		profilePic.alpha = value;
	}

	public void RaiseColors(){
		// Each tick sets every swatch's height from the shared 0-to-1 value.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "easetype", "easeInOutQuad", "onupdate", "RaiseUpdate", "onupdatecallback", gameObject));
	}

	public void RaiseUpdate( float value ){
		Image[] cColors = colors.GetComponentsInChildren<Image>();
		for(int x = 0;x < cColors.Length;x ++){
			// The exponent grows with the index, so later swatches lag behind. At value .5 the
			// three reach .25, about .088 and about .031 of colorHeight.
			cColors[x].GetComponent<RectTransform>().offsetMax = new Vector2(cColors[x].GetComponent<RectTransform>().offsetMax.x, Mathf.Lerp(0, colorHeight, Mathf.Pow(value, 2 + x*1.5f)));
		}
	}

	//***************************************************
	//********            Friend Actions          *******
	//***************************************************

	public void StatusAction(int mod = -1){
		actionButtons.interactable = false;
		actionButtons.gameObject.SetActive(false);
		if( status == FriendStatus.PLAY || (status == FriendStatus.ACCEPT && mod == 2) ){//the user wants to play the match
			loadingBar.group.alpha = 0;
		} else {
			loadingBar.Initialize();
		}
		switch( status ){
		case FriendStatus.CHALLENGE:
			Challenge ();
			break;
		case FriendStatus.ONGOING:
		case FriendStatus.RESULTS:
			Results();
			break;
		case FriendStatus.ACCEPT:
			if( mod == 1 ){
				Accept ();
			} else {
				Deny ();
			}
			break;
		case FriendStatus.PLAY:
			Play(-1, -1);
			break;
		default:
			break;
		}
	}

	public void Challenge(){
		GameRecord record = RecordManager.sharedRecordManager.GetMatch( data.userID );
		// The next round is made when the user has viewed a complete round the opponent has not,
		// and answer is 1. If the user is userB, the challenge is accepted. With no record, a new
		// challenge is sent.
		if( record != null && record.HaveViewed() && !record.TheyViewed() && record.RoundComplete() && record.record.answer == 1 ){//make the next round
			StartCoroutine(FriendControl.sharedControl.ChallengePre(this));
		} else if( record != null && record.record.userB == PlayerPrefs.GetString("UserID") ){//the user already challenged so accept
			Accept ();
		} else if( record == null ){
			StartCoroutine(FriendControl.sharedControl.ChallengeUser(this));
		}
	}

	public void Accept(){
		actionButtons.interactable = false;
		StartCoroutine(FriendControl.sharedControl.AnswerChallenge(this, 1));
	}

	public void Deny(){
		actionButtons.interactable = false;
		StartCoroutine(FriendControl.sharedControl.AnswerChallenge(this, -1));
	}

	public void Results(){
		ResultVsMenu results = MenuControl.sharedMenu.GoToMenu("ResultVs").GetComponent<ResultVsMenu>();
		results.GetResults(data.userID);
	}

	/// <summary>
	/// -1 for either argument means both are read from the stored match. If they are still -1, the
	/// row shows the error status instead of starting.
	/// </summary>
	public void Play( int mode = -1, int level = -1 ){
		if( status != FriendStatus.PLAY ){
			loadingBar.Complete(0);
		}
		if( mode == -1 || level == -1 ){
			GameRecord record = RecordManager.sharedRecordManager.GetMatch(data.userID);
			mode = record.record.mode;
			level = record.record.level;
		}
		if( mode == -1 || level == -1 ){
			StatusError();
			return;
		}
		HeadToHeadMenu.PlayVs(data.userID);
	}

	public void ActionResult( string result, bool success = false ){
		loadingBar.Complete(0);
		// An empty result shows no message. Success re-reads the status, and the buttons are
		// always restored.
		if( result != string.Empty ){
			MessageMenu message = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
			message.Initialize(result, -1, false, false);
		}
		if( success ){
			GetStatus();
		}
		actionButtons.gameObject.SetActive(true);
		actionButtons.interactable = true;
	}

	//***************************************************
	//********            Friend Status           *******
	//***************************************************

	public void GetStatus(){
		// With no stored match the row falls back to offering a challenge.
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(data.userID);
		if( record != null ){
			GetStatusResult(record.GetStatus());
		} else {
			GetStatusResult("challenge");
		}
	}

	public void GetStatusResult( string result ){
		infoText.text = string.Empty;
		SetStatus(StringToStatus(result));
	}

	public void StatusError(){
		SetStatus(FriendStatus.ERROR);
	}

	public void SetStatus( FriendStatus stat ){
		status = stat;
		// Buttons appear only for actionable states, accept/deny only for ACCEPT, and the plain
		// status text only for waiting, error or denied.
		actionButtons.gameObject.SetActive( (status == FriendStatus.CHALLENGE || status == FriendStatus.RESULTS || status == FriendStatus.PLAY || status == FriendStatus.ACCEPT || status == FriendStatus.ONGOING));
		acceptButton.gameObject.SetActive( (status == FriendStatus.ACCEPT) );
		denyButton.gameObject.SetActive( (status == FriendStatus.ACCEPT) );
		statusButton.gameObject.SetActive( (status == FriendStatus.CHALLENGE || status == FriendStatus.RESULTS || status == FriendStatus.PLAY || status == FriendStatus.ONGOING));
		exclamation.enabled = (status == FriendStatus.RESULTS || status == FriendStatus.PLAY || status == FriendStatus.ACCEPT);
		statusText.gameObject.SetActive( (status == FriendStatus.AWAITING_RESPONSE || status == FriendStatus.ERROR || status == FriendStatus.DENIED));
		// The countdown is set up on the first status call that finds a match. For example,
		// timeSinceAction 169200 leaves 172800 - 169200 = 3600 s, shown as "01:00:00".
		if( timeRecord == null ){
			timeRecord = RecordManager.sharedRecordManager.GetMatch(data.userID);
			if( timeRecord != null ){
				timeLeft = timeLimit - timeRecord.record.timeSinceAction;
				startTime = Time.time;
				recordText.transform.localScale = new Vector3(.6235f,.5462f, .56243f);
				recordText.GetComponent<RectTransform>().anchoredPosition = new Vector2(36.9f, -73.4f);
				CheckExpiry();
			} else {
				recordText.transform.localScale = new Vector3(.6235f,.5462f, .56243f);
				recordText.GetComponent<RectTransform>().anchoredPosition = new Vector2(36.9f, -79.0f);
			}
		}
		switch( status ){
		case FriendStatus.CHALLENGE:
		default:
			statusButton.GetComponentInChildren<Text>().text = "Challenge";
			statusButton.GetComponentInChildren<TextDisplay>().Resize();
			// CHALLENGE and any unlisted state fade the bar to transparent while keeping its RGB.
			SetStatusColor(new Color(statusBar.color.r, statusBar.color.g, statusBar.color.b, 0));
			break;
		case FriendStatus.ACCEPT:
			infoText.text = "Challenger";
			SetStatusColor(Color.green);
			break;
		case FriendStatus.PLAY:
			infoText.text = string.Empty;
			SetStatusColor(Color.green);
			statusButton.GetComponentInChildren<Text>().text = "play";
			statusButton.GetComponentInChildren<TextDisplay>().Resize();
			break;
		case FriendStatus.RESULTS:
			infoText.text = "Round complete!";
			SetStatusColor(Color.blue);
			statusButton.GetComponentInChildren<Text>().text = "Results";
			statusButton.GetComponentInChildren<TextDisplay>().Resize();
			break;
		case FriendStatus.AWAITING_RESPONSE:
			infoText.text = "Match ongoing";
			SetStatusColor(Color.yellow);
			statusText.text = "Awaiting response";
			break;
		case FriendStatus.ONGOING:
			SetStatusColor(Color.yellow);
			infoText.text = "Match ongoing";
			statusButton.GetComponentInChildren<Text>().text = "Results";
			statusButton.GetComponentInChildren<TextDisplay>().Resize();
			break;
		case FriendStatus.DENIED:
			SetStatusColor(Color.red);
			statusText.text = "Challenge denied";
			break;
		case FriendStatus.ERROR:
			statusText.text = "Connect online\nto play";
			SetStatusColor(new Color(statusBar.color.r, statusBar.color.g, statusBar.color.b, 0));
			break;
		}
	}

	public void SetStatusColor( Color color ){
		// Tweens from the bar's current colour over .5 s, so repeated calls blend from wherever
		// the bar is.
		iTween.ValueTo(gameObject, iTween.Hash("from", statusBar.color, "to", color, "time", .5f, "onupdate", "ColorUpdate", "onupdatetarget", gameObject));
	}

	public void ColorUpdate( Color value ){
		statusBar.color = value;
	}

	public static FriendStatus StringToStatus( string result ){
		// Any string not listed, including null, becomes ERROR.
		switch( result ){
		case "awaiting":
			return FriendStatus.AWAITING_RESPONSE;
		case "accept":
			return FriendStatus.ACCEPT;
		case "denied":
			return FriendStatus.DENIED;
		case "results":
			return FriendStatus.RESULTS;
		case "ongoing":
			return FriendStatus.ONGOING;
		case "play":
			return FriendStatus.PLAY;
		case "challenge":
			return FriendStatus.CHALLENGE;
		default:
			return FriendStatus.ERROR;
		}
	}

	//***************************************************
	//********        Match expiration            *******
	//***************************************************

	public void CheckExpiry(){
		// Runs once the remaining time drops below zero.
		if( timeLeft - (Time.time - startTime) < 0 ){
			// Clearing timeRecord first stops the countdown in Update, and makes SetStatus,
			// reached through GetStatusResult, look the match up again.
			timeRecord = null;
			StartCoroutine(FriendControl.sharedControl.DeleteMatch(this));
			RecordManager.sharedRecordManager.DeleteMatch( data.userID );
			GetStatusResult("challenge");
			// This is set after GetStatusResult, because that call empties infoText.
			infoText.gameObject.SetActive(true);
			infoText.text = "match expired";
			timeText.text = string.Empty;
		}
	}
}

/*
 * Versus splash shown before a head-to-head match: two player panels slide in, then the menu
 * passes itself to the loading menu, which loads the game scene. PlayVs and LoadVs look up the
 * match record, store the opponent in PlayerPrefs, open this menu and call Initialize. LoadVs also
 * answers a notification and makes the splash wait for LoadSuccess. Enter animates through
 * AnimateUpdate and finishes in AnimateEnd, which continues only if no load is still pending.
 * LoadFail returns to the Vs menu with an error message.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadToHeadMenu : Menu
{
	private int mode;
	private int level;
	
	public RectTransform right;
	public RectTransform left;
	public Image rightImage;
	public Image leftImage;
	public Text rightText;
	public Text leftText;
	
	public RectTransform vs;
	public Image bar;
	
	void Start () {
	}
	
	void Update () {
	}
	
	/// <summary>
	/// loading marks a match that must be fetched first, and LoadSuccess sets loadingSuccess.
	/// Together with entering, they let whichever finishes last, the animation or the load, start
	/// the game.
	/// </summary>
	private bool loading;
	private bool loadingSuccess;
	
	private bool entering = true;
	
	public void Initialize(int _mode, int _level, bool _loading = false){
		mode = _mode;
		level = _level;

		loading = _loading;
		loadingSuccess = false;
		
		// Mode 0 selects the arcade round list and any other value the trial list; level indexes
		// into that list.
		if(mode == 0){
			PlayerPrefs.SetString("Mode", "Arcade");
			PlayerPrefs.SetString("Round", Round.LoadFromCache("rounds", new string[]{"arcade"})[level]);
		}else{
			PlayerPrefs.SetString("Mode", "Trial");
			PlayerPrefs.SetString("Round", Round.LoadFromCache("rounds", new string[]{"trial"})[level]);
		}
	}
	
	public void LoadInfo(){
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(PlayerPrefs.GetString("Opponent"));
		
		if(record != null){
			leftText.text = PlayerPrefs.GetString("Name");
			rightText.text = record.opponent.name;
			
			// Both panels take their tape colour from the local ColorTape setting; only colours B
			// and C differ per side.
			leftImage.material.SetColor("_ColorA", SwatchBoard.tapeColors[PlayerPrefs.GetInt("ColorTape")]);
			leftImage.material.SetColor("_ColorB", SwatchBoard.colors[PlayerPrefs.GetInt("ColorA")]);
			leftImage.material.SetColor("_ColorC", SwatchBoard.colors[PlayerPrefs.GetInt("ColorB")]);
			
			rightImage.material.SetColor("_ColorA", SwatchBoard.tapeColors[PlayerPrefs.GetInt("ColorTape")]);
			rightImage.material.SetColor("_ColorB", SwatchBoard.colors[record.opponent.colorA]);
			rightImage.material.SetColor("_ColorC", SwatchBoard.colors[record.opponent.colorB]);
		}
	}
	
	public override void Enter(){
		base.Enter();
		
		LoadInfo();
		Resize();

		entering = true;

		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1, "easetype", "easeOutBounce",
		                                       "onupdate", "AnimateUpdate", "onupdatetarget", gameObject, 
		                                       "oncomplete", "AnimateEnd", "oncompletetarget", gameObject));
	}
	
	public override void EnterEnd(){
		base.EnterEnd();
	}
	
	public override void Leave(){
		group.interactable = false;
		
		// Disables input, then reverses the animation over half a second and ends in LeaveEnd
		// rather than AnimateEnd.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5, "easetype", "easeInQuad",
		                                       "onupdate", "AnimateUpdate", "onupdatetarget", gameObject, 
		                                       "oncomplete", "LeaveEnd", "oncompletetarget", gameObject));
	}
	
	public override void LeaveEnd(){
		base.LeaveEnd();
	}
	
	public void AnimateUpdate(float value){
		right.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Lerp(400, 0, value), 0);
		left.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Lerp(-400, 0, value), 0);
		// The vs badge grows to twice its size at the end of the animation.
		vs.localScale = Vector3.one * value * 2;
		// Bar alpha uses value^(1/3) while entering and value^3 afterwards; at 0.5 that is about
		// 0.79 versus 0.125.
		bar.color = new Color(0,0,0, Mathf.Pow (value, entering?(1/3.0f):3) );
	}
	
	public void AnimateEnd(){
		// Cleared first, so a later LoadSuccess knows it can call this method itself.
		entering = false;
		
		if(loading && !loadingSuccess)
			return;
		
		MenuControl.sharedMenu.GetMenu("Loading").GetComponent<LoadingMenu>().Load( "Game" );
		
		LoadingMenu loadingMenu = MenuControl.sharedMenu.GetMenu("Loading") as LoadingMenu;
		
		RectTransform insert = loadingMenu.transform.Find("Insert").GetComponent<RectTransform>();
		// The splash is moved under the loading menu's Insert transform, so it stays on screen
		// inside that menu.
		transform.GetComponent<RectTransform>().SetParent(insert);
		
		MenuControl.sharedMenu.currentMenu = null;
		MenuControl.sharedMenu.SwitchMenu("Loading");
	}
	
	public void Resize(){
		// Scales both player panels against a 450-unit reference height; a 900-high rect doubles
		// them.
		float scale = GetComponent<RectTransform>().rect.height / 450;
		rightImage.transform.parent.GetComponent<RectTransform>().localScale = Vector3.one * scale;
		leftImage.transform.parent.GetComponent<RectTransform>().localScale = Vector3.one * scale;
	}
	
	public static void PlayVs( string opponentID ){
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		if(record != null){
			PlayerPrefs.SetInt("VS", 1);
			PlayerPrefs.SetString("Opponent", opponentID);

			HeadToHeadMenu menu = MenuControl.sharedMenu.GoToMenu("HeadToHead").GetComponent<HeadToHeadMenu>();
			menu.Initialize( record.record.mode, record.record.level, false);
		}else{
			Debug.Log ("Can't play vs, record doesn't exist");
		}
	}
	
	public static void LoadVs( string opponentID ){
		GameRecord record = RecordManager.sharedRecordManager.GetMatch(opponentID);
		if(record != null){
			PlayerPrefs.SetInt("VS", 1);
			PlayerPrefs.SetString("Opponent", opponentID);

			HeadToHeadMenu menu = MenuControl.sharedMenu.GoToMenu("HeadToHead").GetComponent<HeadToHeadMenu>();
			menu.Initialize( record.record.mode, record.record.level, true );
			FriendControl.sharedControl.StartCoroutine ( FriendControl.sharedControl.AnswerNotification( opponentID ) );
		}else{
			Debug.Log ("Can't play vs, record doesn't exist");
		}
	}
	
	public void LoadSuccess(){
		loadingSuccess = true;
		
		// If the entry animation has already ended, the game starts now; otherwise AnimateEnd
		// starts it.
		if(!entering)
			AnimateEnd ();
	}
	
	public void LoadFail(){
		MenuControl.sharedMenu.GoToMenu("Vs");
		MessageMenu menu = MenuControl.sharedMenu.OverlayMenu("Message").GetComponent<MessageMenu>();
		menu.Initialize("Error loading match", -1.0f);
	}
}

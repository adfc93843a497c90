/*
 * Runs the loading screen between other menus, routing the player onward once loading is done.
 * Load stores a code; then Enter shows either a splash (for "Boot") or a black screen with a
 * progress bar. EnterEnd maps the code to a scene, starting a held-back async load or, when there
 * is no scene, the splash timer. Update waits for either path to finish, then uses loadTimer
 * twice: the first completion runs the one-time leaderboard sync, and the next one opens the
 * target menu and clears the code.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingMenu : Menu{

	public LoadingBar loadingBar;

	bool loading;
	bool sceneChanging;
	/// <summary>
	/// Non-null only from LoadAsync until LeaveEnd; while it is set and sceneChanging is false,
	/// Update polls it.
	/// </summary>
	AsyncOperation async;

	Timer loadTimer = new Timer(1.0f, false);
	Timer splashTimer = new Timer(4.0f, false);

	/// <summary>
	/// Only ever set to true, so the leaderboard sync runs on the first loadTimer completion this
	/// object sees; every later completion goes straight to routing.
	/// </summary>
	bool syncCheck;

    private string _loadCode = string.Empty;     // Code for the current loading request
    public string loadCode { get { return _loadCode; } set { _loadCode = value; } }
    private string _subCode = string.Empty;     // Code for the secondary loading request
    public string subCode { get { return _subCode; } set { _subCode = value; } }
    private string _prevCode = string.Empty;     // Code for the prior loading request
    public string prevCode{ get { return _prevCode; } set { _prevCode = value; } }

    public RectTransform insert;    // Object to which we tack the sceneloader

    public Image black; // Quick black out
    public Image logo;

    /// <summary>
    /// Minimum time the screen stays up before a scene activates. LoadAsync resets it to 1.5 s, so
    /// a scene that is ready after 0.4 s still waits about 1.1 s more.
    /// </summary>
    private float asyncTimer = 3f; // Timer

    private string sceneToLoad = string.Empty;

	void Start () {
	}

	public void OnApplicationPause(bool pause) {
		Debug.Log ("Application paused? : " + (pause ? "yes" : "no"));
	}

	// Update is called once per frame
	void Update () {
        // sceneChanging stops SwitchScenes being called again on later frames once activation has
        // been allowed.
        if (async != null && !sceneChanging)
        {
            if (asyncTimer > 0f)
            {
                asyncTimer -= Time.deltaTime;
            }
            // With allowSceneActivation off, Unity holds progress at 0.9, so 0.9 means loaded and
            // waiting; both this and the delay must hold.
            if (asyncTimer <= 0f && async.progress >= 0.9f)
            {
                SwitchScenes();
            }
        }

		// For codes that load no scene, the splash timer ends the wait: the bar is set up,
		// loadTimer takes over and the logo fades out.
		if (splashTimer.Update (Time.deltaTime) == TimerStatus.COMPLETE) {
			loadingBar.Initialize();

			loadTimer.Start();
			FadeSplash();
		} else if(splashTimer.running && Input.GetMouseButtonDown(0) 
          && logo != null && logo.color.a != 0) {
			//Interrupt the splash when finished
			splashTimer.currentTime = 0.01f;
			// Stopping this object's tweens freezes the SplashUpdate fade-in part way; FadeSplash
			// later starts from whatever logo alpha was left.
			iTween.Stop(gameObject);
		}

		if (loadTimer.Update (Time.deltaTime) == TimerStatus.COMPLETE) {
			if(!syncCheck){
				Sync();
			}
			else{
				MenuControl.sharedMenu.LoadMenus();
			
				switch(loadCode){
				case "Boot":
                    // Preload remaining assets
                    MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>().
                        roundViewer.PreLoad();
					// Go to "Intro" splash after everything has loaded
					MenuControl.sharedMenu.GoToMenu("Intro");
					AudioControl.PlayMenuMusic();
					break;
				case "Main":
                    // Preload remaining assets
                    MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>().
                        roundViewer.PreLoad();

                    AudioControl.sharedControl.TransitionToMenuMusic();
					// GetInt returns 0 for a missing key, so the first Main load goes to Intro
					// once, and the flag then makes later loads skip it.
					if(PlayerPrefs.GetInt("MenuTutorial") == 0){
						MenuControl.sharedMenu.GoToMenu("Intro");
						PlayerPrefs.SetInt("MenuTutorial", 1);
					}
					else{// Load into game

                        // Load sets subCode to the same value as loadCode, so this is "Main"
                        // unless subCode was assigned after Load; unknown values fall through to
                        // the Main menu.
                        switch(subCode)
                        {
                        case "Main":
                        default:
                            MenuControl.sharedMenu.GoToMenu("Main");
                            break;
                        case "Arcade":
                        case "Trial":
                            RoundsMenu roundsMenu = MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>();
                            roundsMenu.roundType = subCode;
                            MenuControl.sharedMenu.GoToMenu(roundsMenu);
                            break;
                        case "Vs":
                            MenuControl.sharedMenu.GoToMenu("Vs");
                            break;
                        }
						FindObjectOfType<DressingRoom>().GoToFinal();
					}
					break;
				case "Game":
				case "Test":
					FindObjectOfType<Control>().LoadGame();
					MenuControl.sharedMenu.GoToMenu("Game");
                    AudioControl.sharedControl.TransitionToGameMusic();
					break;
				case "Tutorial":
				case "TutorialTest":
					FindObjectOfType<Control>().LoadGame();
					MenuControl.sharedMenu.GoToMenu("Game");
					MenuControl.sharedMenu.GetMenu("Game").GetComponent<GameMenu>().HideEverything();
					MenuControl.sharedMenu.OverlayMenu("Tutorial");
					AudioControl.StopMusic();
					break;
				default:
					break;
				}

				// Clearing the code means that if loadTimer completes again, the switch hits
				// default and routes nowhere.
				loadCode = string.Empty;
			}
		}

	}

	public override void Enter ()
	{
		base.Enter ();

		MenuControl.sharedMenu.GetComponent<Canvas>().enabled = true;
		loading = true;
		sceneChanging = false;
        black.enabled = true;
		// Boot hides the bar and plays the splash; every other code shows the bar over plain
		// black.
		if(loadCode == "Boot"){
            // Hide progress bar on boot
            loadingBar.group.alpha = 0f;
            SetSplash();
        }
        else
        {
            loadingBar.Initialize();
            SetBlack();
        }
	}

	public override void EnterEnd ()
	{
		base.EnterEnd ();

		MenuControl.sharedMenu.TransferLoadingMenu();

        sceneToLoad = string.Empty;
        // "Main" loads the "Menu" scene, and "Game" and "Tutorial" load "Game"; Boot only resets
        // prefs. Test, TutorialTest and unknown codes load no scene.
        switch (loadCode)
        {
        case "Boot":
            RecordManager.InitializePrefs(true);
            break;
		case "Main":
			sceneToLoad = "Menu";
			break;
		case "Game":
		case "Tutorial":
			sceneToLoad = "Game";
			break;
		}

		bool useAsync = true;
		if(useAsync){
			if(sceneToLoad != string.Empty){
				// The coroutine only starts the load; Update decides when to activate it.
				StartCoroutine(LoadAsync(sceneToLoad));
			}
			else{
                // With no scene to load, the splash timer alone paces the screen; for Boot the
                // logo fade-in has already been started by Enter.
                splashTimer.Start();
			}
		}
		else{
            if (sceneToLoad != string.Empty)
            {
                SceneManager.LoadScene(sceneToLoad);
            }
            loadTimer.Start();

		}
	}

	public override void Leave ()
	{
		loadingBar.Complete(0f);

		// Check to see if we need to close a running head-to-head prematurely
		if (insert.childCount > 0) {
			// A HeadToHeadMenu placed under insert leaves along with this screen but is set active
			// again, with the black overlay hidden.
			HeadToHeadMenu menu = insert.GetChild (0).GetComponent<HeadToHeadMenu> ();
			if (menu) {
				menu.Leave ();
                black.enabled = false;
				menu.gameObject.SetActive (true);
			}
		}

		base.Leave ();
	}

	public override void LeaveEnd ()
	{
		// Runs after the leave transition ends, so any game countdown starts only once the loading
		// screen has gone.
		Control control = FindObjectOfType<Control>();
		if (control) {
			control.StartCountdown ();
		}
		base.LeaveEnd ();
		MenuControl.sharedMenu.GetComponent<Canvas>().enabled = false;
		loading = false;
		// Clearing async stops Update polling a finished load on the next visit.
		async = null;
		//Clear all custom menus
        // Retain the base objects, though, to speed up reloading
        foreach(Transform child in transform.Find("Insert")){
            Destroy(child.gameObject);
        }
	}

	// Menu transition targets

	public void Load(string code){
		// Must be called before Enter, because Enter and EnterEnd branch on loadCode; the code
		// being replaced is kept in prevCode.
		prevCode = loadCode;
        loadCode = subCode = code;
	}

	IEnumerator LoadAsync(string scene){

        async = SceneManager.LoadSceneAsync(scene);
        // Holding activation keeps the current scene, and this screen, up until SwitchScenes.
        async.allowSceneActivation = false;
        asyncTimer = 1.5f;

		yield return async;
	}

	public void SwitchScenes(){
		async.allowSceneActivation = true;
		// Routing happens when this restarted loadTimer next completes, not at the moment
		// activation is allowed.
		loadTimer.Start();
		sceneChanging = true;
	}

	public void Sync(){
		syncCheck = true;
		LeaderboardControl.sharedControl.CheckSync();
	}	

	public void SyncComplete(string message = ""){
		// Restarting loadTimer makes its next completion find syncCheck set and route; the message
		// is not used.
		loadTimer.Start();
	}

	// Logo Functions

    public void SetSplash()
    {
        if (logo != null)
        {
            logo.enabled = true;
            logo.color = new Color(1f, 1f, 1f, 0f);
        }
        black.color = new Color(0f, 0f, 0f);
        // The logo starts transparent; after a 1 s delay the value tweens from 0 to 1 over 1 s,
        // and each step is fed to SplashUpdate.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1,
            "time", 1, "delay", 1, "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "SplashUpdate", "onupdatetarget", gameObject));

    }

    public void SplashUpdate(float value)
    {
        // 0 gives a black background and an invisible logo; 1 gives the full background colour and
        // an opaque logo; 0.5 is halfway for both.
        black.color = Color.Lerp(Color.black, new Color(0.2431373f, 0.9019608f, 1f), value);
        logo.color = new Color(1f, 1f, 1f, value);
    }

    public void FadeSplash()
    {
        // The same mapping run backwards, from the current logo alpha down to 0 over 0.5 s.
        iTween.ValueTo(gameObject, iTween.Hash("from", logo.color.a, "to", 0,
            "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "onupdate", "SplashUpdate", "onupdatetarget", gameObject));
    
    }

    public void SetBlack(){
        if (logo != null)
        {
            logo.enabled = false;
        }
        black.color = new Color(0f, 0f, 0f);
    }

}

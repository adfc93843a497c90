/*
 * Runs a tutorial as a sequence of UI slides, with one CanvasGroup for each SlideType value, and
 * enters each slide through a chain of iTween callbacks. GoToSlide fades out the old slide.
 * SlideLeaveEnd hides it and PanelAnimate resizes the shared panel. PanelAnimateFinished fades the
 * new slide in and sets up its objectives and game state, and SlideEnterEnd opens the briefing.
 * The player then opens the objectives and gameplay reports progress through CompleteObjective.
 * When every toggle is on, a short timer lets Update advance to the next slide.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMenu : Menu
{
    /// <summary>
    /// Values double as indexes into slides, so the array must follow this order. The unnumbered
    /// members continue from 3, so GOALIE1 is 4 and FAIL is 12. NextSlide moves to the value one
    /// higher, which also makes this the play order.
    /// </summary>
    public enum SlideType
    {
        NONE = -1,

        WELCOME = 0,
        SHOOTING = 1,
        WRIST = 2,
        SCORING = 3,
        GOALIE1,
        GOALIE2,
        ORDERED,

        REINFORCED,
        HAZARD,
        MOVING,

        TEST,
        GOODLUCK,

        FAIL,
    }

    private Control _control;
    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached. Unity's destroyed-object check makes the
    /// getter search again if the cached Control has been destroyed.
    /// </summary>
    public Control control
    {
        get
        {
            if ( !_control )
            {
                _control = FindObjectOfType<Control>();
                
            }

            return _control;
        }
    }

    /// <summary>
    /// NONE (-1) until the first GoToSlide, and the slide-indexing helpers check for it before
    /// touching slides.
    /// </summary>
    private SlideType _currentSlide = SlideType.NONE;
    public SlideType currentSlide
    {
        get
        {
            return _currentSlide;
        }

        set
        {
            _currentSlide = value;
        }
    }

    private SlideType _prevSlide = SlideType.NONE;
    public SlideType prevSlide
    {
        get
        {
            return _prevSlide;
        }

        set
        {
            _prevSlide = value;
        }
    }

    public CanvasGroup[] slides;
    public CanvasGroup panel;
    /// <summary>
    /// Runs only while a slide waits to advance, and Update calls NextSlide when it completes.
    /// </summary>
    private Timer slideTimer = new Timer( 2, false );
    /// <summary>
    /// Seconds for each slide and panel tween; the overlay fades use half of this.
    /// </summary>
    private float animateTime = 0.3f;
    private bool useTime = false;

    /// <summary>
    /// objectives[0] counts ticked toggles and is also the index of the next toggle to tick.
    /// </summary>
    private int[] objectives;
    private Button objectivesButton;
    private Transform objectivesTransform;
    private Toggle[] objectiveToggles;

    public Button quitButton;
    public Button pauseButton;

    private Image fadeImage;

    private int testScore;
    private int testAccuracy;

    /// <summary>
    /// Once set, ShowBriefing does nothing, so a late briefing cannot pause the player again during
    /// a scene change.
    /// </summary>
    private bool quiting = false;

    /// <summary>
    /// Everything starts hidden, and PanelAnimate reveals the panel when WELCOME is entered.
    /// </summary>
    void Start()
    {
        fadeImage = transform.Find( "Fade" ).GetComponent<Image>();

        panel.gameObject.SetActive( false );
        foreach ( CanvasGroup slide in slides )
        {
            slide.gameObject.SetActive( false );
        }
    }

    void Update()
    {
        // On the welcome slide any key skips the wait. SCORING and GOALIE1 also end the game's
        // current set before advancing.
        if ( slideTimer.running )
        {
            if ( slideTimer.Update( Time.deltaTime ) == TimerStatus.COMPLETE ||
                 (( Input.anyKey && currentSlide == SlideType.WELCOME ) ) )
            {
                slideTimer.Stop();
                switch ( currentSlide )
                {
                    case SlideType.SCORING:
                    case SlideType.GOALIE1:
                        control.EndSet();
                    break;
                }

                NextSlide();
            }
        }
    }

    public override void Enter()
    {
        base.Enter();
    }

    public override void EnterEnd()
    {
        base.EnterEnd();
    }

    public override void Leave()
    {
        base.Leave();
    }

    public override void LeaveEnd()
    {
        base.LeaveEnd();
    }

    /// <summary>
    /// Tween callback that ignores NONE and any value beyond the end of the slides array.
    /// </summary>
    public void PrevSlideAlphaUpdate( float value )
    {
        if ( prevSlide != SlideType.NONE && (int)prevSlide < slides.Length )
        {
            slides[ (int)prevSlide ].alpha = value;
        }
    }

    public void CurrentSlideAlphaUpdate( float value )
    {
        if ( currentSlide != SlideType.NONE && (int)currentSlide < slides.Length )
        {
            slides[ (int)currentSlide ].alpha = value;
        }
    }

    public void PanelAlphaUpdate( float value )
    {
        panel.alpha = value;
    }

    /// <summary>
    /// Changes only the width and keeps the current height, while PanelYUpdate does the reverse, so
    /// the two tweens can run at the same time.
    /// </summary>
    public void PanelXUpdate( float value )
    {
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2( value, panel.GetComponent<RectTransform>().sizeDelta.y );
    }

    public void PanelYUpdate( float value )
    {
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2( panel.GetComponent<RectTransform>().sizeDelta.x, value );
    }

    /// <summary>
    /// Moves to the next enum value, so starting from NONE this goes to WELCOME (0).
    /// </summary>
    public void NextSlide()
    {
        GoToSlide( (SlideType)( (int)currentSlide + 1 ));
    }

    /// <summary>
    /// The outgoing slide is recorded before switching because the fade-out and hide steps act on
    /// prevSlide. Entering TEST clears control.roundSetup here and again in PanelAnimateFinished.
    /// </summary>
    public void GoToSlide( SlideType slide )
    {
        prevSlide = currentSlide;
        currentSlide = slide;

        if ( currentSlide == SlideType.TEST )
        {
            control.roundSetup = false;
        }

        PreviousLeave();
    }

    /// <summary>
    /// First link of the transition chain: it fades the previous slide from 1 to 0, then
    /// SlideLeaveEnd continues. With prevSlide at NONE the update callback does nothing, but the
    /// chain still runs.
    /// </summary>
    public void PreviousLeave()
    {
        iTween.ValueTo( gameObject, iTween.Hash( 
            "from", 1, 
            "to", 0, 
            "time", animateTime,
            "easetype", "linear",
            "onupdate", "PrevSlideAlphaUpdate", "onupdatecallback", gameObject,
            "oncomplete", "SlideLeaveEnd", "oncompletecallback", gameObject
        ));
    }

    public void PanelAnimate()
    {
        // The chain stops for GOODLUCK and for any value with no slide, so such a slide gets no
        // fade-in, objectives or briefing.
        if ( (int)currentSlide >= slides.Length || currentSlide == SlideType.GOODLUCK )
        {
            return;
        }

        CanvasGroup newSlide = slides[ (int)currentSlide ];
        newSlide.gameObject.SetActive( true );
        newSlide.alpha = 0;

        Vector2 oldPanelSize = panel.GetComponent<RectTransform>().sizeDelta;
        Vector2 targetPanelSize = newSlide.GetComponent<RectTransform>().sizeDelta;

        // Welcome has no earlier size to animate from, so the panel snaps to the slide's size and
        // fades in while PanelAnimateFinished starts at once.
        if ( currentSlide == SlideType.WELCOME )
        {
            panel.gameObject.SetActive( true );
            panel.alpha = 0;
            panel.GetComponent<RectTransform>().sizeDelta = targetPanelSize;

            iTween.ValueTo( gameObject, iTween.Hash( 
                "from", 0, 
                "to", 1, 
                "time", animateTime,
                "easetype", "linear",
                "onupdate", "PanelAlphaUpdate", "onupdatetarget", gameObject
            ));

            PanelAnimateFinished();
        }
        else
        {
            // Width and height tween separately, and when the width changes by more than 25 the
            // height waits half of animateTime. For example, going from 400 to 600 wide delays the
            // height by 0.15 s, so it ends at 0.45 s and then calls PanelAnimateFinished.
            iTween.ValueTo( gameObject, iTween.Hash( 
                "from", oldPanelSize.x, 
                "to", targetPanelSize.x, 
                "time", animateTime,
                "easetype", "linear",
                "onupdate", "PanelXUpdate", "onupdatecallback", gameObject
            ));

            iTween.ValueTo( gameObject, iTween.Hash( 
                "from", oldPanelSize.y, 
                "to", targetPanelSize.y, 
                "time", animateTime,
                "easetype", "linear",
                "delay", Mathf.Abs( targetPanelSize.x - oldPanelSize.x ) > 25 ? animateTime / 2 : 0,
                "onupdate", "PanelYUpdate", "onupdatecallback", gameObject,
                "oncomplete", "PanelAnimateFinished", "oncompletetarget", gameObject
            ));
        }
    }

    public void PanelAnimateFinished()
    {
        iTween.ValueTo( gameObject, iTween.Hash( 
            "from", 0, 
            "to", 1, 
            "time", animateTime,
            "easetype", "linear",
            "onupdate", "CurrentSlideAlphaUpdate", "onupdatecallback", gameObject,
            "oncomplete", "SlideEnterEnd", "oncompletecallback", gameObject
        ));

        // Every slide except WELCOME dims the game behind it.
        if ( currentSlide != SlideType.WELCOME )
        {
            FadeEnter();
        }

        // A fresh counter for each slide keeps ticks from the previous slide from carrying over.
        objectives = new int[1];
        GetToggles();

        // Init
        switch ( currentSlide )
        {
            case SlideType.WELCOME:
            break;

            case SlideType.SHOOTING:
                MenuControl.sharedMenu.GetMenu( "Game" ).GetComponent<GameMenu>().ShowControls();
                break;

            case SlideType.WRIST:
                break;

            case SlideType.SCORING:
                MenuControl.sharedMenu.GetMenu( "Game" ).GetComponent<GameMenu>().ShowScore();
                break;

            // The goalie-through-moving slides set control.currentSet to 3, 6, 9, 12, 15 and 18 in
            // turn.
            case SlideType.GOALIE1:
                control.currentSet = 3;
                break;

            case SlideType.GOALIE2:
                control.currentSet = 6;
                break;

            case SlideType.ORDERED:
                control.currentSet = 9;
                break;

            case SlideType.REINFORCED:
                control.currentSet = 12;
                break;

            case SlideType.HAZARD:
                control.currentSet = 15;
                break;

            case SlideType.MOVING:
                // Reaching MOVING straight from WELCOME leaves currentSet unchanged.
                if ( prevSlide != SlideType.WELCOME )
                {
                    control.currentSet = 18;
                }
                break;

            case SlideType.TEST:
                control.roundSetup = false;
                break;
            
            case SlideType.FAIL:
            break;
        }
    }

    /// <summary>
    /// Runs once a slide has faded in. WELCOME starts the auto-advance timer with currentTime at 5,
    /// SHOOTING begins a round, and TEST shows the round display and hides the pause button. Every
    /// slide except WELCOME then opens the briefing.
    /// </summary>
    public void SlideEnterEnd()
    {
        switch ( currentSlide )
        {
            case SlideType.WELCOME:
                slideTimer.currentTime = 5;
                slideTimer.Start();
                break;

            case SlideType.SHOOTING:
                control.RoundBegin();
                break;

            case SlideType.TEST:
                MenuControl.sharedMenu.GetMenu( "Game" ).GetComponent<GameMenu>().ShowRound();
                pauseButton.gameObject.SetActive( false );
                break;
        }

        if ( currentSlide != SlideType.WELCOME )
        {
            ShowBriefing();
        }
    }

    public void SlideLeaveEnd()
    {
        if ( prevSlide != SlideType.NONE && (int)prevSlide < slides.Length )
        {
            slides[ (int)prevSlide ].gameObject.SetActive( false );
        }

        PanelAnimate();
    }

    /// <summary>
    /// Reports are dropped while the advance timer runs or when they name a slide other than the
    /// current one, so late events cannot tick the wrong list. When ObjectivesComplete turns true,
    /// the timer is set to 1 and started, and Update advances once it completes.
    /// </summary>
    public void CompleteObjective( SlideType type, int objectiveIndex = 0, int objectiveValue = -1 )
    {
        if ( slideTimer.running || type != currentSlide )
        {
            return;
        }

        switch ( type )
        {
            
            case SlideType.SHOOTING:
            case SlideType.WRIST:
                // Toggles are ticked in list order whichever objective was met.
                objectiveToggles[ objectives[0] ].isOn = true;
                objectives[0]++;

                if ( ObjectivesComplete() )
                {
                    slideTimer.time = 1;
                    slideTimer.Start();
                }
                break;

            case SlideType.SCORING:
                // SCORING ticks toggles by index instead. Objective 0 needs a value of at least 15
                // and objective 1 at least 2, so reporting (SCORING, 1, 3) ticks the second
                // toggle.
                if ( objectiveIndex == 0 && objectiveValue >= 15 )
                {
                    objectiveToggles[ 0 ].isOn = true;
                }

                if ( objectiveIndex == 1 && objectiveValue >= 2 )
                {
                    objectiveToggles[ 1 ].isOn = true;
                }

                //Check if objectives are complete
                if ( ObjectivesComplete() )
                {
                    slideTimer.time = 1;
                    slideTimer.Start();
                }
                break;

            case SlideType.GOALIE1:
            case SlideType.GOALIE2:
            case SlideType.ORDERED:
            case SlideType.REINFORCED:
            case SlideType.HAZARD:
            case SlideType.MOVING:
                objectiveToggles[ objectives[0] ].isOn = true;
                objectives[0]++;

                if ( ObjectivesComplete() )
                {
                    slideTimer.time = 1;
                    slideTimer.Start();
                }
                break;

            case SlideType.TEST:
                objectiveToggles[ objectives[0] ].isOn = true;
                objectives[0]++;

                if ( ObjectivesComplete() )
                {
                    slideTimer.time = 1;
                    slideTimer.Start();
                }
                break;

            case SlideType.GOODLUCK:
                break;
        }
    }

    /// <summary>
    /// Returns false while no slide has loaded toggles; an empty toggle array counts as complete.
    /// </summary>
    public bool ObjectivesComplete()
    {
        if ( objectiveToggles == null )
        {
            return false;
        }

        bool complete = true;
        foreach ( Toggle objective in objectiveToggles )
        {
            if ( !objective.isOn )
            {
                complete = false;
                break;
            }
        }

        return complete;
    }

    /// <summary>
    /// Slides with no Objectives child return early. Otherwise the first Button under the slide
    /// stays locked until ShowBriefing, every toggle is cleared, and the list stays hidden until
    /// ShowObjectives.
    /// </summary>
    public void GetToggles()
    {
        objectivesTransform = slides[(int)currentSlide].transform.Find( "Objectives" );
        if ( !objectivesTransform )
        {
            return;
        }
        objectivesButton = slides[ (int)currentSlide ].GetComponentInChildren<Button>();
        objectivesButton.interactable = false;
        objectiveToggles = objectivesTransform.GetComponentsInChildren<Toggle>();

        foreach ( Toggle toggle in objectiveToggles )
        {
            toggle.isOn = false;
        }
        objectivesTransform.gameObject.SetActive( false );
    }

    /// <summary>
    /// Pauses the player and blocks input to the Game menu while the briefing is shown. Game time
    /// freezes only when useTime is set or the slide is TEST, and TEST also loads the trial round.
    /// </summary>
    public void ShowBriefing()
    {
        if ( quiting )
        {
            return;
        }

        control.player.Pause();
        if ( useTime || currentSlide == SlideType.TEST )
        {
            Time.timeScale = 0;
        }
        objectivesButton.interactable = true;
        MenuControl.sharedMenu.GetMenu( "Game" ).GetComponent<CanvasGroup>().interactable = false;

        if ( currentSlide == SlideType.TEST )
        {
            LoadTest();
        }
    }

    /// <summary>
    /// Counterpart of ShowBriefing: it lifts the overlay, swaps the button for the objective list,
    /// and restores the player, time scale and Game menu input.
    /// </summary>
    public void ShowObjectives()
    {
        FadeLeave();

        objectivesButton.gameObject.SetActive( false );
        objectivesTransform.gameObject.SetActive( true );
        control.player.Resume();
        if ( useTime || currentSlide == SlideType.TEST )
        {
            Time.timeScale = 1;
        }
        MenuControl.sharedMenu.GetMenu( "Game" ).GetComponent<CanvasGroup>().interactable = true;

        if ( currentSlide == SlideType.TEST )
        {
            RunTest();
        }
    }

    /// <summary>
    /// Writes Mode and Round to PlayerPrefs, then loads the game and sets the round time to
    /// Control.ROUND_TIME.
    /// </summary>
    public void LoadTest()
    {
        PlayerPrefs.SetString( "Mode", "TutorialTest" );
        PlayerPrefs.SetString( "Round", "trial_01" );
        control.LoadGame();
        control.SetRoundTime( Control.ROUND_TIME );
    }

    public void RunTest()
    {
    }

    /// <summary>
    /// Keeps the results and ticks the next TEST toggle.
    /// </summary>
    public void ScoreTest( int score, int accuracy )
    {
        testScore = score;
        testAccuracy = accuracy;
        CompleteObjective( SlideType.TEST );
    }

    public void Fail()
    {
        GoToSlide( SlideType.FAIL );
    }

    /// <summary>
    /// Setting quiting blocks further briefings. Time scale is reset because a briefing may have
    /// left it at 0. The Tutorial scene is then reloaded through the Loading menu with Mode set to
    /// Tutorial.
    /// </summary>
    public void RestartTutorial()
    {
        quiting = true;
        control.player.Resume();
        Time.timeScale = 1;

        PlayerPrefs.SetString( "Mode", "Tutorial" );

        MenuControl.sharedMenu.GetMenu( "Loading" ).GetComponent<LoadingMenu>().Load( "Tutorial" );
        MenuControl.sharedMenu.GoToMenu( "Loading" );
    }

    /// <summary>
    /// Same cleanup as RestartTutorial, except that it loads Main and leaves Mode unchanged.
    /// </summary>
    public void ExitTutorial()
    {
        quiting = true;
        control.player.Resume();
        Time.timeScale = 1;
        MenuControl.sharedMenu.GetMenu( "Loading" ).GetComponent<LoadingMenu>().Load( "Main" );
        MenuControl.sharedMenu.GoToMenu( "Loading" );
    }

    /// <summary>
    /// Dims the game with a black overlay that goes from alpha 0 to 0.275 over half of animateTime.
    /// FadeLeave reverses this and then deactivates the image.
    /// </summary>
    public void FadeEnter()
    {
        fadeImage.color = new Color( 0, 0, 0, 0 );
        fadeImage.gameObject.SetActive( true );
        iTween.ValueTo( gameObject, iTween.Hash(
            "from", 0,
            "to", 0.275,
            "time", animateTime / 2,
            "easetype", "linear",
            "onupdate", "FadeUpdateAlpha", "onupdatecallback", gameObject
        ));
    }

    public void FadeLeave()
    {
        iTween.ValueTo( gameObject, iTween.Hash(
            "from", 0.275,
            "to", 0,
            "time", animateTime / 2,
            "easetype", "linear",
            "onupdate", "FadeUpdateAlpha", "onupdatecallback", gameObject,
            "oncomplete", "FadeLeaveEnd", "oncompletecallback", gameObject
        ));
    }

    public void FadeLeaveEnd()
    {
        fadeImage.gameObject.SetActive( false );
    }

    public void FadeUpdateAlpha( float value )
    {
        fadeImage.color = new Color( 0, 0, 0, value );
    }
}

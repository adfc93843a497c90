/*
 * In-game HUD with three canvas groups (controls, score and round) that fade in one at a time.
 * Each Show method activates its group and runs a 0.2-second linear iTween value from 0 to 1, and
 * the update callback named in that call sets the group's alpha. The Enter and Leave overrides
 * only defer to Menu.
 */
using UnityEngine;

public class GameMenu : Menu{
    public CanvasGroup controls;
    public CanvasGroup score;
    public CanvasGroup round;

    private Joystick _joystick;
    /// <summary>
    /// Found by a scene search on first access and cached; it searches again while the cache is
    /// null.
    /// </summary>
    public Joystick joystick {
        get {
            if (_joystick == null) {
                _joystick = FindObjectOfType<Joystick>();
            }
            return _joystick;
        }
    }

    // Use this for initialization
    void Start() {
        // Only score and round start hidden; controls keep their scene state until HideEverything
        // or ShowControls.
        HideInfo();
    }

    // Update is called once per frame
    void Update() {

    }

    public override void Enter() {
        base.Enter();
    }

    public override void EnterEnd() {
        base.EnterEnd();
    }

    public override void Leave() {
        base.Leave();
    }

    public override void LeaveEnd() {
        base.LeaveEnd();
    }

    public void HideEverything() {
        controls.gameObject.SetActive(false);
        controls.alpha = 0;

        score.gameObject.SetActive(false);
        score.alpha = 0;

        round.gameObject.SetActive(false);
        round.alpha = 0;
    }

    public void HideInfo() {
        score.gameObject.SetActive(false);
        score.alpha = 0;

        round.gameObject.SetActive(false);
        round.alpha = 0;
    }

    public void ShowControls() {
        controls.gameObject.SetActive(true);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "easetype", "linear", "onupdate", "ControlsAlphaUpdate", "onupdatecallback", gameObject));
    }

    public void ControlsAlphaUpdate(float value) {
        controls.alpha = value;
    }

    public void ShowScore() {
        score.gameObject.SetActive(true);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "easetype", "linear", "onupdate", "ScoreAlphaUpdate", "onupdatecallback", gameObject));
    }

    public void ScoreAlphaUpdate(float value) {
        score.alpha = value;
    }

    public void ShowRound() {
        round.gameObject.SetActive(true);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "easetype", "linear", "onupdate", "RoundAlphaUpdate", "onupdatecallback", gameObject));
    }

    public void RoundAlphaUpdate(float value) {
        round.alpha = value;
    }
}

/*
 * Polls in the background for match updates. Each frame advances checkTimer by the frame time, and
 * when it completes a PullInfo coroutine from FriendControl is started. The outcome comes back
 * through CheckResult or CheckFail, which restart the timer, refresh an open FriendsMenu and push
 * any changes to the notification bar. Pause stops the timer, and while paused any returned result
 * is dropped. Resume runs a check immediately and restarts the timer.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Threading;

public class InfoControl : MonoBehaviour {

	private static InfoControl _sharedInfo = null;
    public static InfoControl sharedInfo
    {
        get{
            // The scene is searched once and the result is cached; if no instance exists, the
            // field stays null and each access searches again.
            if(_sharedInfo == null)
            {
                _sharedInfo = FindObjectOfType<InfoControl>();
            }
            return _sharedInfo;
        }
    }
	Timer checkTimer = new Timer(30, false);
    bool paused;
    bool checking;
    public NotificationBar notifications;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if(checkTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE)
            CheckForInfo(false);
	}

    //Call PullInfo routine 
    public void CheckForInfo(bool load = false)
    {
        if(LiteUpgrade.lite) return;
        checking = true;
        // The coroutine is expected to finish by calling CheckResult or CheckFail, which clear
        // checking again.
        StartCoroutine(FriendControl.sharedControl.PullInfo(load));
    }

    public void CheckFail()
    {
        checking = false;
        // Paused results skip the timer restart, so polling only resumes through Resume.
        if(paused) return;
        checkTimer.Start();
        if(MenuControl.sharedMenu.currentMenu is VsMenu)
        {
            VsMenu vsMenu = (MenuControl.sharedMenu.currentMenu as VsMenu);
            vsMenu.GetComponentInChildren<FriendsMenu>().MatchesFailed();
        }
    }
    public void CheckResult(ArrayList changes, bool clear)
    {
        checking = false;
        if(paused) return;
        checkTimer.Start();
        if(MenuControl.sharedMenu.currentMenu is VsMenu)
        {
            VsMenu vsMenu = (MenuControl.sharedMenu.currentMenu as VsMenu);
            // The list reloads when there are changes or when a clear was requested.
            vsMenu.GetComponentInChildren<FriendsMenu>().MatchesLoaded(changes.Count > 0 || clear);
            
            
            
        }
        if(changes.Count == 0) return;
        notifications.PushNotifications(changes);
    }

    public void Pause()
    {
        checkTimer.Stop();
        paused = true;
    }
    public void Resume()
    {
        CheckForInfo(false);
        // Stop followed by Start restarts the countdown from the beginning.
        checkTimer.Stop();
        checkTimer.Start();
        paused = false;
    }
}

/*
 * Hub screen that shows the sidebar and notifications on entry and routes its buttons to Arcade or
 * Trial rounds, Versus, or the store. In lite mode the Versus label turns red, the full-game
 * button appears and Versus opens an upgrade prompt instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : Menu {

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void Enter ()
	{
		base.Enter ();

		MenuControl.sharedMenu.ShowSidebar ();
		MenuControl.sharedMenu.ShowNotifications ();

        if(LiteUpgrade.lite){
            transform.Find("Versus").GetComponentInChildren<Text>().color = Color.red;
        }
        transform.Find("FullGame").gameObject.SetActive(LiteUpgrade.lite);
	}

	public override void EnterEnd ()
	{
		base.EnterEnd ();
	}

	public override void Leave ()
	{
		base.Leave ();
	}

	public override void LeaveEnd ()
	{
		base.LeaveEnd ();
	}

    public void GoToArcade()
    {
        // The same RoundsMenu serves both modes; roundType must be set before GoToMenu so the menu
        // enters in the right mode.
        RoundsMenu roundsMenu = MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>();
        roundsMenu.roundType = "Arcade";
        MenuControl.sharedMenu.GoToMenu(roundsMenu);
    }

    public void GoToTrials()
    {
        RoundsMenu roundsMenu = MenuControl.sharedMenu.GetMenu("Rounds").GetComponent<RoundsMenu>();
        roundsMenu.roundType = "Trial";
        MenuControl.sharedMenu.GoToMenu(roundsMenu);
    }

    public void GoToVs()
    {
        if (LiteUpgrade.lite)
        {
            LiteUpgrade.Prompt();
        }
        else
        {
            GoToMenu("Vs");
        }
    }

    public void FullGame()
    {
        LiteUpgrade.OpenStore();
    }

}

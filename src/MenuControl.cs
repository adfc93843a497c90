/*
 * Keeps one menu controller alive across scene loads, switches the visible menu, and stacks
 * overlay menus above it. Start picks which scene to load from the active scene name and the
 * "Mode" pref, then enters the loading menu, which is this object's first child. LoadMenus fills
 * the menus array that GetMenu searches, so it has to run before any lookup by name. GoToMenu and
 * SwitchMenu first close every overlay, then leave the current menu and enter the next one.
 * OverlayMenu pushes a menu onto overlays and locks whatever is below it; CloseOverlay pops the
 * top one and unlocks the one beneath.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuControl : MonoBehaviour {

	Menu[] menus;
	
	Menu _currentMenu;
	Menu _prevMenu;
	LoadingMenu _loadingMenu;

	/// <summary>
	/// When this timer completes in Update, the current menu's Enter is called again.
	/// </summary>
	Timer enterDelayTimer = new Timer(1, false);

	/// <summary>
	/// Used as a stack of Menu objects, with the topmost overlay last; the getters cast each
	/// element to Menu.
	/// </summary>
	ArrayList _overlays = new ArrayList();


	static MenuControl _sharedMenu = null;
	public static MenuControl sharedMenu {
		get {
			if (_sharedMenu == null){
				// The lookup runs on first access only, and the result is cached in _sharedMenu.
				_sharedMenu = FindObjectOfType<MenuControl>();
			}
			return _sharedMenu;
		}
	}

	// Properties
	public Menu currentMenu {
		get {
			return _currentMenu;
		}
		set {
			_currentMenu = value;
		}
	}
	public Menu prevMenu {
		get {
			return _prevMenu;
		}
		set {
			_prevMenu = value;
		}
	}
	public LoadingMenu loadingMenu {
		get {
			if (!_loadingMenu){
				// The loading menu must be child 0 of this object; LoadMenus moves it away only
				// briefly and returns it.
				_loadingMenu = transform.GetChild(0).GetComponent<LoadingMenu>();
			}
			return _loadingMenu;
		}
		set {
			_loadingMenu = value;
		}
	}

	public ArrayList overlays {
		get {
			return _overlays;
		}
		set {
			_overlays = value;
		}
	}

	// Use this for initialization
	void Start () {
		// This object survives scene loads, so a controller placed in a newly loaded scene finds
		// the kept one here and removes itself.
		if (_sharedMenu != null && _sharedMenu != this){
			Destroy(gameObject);
			return;
		}

		LoadingMenu loadingMenu = transform.GetChild(0).GetComponent<LoadingMenu>();
		loadingMenu.overrideFade = 0;

		// The "Menu" scene loads "Boot". Any other scene loads "TutorialTest" in Tutorial mode and
		// "Test" otherwise.
		if (SceneManager.GetActiveScene().name == "Menu"){
			loadingMenu.Load("Boot");
		} else if (PlayerPrefs.GetString("Mode") == "Tutorial") {
			loadingMenu.Load("TutorialTest");
		} else {
			loadingMenu.Load("Test");
		}
		GoToMenu(loadingMenu);

		DontDestroyOnLoad(gameObject);

	}
	
	// Update is called once per frame
	void Update () {
		if (enterDelayTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE){
			currentMenu.Enter();
		}
	}

	public void TransferLoadingMenu(){
	}

	public void LoadMenus(){
		menus = null;

		// The loading menu is moved under "Menus" so the search below includes it. Inactive menus
		// are found too because of the true argument.
		Transform menusTransform = GameObject.Find ("Menus").transform;
		Transform loadingMenu = null;
		if (transform.childCount > 0){
			loadingMenu = transform.GetChild(0);
			loadingMenu.SetParent(menusTransform);
		}
		menus = menusTransform.GetComponentsInChildren<Menu>(true);

		foreach (Menu menu in menus){
			// Every menu except "Loading" starts hidden, so the loading screen stays up.
			if (menu.name != "Loading"){
				menu.gameObject.SetActive(false);
			}
		}
		
		if (loadingMenu != null){
			loadingMenu.SetParent(transform);
		}
	}

	public Menu GetMenu(string menuName){
		Menu foundMenu = null;
		// This is a linear search by GameObject name, and entries whose objects were destroyed are
		// skipped. The first match wins.
		foreach (Menu menu in menus){
			if (!menu){
				continue;
			}
			if (menu.gameObject.name == menuName){	
				foundMenu = menu;
				break;
			}
		}

		if (foundMenu){
			return foundMenu;
		}
		
		// An empty name returns null without logging. For example, GoToMenu(string.Empty) leaves
		// the current menu and enters nothing.
		if (menuName != string.Empty){
			Debug.Log("Could not find menu: " + menuName);
		}

		return null;
	}

	public Menu GetOverlay(string overlayName){
		Menu foundMenu = null;
		foreach (Menu menu in overlays){
			if (!menu){
				continue;
			}
			if (menu.gameObject.name == overlayName){
				foundMenu = menu;
				break;
			}
		}

		if (foundMenu){
			return foundMenu;
		}
		
		if (overlayName != string.Empty){
			Debug.Log("Could not find menu: " + overlayName);
		}

		return null;
	}

	public Menu GoToMenuFromButton(string name){
		return GoToMenu(name);
	}

	public Menu GoToMenu(string name){
		return GoToMenu(GetMenu(name));
	}
	public Menu GoToMenu(Menu nextMenu){
		while (overlays.Count > 0){
			CloseOverlay();
		}
		// When the loading menu comes next, the current menu is not left and prevMenu keeps its
		// value, so the loading screen shows over it.
		if (currentMenu && nextMenu != loadingMenu){
			currentMenu.Leave();	
			prevMenu = currentMenu;
		}
		if (nextMenu){
			currentMenu = nextMenu;
			currentMenu.Enter();
		}

		return nextMenu;
	}

	public Menu SwitchMenu(string menuName){
		return SwitchMenu(GetMenu(menuName));
	}

	/// <summary>
	/// Works like GoToMenu but forces both menus to switch with no fade and no transition. It also
	/// records prevMenu even when moving to the loading menu.
	/// </summary>
	public Menu SwitchMenu(Menu nextMenu){
		while (overlays.Count > 0){
			CloseOverlay();
		}
		if (currentMenu && nextMenu != loadingMenu){
			currentMenu.overrideFade = 0;
			currentMenu.overrideType = Menu.TransitionType.NONE;
			currentMenu.Leave();	
		}
		prevMenu = currentMenu;
		if (nextMenu){
			currentMenu = nextMenu;
			currentMenu.overrideFade = 0;
			currentMenu.overrideType = Menu.TransitionType.NONE;
			currentMenu.Enter();
		}

		return nextMenu;
	}

	public Menu OverlayMenu(string menuName){
		return OverlayMenu(GetMenu(menuName));
	}

	public Menu OverlayMenu(Menu menu){
		menu.Enter();
		// Only the layer directly beneath is locked. For example, with menu A open, overlaying B
		// and then C locks A and then B; closing C unlocks B.
		if (overlays.Count > 0){
			((Menu)overlays[overlays.Count-1]).group.interactable = false;
		} else {
			currentMenu.group.interactable = false;		
		}
		overlays.Add(menu);
		// It becomes the last sibling so that UI drawing order puts it on top.
		menu.transform.SetAsLastSibling();
		return menu;
	}
	public void CloseOverlay(){
		if (overlays.Count > 0){
			Menu lastOverlay = (Menu)overlays[overlays.Count-1];
			lastOverlay.Leave();
			overlays.RemoveAt(overlays.Count-1);
			if (overlays.Count > 0){
				Menu previousOverlay = (Menu)overlays[overlays.Count-1];
				previousOverlay.group.interactable = true;
			} else if (currentMenu){
				currentMenu.group.interactable = true;					
			}
		}
	}

	public void GoBack(){
		if (prevMenu != null){
			// GoToMenu sets prevMenu to the menu being left, so with current A and prev B, two
			// GoBack calls switch to B and then back to A.
			GoToMenu(prevMenu);
		}
	}

	public void ShowSidebar(){
		Menu sidebar = GetMenu("SideBar");
		sidebar.Enter();
	}

	public void HideSidebar(){
		Menu sidebar = GetMenu("SideBar");
		sidebar.Leave();
	}

	public void ShowNotifications(){
		Menu nBar = GetMenu("NotificationBar");
		nBar.Enter();
		ResumeNotifications();
	}

	public void StopNotifications(){
		Menu nBar = GetMenu("NotificationBar");
		nBar.Leave();
		PauseNotifications();
	}

	public void PauseNotifications(){
		InfoControl.sharedInfo.Pause();
	}

	public void ResumeNotifications(){
		InfoControl.sharedInfo.Resume();
	}

}

/*
 * Drives a scrolling list of leaderboard or friend rows, plus an options panel that switches
 * between a toggle group and a button group. A caller brackets a fetch with LoadingStart and
 * LoadingEnd, then fills the list through PopulateWithLeaders or PopulateWithFriends, which reuse
 * row objects, stack them and set the scroll. ScrollInit marks the data as loaded and fades the
 * rows in, unless Initialize was given a hold; in that case ReleaseHold shows them later. Error
 * text, group swaps and the options panel each animate through iTween value tweens that call back
 * into this object by method name, so those methods must keep their names. Toggle changes are
 * saved in PlayerPrefs and passed on as a reload to whichever menu is current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PlayerList : MonoBehaviour {
	public GameObject	leaderRef;
	public GameObject	friendRef;
	public GameObject	content;
	
	public LoadingBar	loadingBar;
	public Text			errorText;
	
	/// <summary>
	/// The message being shown or waiting to be shown. ChangeError copies it into errorText after
	/// the fade-out, so during that tween it can differ from errorText.text.
	/// </summary>
	private string		errorMessage;
	
	public CanvasGroup	buttons;
	public CanvasGroup	toggles;
	
	/// <summary>
	/// The group fading in. prevGroup is the one fading out: ChangeUpdate cross-fades the two, and
	/// ChangeEnd deactivates prevGroup.
	/// </summary>
	private CanvasGroup	currentGroup;
	private CanvasGroup	prevGroup;
	
	/// <summary>
	/// True while a group cross-fade runs; ToggleTop and ToggleFriends ignore input during that
	/// time.
	/// </summary>
	private bool		changing = false;
	/// <summary>
	/// Set by Reload so that ShowNothing leaves the disabled group on screen. ShowButtons and
	/// ShowToggles clear it.
	/// </summary>
	private bool		reloading = false;
	
	ArrayList	_entries = new ArrayList();
	public ArrayList entries {
		get { return _entries; }
		set { _entries = value; }
	}
	
	/// <summary>
	/// While true, PurgeList only disables the groups rather than fading them out. Populate and
	/// LoadingEnd clear it.
	/// </summary>
	private bool _switching = false;
	public bool switching {
		get { return _switching; }
		set { _switching = value; }
	}
	
	/// <summary>
	/// Extra empty rows added to the content height in UpdateContentSize.
	/// </summary>
	private int _pad = 0;
	public int pad {
		get { return _pad; }
		set { _pad = value; }
	}
	
	public RectTransform	optionsRect;
	public RectTransform	entriesRect;
	
	public Image			arrowButton;
	
	private bool			hideOptions = false;
	/// <summary>
	/// Set by InitOptions and cleared by Uninitialize. ShowButtons and ShowToggles call InitOptions
	/// first while it is false.
	/// </summary>
	private bool			initialized = false;
	
	/// <summary>
	/// hold delays the fade-in, loaded is set by ScrollInit, and shown is set by FadeIn.
	/// ReleaseHold fades in only when the data is loaded and not yet shown.
	/// </summary>
	private bool			hold = false;
	private bool			loaded = false;
	private bool			shown = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Collapses the options without animation and resets the load state. With a hold, rows stay at
	/// the alpha 0 that Populate gives them until ReleaseHold.
	/// </summary>
	public void Initialize(bool _hold = false) {
		CloseOptions(false);
		
		hold = _hold;
		loaded = false;
		shown = false;
	}
	
	public void Uninitialize() {
		PurgeList();
		
		if (toggles) { toggles.gameObject.SetActive(false); }
		if (buttons) { buttons.gameObject.SetActive(false); }
		
		currentGroup = null;
		prevGroup = null;
		
		initialized = false;
	}
	
	public void ReleaseHold() {
		hold = false;
		
		if (loaded && !shown) {
			FadeIn();
		}
	}
	
	public void LoadingStart() {
		PurgeList();
		loadingBar.Initialize();
	}
	
	public void LoadingEnd() {
		switching = false;
		loadingBar.Complete(0f);
	}
	
	public void UpdateError(string message) {
		// Skips a repeat of the same message once it is fully visible. An empty message always
		// passes, so clearing still runs.
		if (errorText.text == message || errorMessage == message) {
			if (message != string.Empty && errorText.GetComponent<CanvasGroup>().alpha == 1) { return; }
		}
		
		errorMessage = message;
		
		// A non-empty error on the ResultMenu brings up the buttons; every other case shows the
		// toggles.
		if (errorMessage != string.Empty && MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ShowButtons();
		} else {
			ShowToggles();
		}
		
		// When nothing is shown yet, or the error is being cleared, the text swaps at once.
		// Otherwise the old text fades out over 0.25 s and ChangeError runs on completion.
		if (errorText.text == string.Empty || errorMessage == string.Empty) {
			ChangeError();
		} else {
			iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.25f, "onupdate", "AlphaUpdateError", "onupdatecallback", gameObject, "oncomplete", "ChangeError", "oncompletecallback", gameObject));
		}
	}
	
	public void ChangeError() {
		errorText.text = errorMessage;
		errorText.GetComponent<CanvasGroup>().alpha = 0;
		
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", "AlphaUpdateError", "onupdatecallback", gameObject));
	}
	
	public void AlphaUpdateError(float value) {
		errorText.GetComponent<CanvasGroup>().alpha = value;
	}
	
	public void PurgeList() {
		// Does nothing when the list is already empty and no error is shown, so repeated calls
		// don't restart the loading bar's end or a group change.
		if (entries.Count > 0 || errorText.text != string.Empty) {
			loadingBar.CompleteEnd();
			
			// The loop stops once it has destroyed as many children as there were at the start.
			int i = content.transform.childCount;
			
			foreach(Transform child in content.transform) {
				Destroy(child.gameObject);
				i -= 1;
				if (i <= 0) { break; }
			}
			
			entries.Clear();
			
			errorText.text = errorMessage = string.Empty;
			
			// Stops every tween on this object: row, error, group and options fades.
			iTween.Stop(gameObject);
			
			if (!switching) {
				ShowNothing();
			} else {
				DisableGroups();
			}
		}
	}
	
	public void PopulateWithLeaders(LeaderData[] leaderData, int playerRank) {
		Populate(leaderData, leaderRef);
		
		float scrollPos = 1;
		string playerName = PlayerPrefs.GetString("Name");
		
		for (int i = 0; i < leaderData.Length; i++) {
			// A row matches on either the rank or the saved name. data[i] sits in entries[i]
			// because Populate fills them in that order. If several rows match, the last one sets
			// scrollPos.
			if (leaderData[i].rank == playerRank || leaderData[i].name == playerName) {
				Leader leader = entries[i] as Leader;
				leader.HighlightPlayer();
				
				// Keeps the player's row about three rows below the top of the view. Example:
				// player at index 10 of 26 entries gives scrollRows 7, 7/20 = 0.35, so scrollPos is 0.65;
				// rows 0 to 3 give scrollRows 0 and scrollPos 1, the top.
				float scrollRows = Mathf.Clamp(i - 3, 0, float.PositiveInfinity);
				// ScrollRect's vertical position runs from 1 at the top to 0 at the bottom, hence
				// 1 minus the fraction. With six or fewer entries the divisor is zero or negative,
				// and the clamp takes the result to 0 or 1; scrollRows 0 is not divided, as 0/0 is NaN.
				scrollPos = 1 - Mathf.Clamp(scrollRows == 0 ? 0 : scrollRows / (entries.Count - 6), 0, 1);
			}
			
			// The friend highlight is separate from the player highlight, so one row can get both.
			if (RecordManager.sharedRecordManager.NameIsFriend(leaderData[i].name) || RecordManager.sharedRecordManager.MatchExists(leaderData[i].name)) {
				Leader leader = entries[i] as Leader;
				leader.HighlightFriend();
			}
		}
		
		ScrollInit(scrollPos);
		ShowToggles();
	}
	
	public void PopulateWithFriends(FriendData[] friendData) {
		Populate(friendData, friendRef);
		ScrollInit(1);
	}
	
	public void Populate(EntryData[] data, GameObject entryRef) {
		InitOptions(true);
		
		switching = false;
		
		// New rows are made only for the shortfall; existing row objects are reused for the first
		// data.Length items.
		while (entries.Count < data.Length) {
			entries.Add(Instantiate(entryRef).GetComponent<ListEntry>());
		}
		
		for (int i = 0; i < data.Length; i++) {
			ListEntry entry = entries[i] as ListEntry;
			
			if (entry) {
				entry.rect.SetParent(content.transform);
				entry.Initialize(data[i]);
				
				entry.transform.localScale = Vector3.one;
				
				// Rows start transparent; FadeIn's AlphaUpdate raises them together.
				entry.group.alpha = 0;
			}
		}
		
		UpdatePlacement();
	}
	
	public void UpdatePlacement(bool animate = false) {
		float height = 0;
		
		for (int i = 0; i < entries.Count; i++) {
			ListEntry entry = entries[i] as ListEntry;
			
			if (entry) {
				// Every row is stacked by the first row's height. For example, with a height of
				// 50, index 3 goes to y -150.
				if (i == 0) {
					height = entry.GetComponent<RectTransform>().sizeDelta.y;
				}
				
				Vector2 newPos = new Vector2(0, -height * i);
				
				if (animate) {
					entry.AnimateTo(newPos);
				} else {
					entry.SetPosition(newPos);
				}
			}
		}
		
		// With no entries the height stays 0, and UpdateContentSize returns early.
		UpdateContentSize(height);
	} 
	
	public void UpdateContentSize(float entryHeight = -1, float stretch = 0) {
		if (entries.Count == 0) { return; }
		
		// The value -1 means the first row's height is measured.
		if (entryHeight == -1) {
			entryHeight = ((ListEntry)entries[0]).GetComponent<RectTransform>().sizeDelta.y;
		}
		
		int rows = entries.Count;
		rows += pad;
		// For example, 10 rows with pad 2, height 50 and stretch 0 give a content height of 600.
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, entryHeight * rows + stretch);
	}
	
	public void RemoveEntries(ArrayList toRemove) {
		for (int i = 0; i < toRemove.Count; i++) {
			ListEntry entry = toRemove[i] as ListEntry;
			
			if (entry) {
				// The row leaves the list first and then runs its own removal. The animated
				// placement that follows slides the remaining rows up to close the gap.
				entries.Remove(entry);
				entry.Remove();
			}
		}
		
		UpdatePlacement(true);
	}
	
	public void AlphaUpdate(float value) {
		foreach (ListEntry entry in entries) {
			entry.group.alpha = value;
		}
	}
	
	public void ScrollInit(float value) {
		// Finds the child named "Entries" by name. A y value of 1 is the top of the view.
		transform.Find("Entries").GetComponent<ScrollRect>().normalizedPosition = new Vector2(0, value);
		
		loaded = true;
		
		if (!hold) {
			FadeIn();
		}
	}
	
	public void FadeIn() {
		shown = true;
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "onupdate", "AlphaUpdate", "onupdatecallback", gameObject));
	}
	
	public void DisableGroups() {
		if (toggles) { toggles.interactable = false; }
		if (buttons) { buttons.interactable = false; }
	}
	
	public void ChangeGroup(CanvasGroup group) {
		// Picking the current group again only re-enables it, with no fade. Passing null while the
		// current group is already null still runs the tween.
		if (group == currentGroup && group != null) {
			group.interactable = true;
			return;
		}
		
		prevGroup = currentGroup;
		
		// The old group loses interactivity at once, so it can't be clicked while it fades.
		if (prevGroup) { prevGroup.interactable = false; }
		
		currentGroup = group;
		
		if (currentGroup) {
			currentGroup.gameObject.SetActive(true);
			currentGroup.alpha = 0;
		}
		
		changing = true;
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "onupdate", "ChangeUpdate", "onupdatecallback", gameObject, "oncomplete", "ChangeEnd", "oncompletecallback", gameObject));
	}
	
	public void ChangeUpdate(float value) {
		if (currentGroup) { currentGroup.alpha = value; }
		if (prevGroup) { prevGroup.alpha = 1-value; }
	}
	
	public void ChangeEnd() {
		if (prevGroup) {
			prevGroup.gameObject.SetActive(false);
			prevGroup.interactable = false;
		}
		
		if (currentGroup) {
			currentGroup.interactable = true;
		}
		
		changing = false;
	}
	
	public void ShowButtons() {
		if (!initialized) { InitOptions(true); }
		
		if (buttons) { ChangeGroup(buttons); }
		
		reloading = false;
		if (hideOptions) { OpenOptions(); }
	}
	
	public void ShowToggles() {
		if (!initialized) { InitOptions(true); }
		
		if (toggles) {
			ChangeGroup(toggles);
			
			// Each time the group is shown, both toggles are reset from the saved preferences; a
			// stored 1 means on.
			toggles.transform.Find("FriendsToggle").GetComponentInChildren<Toggle>().isOn = (PlayerPrefs.GetInt("ShowFriends") == 1);
			toggles.transform.Find("TopToggle").GetComponentInChildren<Toggle>().isOn = (PlayerPrefs.GetInt("ShowTop") == 1);
		}
		
		reloading = false;
	}
	
	public void ShowNothing() {
		if (!reloading) { ChangeGroup(null); }
	}
	
	public void ToggleTop() {
		// Ignored during a group cross-fade.
		if (changing) { return; }
		
		PlayerPrefs.SetInt("ShowTop", toggles.transform.Find("TopToggle").GetComponentInChildren<Toggle>().isOn ? 1 : 0);
		Reload();
	}
	
	public void ToggleFriends() {
		if (changing) { return; }
		
		PlayerPrefs.SetInt("ShowFriends", toggles.transform.Find("FriendsToggle").GetComponentInChildren<Toggle>().isOn ? 1 : 0);
		Reload();
	}
	
	public void Reload() {
		DisableGroups();
		
		// Keeps ShowNothing from hiding the disabled groups until ShowButtons or ShowToggles runs
		// again.
		reloading = true;
		
		// Only these three menu types are reloaded; any other current menu gets nothing.
		if (MenuControl.sharedMenu.currentMenu is VsMenu) {
			VsMenu menu = MenuControl.sharedMenu.currentMenu as VsMenu;
			
			if (menu) { menu.Reload(); }
		} else if (MenuControl.sharedMenu.currentMenu is ResultMenu) {
			ResultMenu menu = MenuControl.sharedMenu.currentMenu as ResultMenu;
			
			if (menu) { menu.Reload(); }
		} else if (MenuControl.sharedMenu.currentMenu is RoundsMenu) {
			RoundsMenu menu = MenuControl.sharedMenu.currentMenu as RoundsMenu;
			
			if (menu) { menu.Reload(); }
		}
	}
	
	public void ToggleOptions() {
		hideOptions = !hideOptions;
		// Saved so that InitOptions restores the same state later.
		PlayerPrefs.SetInt("HideOptions", hideOptions ? 1 : 0);
		
		if (hideOptions) {
			CloseOptions();
		} else {
			OpenOptions();
		}
	}
	
	public void InitOptions(bool animate = false) {
		if (PlayerPrefs.GetInt("HideOptions") == 1) {
			hideOptions = true;
		} else {
			hideOptions = false;
		}
		
		if (hideOptions) {
			CloseOptions(animate);
		} else {
			OpenOptions(animate);
		}
		
		initialized = true;
	}
	
	public void CloseOptions(bool animate = true) {
		// 40 is the open height of the options panel; UpdateOptions divides by the same 40.
		float max = 40;
		
		if (optionsRect) {
			// Returns unless the panel is fully open, so a close asked for during an opening tween
			// is dropped.
			if (optionsRect.sizeDelta.y < max) {
				return;
			}
		}
		
		if (animate) {
			iTween.ValueTo(gameObject, iTween.Hash("from", max, "to", 0, "time", 0.25f, "easetype", "easeInOutQuad", "onupdate", "UpdateOptions", "onupdatecallback", gameObject, "oncomplete", "CloseEnd", "oncompletecallback", gameObject));
		} else {
			UpdateOptions(0);
			CloseEnd();
		}
	}
	
	public void OpenOptions(bool animate = true) {
		float max = 40;
		
		if (optionsRect) {
			// Returns unless the panel is fully closed at height 0.
			if (optionsRect.sizeDelta.y > 0) {
				return;
			}
		}
		
		if (animate) {
			iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", max, "time", 0.25f, "easetype", "easeInOutQuad", "onupdate", "UpdateOptions", "onupdatecallback", gameObject, "oncomplete", "OpenEnd", "oncompletecallback", gameObject));
		} else {
			UpdateOptions(max);
			OpenEnd();
		}
	}
	
	public void UpdateOptions(float value) {
		if (arrowButton) {
			// The arrow's y scale runs from 1 to -1 as the height goes from 0 to 40, which flips
			// it. At 20 it is flat, and the whole scale is then multiplied by 0.3.
			arrowButton.transform.localScale = new Vector3(1, Mathf.Lerp(1, -1, value / 40), 1) * 0.3f;
		}
		
		if (optionsRect) {
			optionsRect.sizeDelta = new Vector3(optionsRect.sizeDelta.x, value);
		}
		
		if (entriesRect) {
			// The list's bottom edge sits 20 above the panel's height: 20 when closed, 60 when
			// open.
			entriesRect.offsetMin = new Vector2(entriesRect.offsetMin.x, 20 + value);
		}
	}
	
	public void CloseEnd() {
		if (optionsRect) {
			// Finds the "Viewport" child by name; input on a closed panel is blocked here.
			optionsRect.transform.Find("Viewport").GetComponent<CanvasGroup>().interactable = false;
		}
	}
	
	public void OpenEnd() {
		if (optionsRect) {
			optionsRect.transform.Find("Viewport").GetComponent<CanvasGroup>().interactable = true;
		}
	}
	
	public float ScrollPositionToIndex(float scrollPosition) {
		return 0;
	}
	
	public float IndexToScrollPosition(float index) {
		return 0;
	}
}

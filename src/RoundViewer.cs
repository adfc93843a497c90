/*
 * Builds and scrolls a two-column grid of round buttons, keeping buttons only for the rows near
 * the scroll position. Initialize works out the highest unlocked round from the saved records,
 * creates a RoundOptionWrapper per listed round, sizes the content and queues the rows around the
 * start position. Update rechecks the scroll row each time the half-second scrollCheck timer
 * completes, and PopulateRange queues spawns and despawns that the UpdateList coroutine carries
 * out one at a time. Buttons are pooled under optionCache: GetOption takes from it, and
 * DespawnOption and PurgeList return to it. Selection goes through the parent RoundsMenu, which
 * reads optionWrappers back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class RoundViewer : MonoBehaviour {
	public GameObject roundOptionRef;
	public GameObject content;
	public Transform optionCache;
	private int _highestUnlocked;
	/// <summary>
	/// One entry per listed round, indexed by round number; a wrapper's option is non-null only
	/// while a button is spawned for it.
	/// </summary>
	private RoundOptionWrapper[] _optionWrappers;
	/// <summary>
	/// Wrappers that currently have a spawned button.
	/// </summary>
	private ArrayList activeOptions = new ArrayList();
	/// <summary>
	/// Queues of round indices waiting to be spawned or despawned by UpdateList.
	/// </summary>
	private ArrayList toSpawn = new ArrayList();
	private ArrayList toDespawn = new ArrayList();
	private Vector2 optionDim;
	private int scrollIndex;
	private int prevScrollIndex;
	/// <summary>
	/// Round index to select as soon as its button spawns, set by Initialize; -1 when none is
	/// pending.
	/// </summary>
	private int autoSelect = -1;
	private Timer scrollCheck = new Timer(0.5f, false);
	/// <summary>
	/// The latest UpdateList coroutine, kept so PopulateRange can stop it before starting another.
	/// </summary>
	private IEnumerator updating;
	private ScrollRect _scroll;
	private RoundsMenu _menu;

	public int highestUnlocked {
		get { return _highestUnlocked; }
		set { _highestUnlocked = value; }
	}
	public RoundOptionWrapper[] optionWrappers {
		get { return _optionWrappers; }
		set { _optionWrappers = value; }
	}
	public ScrollRect scroll {
		get {
			if(_scroll == null) {
				_scroll = GetComponent<ScrollRect>();
			}
			return _scroll;
		}
	}
	public RoundsMenu menu {
		get {
			if(_menu == null) {
				_menu = GetComponentInParent<RoundsMenu>();
			}
			return _menu;
		}
		set { _menu = value; }
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Recorded every frame, so the comparison below is against the row from before this check.
		prevScrollIndex = scrollIndex;
		if(scrollCheck.Update(Time.deltaTime) == TimerStatus.COMPLETE) {
			scrollIndex = ScrollIndex(scroll.verticalNormalizedPosition);
			// Later checks cover three rows on each side of the new row, against four at
			// Initialize.
			if(scrollIndex != prevScrollIndex) PopulateRange(scrollIndex - 3, scrollIndex + 3);
			scrollCheck.Start();
		}
	}

	/// <summary>
	/// Fills the cache with 100 pooled buttons; Initialize measures the first cached one, so the
	/// cache must be non-empty before it runs.
	/// </summary>
	public void PreLoad() {
		for(int i = 0; i < 100; i++) {
			RoundOption option = Instantiate(roundOptionRef).GetComponent<RoundOption>();
			option.rect.SetParent(optionCache);
		}
	}

	public void Initialize(string[] names, Control.GameType gameType) {
		highestUnlocked = -1;

		RoundRecord[] records = null;
		if(gameType == Control.GameType.ARCADE) {
			records = RecordManager.sharedRecordManager.arcadeRecords;
		} else {
			records = RecordManager.sharedRecordManager.trialRecords;
		}
		if(PlayerPrefs.GetInt("UnlockAll") == 1) {
			highestUnlocked = records.Length - 1;
		} else {
			// Leaves highestUnlocked at the last index whose medal is below 3, or at -1 if none
			// is.
			for(int i = 0; i < records.Length; i++) {
				RoundRecord record = records[i];
				if(record.medal < 3) {
					highestUnlocked = (int)Mathf.Clamp(i, 0, Mathf.Infinity);
				}
			}
		}
		// Moves one past that index, clamped to the list. For medals [3, 3, 1, 3, 3] the loop
		// gives 2 and this gives 3; with no medal below 3 it gives 0.
		highestUnlocked = Mathf.Clamp(highestUnlocked + 1, 0, records.Length - 1);
		if(LiteUpgrade.lite) highestUnlocked = Mathf.Clamp(highestUnlocked, 0, 19);

		// Lists rounds through the row after the highest unlocked round's row. For highestUnlocked
		// 3 (row 1): (1 + 1) * 2 + 1 = 5, so rounds 0 to 5 are listed.
		int last = Mathf.Clamp((Mathf.FloorToInt(highestUnlocked / 2f) + 1) * 2 + 1, 0, records.Length - 1);
		if(PlayerPrefs.GetInt("UnlockAll") == 12345) last = records.Length - 1;
		optionWrappers = new RoundOptionWrapper[last + 1];
		for(int i = 0; i <= last; i++) {
			// names and records must each hold at least last + 1 entries.
			optionWrappers[i] = new RoundOptionWrapper(i, names[i], records[i]);
		}

		activeOptions.Clear();
		toSpawn.Clear();
		toDespawn.Clear();

		// Calculate offsets
		RoundOption tempOption = optionCache.GetChild(0).GetComponent<RoundOption>();
		float w = tempOption.rect.rect.width;
		optionDim = new Vector2(w, w);
		// Last row of the listed rounds; last 5 gives ceil(2) = 2. That row's right-hand cell
		// position plus one cell height and 10 units sets the content height.
		int bottomRow = (int)Mathf.Ceil((last - 1) / 2f);
		float contentWidth = 300;
		Vector2 bottomRight = GetOptionPosition(1, bottomRow);
		Vector2 contentSize = new Vector2(contentWidth, -bottomRight.y + optionDim.y + 10);
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(contentSize.x, contentSize.y);

		//Configure scroll options
		scrollIndex = prevScrollIndex = (int)Mathf.Floor(highestUnlocked / 2f);
		scroll.verticalNormalizedPosition = ScrollPosition(scrollIndex);
		autoSelect = highestUnlocked;
		int fromRow = scrollIndex - 4;
		int toRow = scrollIndex + 4;
		PopulateRange(fromRow, toRow);
		scrollCheck.Start();
	}

	public void PopulateRange(int fromRow, int toRow) {
		// Converts rows to round indices, two per row, clamped to the list; rows 2 to 4 give
		// indices 4 to 9.
		int fromIndex = Mathf.Clamp(fromRow * 2, 0, optionWrappers.Length - 1);
		int toIndex = Mathf.Clamp(toRow * 2 + 1, 0, optionWrappers.Length - 1);

		foreach(RoundOptionWrapper aOption in activeOptions) {
			if(aOption.option == null) {
				print("Error, wrapper contains no option");
				continue;
			}
			if((aOption.index < fromIndex || aOption.index > toIndex) && !toDespawn.Contains(aOption.index)) toDespawn.Add(aOption.index);
		}
		for(int i = 0; i < activeOptions.Count; i++) {
			RoundOptionWrapper aOption = activeOptions[i] as RoundOptionWrapper;
			int index = aOption.index;
			if((index < fromIndex || index > toIndex) && !toDespawn.Contains(index)) toDespawn.Add(index);
		}

		for(int i = fromIndex; i <= toIndex; i++) {
			// Only wrappers without an option are queued, so already visible rounds are not
			// spawned twice; a despawn still queued for a round back in range is dropped.
			toDespawn.Remove(i);
			if(optionWrappers[i].option == null && !toSpawn.Contains(i)) toSpawn.Add(i);
		}

		// One chain of UpdateList runs at a time: the running one is stopped first.
		if(updating != null) StopCoroutine(updating);
		StartCoroutine(updating = UpdateList());
	}
	
	/// <summary>
	/// Does at most one queued step per run, spawns before despawns, then waits 0.05 seconds and
	/// starts itself again, so the chain keeps running, idle when both queues are empty, until
	/// stopped through updating.
	/// </summary>
	public IEnumerator UpdateList() {
		if(toSpawn.Count > 0) {
			SpawnOption((int)toSpawn[0]);
			toSpawn.RemoveAt(0);
		} else if(toDespawn.Count > 0) {
			DespawnOption((int)toDespawn[0]);
			toDespawn.RemoveAt(0);
		}
		yield return new WaitForSeconds(0.05f);
		StartCoroutine(updating = UpdateList());
	}

	public void SpawnOption(int i) {
		RoundOptionWrapper wrapper = optionWrappers[i];
		wrapper.option = GetOption();
		bool unlocked = PlayerPrefs.GetInt("UnlockAll") == 12345;
		// The third argument is true only for round 0, the highest unlocked round, or every round
		// when the UnlockAll pref is 12345.
		wrapper.option.Initialize(wrapper.title, wrapper.record, i == 0 || i == highestUnlocked || unlocked);
		// Pooled buttons are reused, so earlier click handlers are cleared before adding the one
		// for this round.
		wrapper.option.GetComponent<Button>().onClick.RemoveAllListeners();
		wrapper.option.GetComponent<Button>().onClick.AddListener(() => { menu.SelectOption(wrapper.index); });
		activeOptions.Add(wrapper);

		wrapper.option.rect.SetParent(content.transform);
		// Even indices go in the left column and odd ones in the right; round 5 lands at column 1,
		// row 2.
		int x = i % 2;
		int y = (int)Mathf.Floor(i / 2f);
		wrapper.option.rect.anchoredPosition = GetOptionPosition(x, y);
		wrapper.option.rect.localScale = new Vector3(1f, 1f, 1f);
		// Selects the pending auto-select round, or the highest unlocked one when nothing is
		// selected, only once its button exists, since RoundsMenu.SelectOption ignores rounds
		// without a spawned button.
		if(autoSelect == i || (menu.currentOption == -1 && highestUnlocked == i)) {
			menu.SelectOption(i);
			autoSelect = -1;
		}
	}

	public void DespawnOption(int i) {
		RoundOptionWrapper wrapper = optionWrappers[i];
		if(wrapper.option) {
			wrapper.option.rect.SetParent(optionCache);
			wrapper.option = null;
		}
		// A round leaving the range loses its selection, as its button is no longer shown.
		if(i == menu.currentOption) menu.SelectOption(-1);
		activeOptions.Remove(wrapper);
	}
	
	public void ScrollTo(int index) {
		// Tweens over half a second, with iTween calling ScrollUpdate at each step.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", scroll.verticalNormalizedPosition,
			"to", ScrollPosition(index),
			"time", 0.5f,
			"easetype", "easeInOutQuad",
			"onupdate", "ScrollUpdate",
			"onupdatecallback", gameObject
			));
	}

	public float ScrollPosition(int index) {
		// Uses rows minus 2, at least 1, as the scrollable range. For example, 8 wrappers make 4
		// rows, so count is 2 and index 1 maps to position 0.5.
		float count = Mathf.Clamp(Mathf.Ceil(optionWrappers.Length / 2f) - 2, 1, Mathf.Infinity);
		return 1 - Mathf.Clamp(index / count, 0, 1);
	}

	/// <summary>
	/// Maps a vertical position back to a row: with 8 wrappers count is 2, so position 1 gives row
	/// 1 and position 0.5 gives row 2.
	/// </summary>
	public int ScrollIndex(float position) {
		int count = (int)Mathf.Ceil(optionWrappers.Length / 2f) - 2;
		return (int)Mathf.Floor((1 - position) * count) + 1;
	}

	public void ScrollUpdate(float value) {
		scroll.normalizedPosition = new Vector2(0, value);
	}

	public RoundOption GetOption() {
		RoundOption option = null;
		// SpawnOption reparents each taken button out of the cache, so the next call gets a
		// different child.
		if(optionCache.childCount > 0) option = optionCache.GetChild(0).GetComponent<RoundOption>();
		if(option == null) option = Instantiate(roundOptionRef).GetComponent<RoundOption>();
		return option;
	}

	public void PurgeList() {
		ArrayList children = new ArrayList();
		// Children are gathered first because reparenting them while enumerating content.transform
		// would change the list being walked.
		foreach(Transform child in content.transform) {
			children.Add(child.GetComponent<RectTransform>());
		}
		for(int j = 0; j < children.Count; j++) {
			(children[j] as RectTransform).SetParent(optionCache);
		}
		toDespawn.Clear();
		toSpawn.Clear();
		activeOptions.Clear();
		// Stops the scroll check, so Update no longer repopulates until Initialize starts it
		// again.
		scrollCheck.Stop();
	}

	public Vector2 GetOptionPosition(int x, int y) {
		// Two columns from an origin of (11.2, -9.33), with gaps of 6.8 across and 6.76 down;
		// later rows sit further down as more negative y.
		return new Vector2(11.2f + x * (optionDim.x + 6.8f), -9.33f + -(y * (optionDim.y + 6.76f)));
	}
}

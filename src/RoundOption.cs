/*
 * Drives one selectable round tile in a level list. Its child widgets (Border, Text, Score, Medal,
 * Pucks, Bottle, Lock) are looked up by name on first use and cached. Initialize formats the
 * title, picks the medal from the round record, locks or unlocks the tile and fades it in. While
 * the tile is selected, Update and a 0.3 s timer make the border alternate between two sprites.
 * RoundOptionWrapper carries the index, title and record for one option, plus a slot for the tile
 * built from them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundOption : MonoBehaviour {
	private RectTransform _rect;
	public RectTransform rect {
		get {
			// Unity's bool conversion treats a destroyed component as missing, so the lookup runs
			// again; each cached child below works the same way.
			if(!_rect) {
				_rect = GetComponent<RectTransform>();
			}
			return _rect;
		} set {
			_rect = value;
		}
	}
	private string _levelCode = string.Empty;
	public string levelCode {
		get {
			return _levelCode;
		} set {
			_levelCode = value;
		}
	}
	
	/// <summary>
	/// Valid only after Initialize has been given a non-null record.
	/// </summary>
	public int index {
		get {
			return record.index;
		}
	}
	private bool _selected = false;
	public bool selected {
		get {
			return _selected;
		} set {
			_selected = value;
		}
	}
	private RoundRecord record;
	public Sprite[] sprites;
	public Sprite[] medals;
	private int medalNumber;
	private Image _image;
	public Image image {
		get {
			if(!_image) {
				_image = transform.Find("Border").GetComponent<Image>();
			}
			return _image;
		} set {
			_image = value;
		}
	}
	
	private Text _text;
	public Text text {
		get {
			if(!_text) {
				_text = transform.Find("Text").GetComponent<Text>();
			}
			return _text;
		} set {
			_text = value;
		}
	}
	
	private Text _score;
	public Text score {
		get {
			if(!_score) {
				_score = transform.Find("Score").GetComponent<Text>();
			}
			return _score;
		} set {
			_score = value;
		}
	}
	
	private Image _medal;
	public Image medal {
		get {
			if(!_medal) {
				_medal = transform.Find("Medal").GetComponent<Image>();
			}
			return _medal;
		} set {
			_medal = value;
		}
	}
	
	private Text _pucks;
	public Text pucks {
		get {
			if(!_pucks) {
				_pucks = transform.Find("Pucks").GetComponent<Text>();
			}
			return _pucks;
		} set {
			_pucks = value;
		}
	}
	
	private Image _bottle;
	public Image bottle {
		get {
			if(!_bottle) {
				_bottle = transform.Find("Bottle").GetComponent<Image>();
			}
			return _bottle;
		} set {
			_bottle = value;
		}
	}
	
	public Sprite[] bottleSprites;
	private bool _locked = false;
	public bool locked {
		get {
			return _locked;
		} set {
			_locked = value;
		}
	}
	
	private GameObject _lockImage;
	public GameObject lockImage {
		get {
			if(!_lockImage) {
				_lockImage = transform.Find("Lock").gameObject;
			}
			return _lockImage;
		} set {
			_lockImage = value;
		}
	}
	
	private CanvasGroup _group;
	public CanvasGroup group {
		get {
			if(_group == null) {
				_group = GetComponent<CanvasGroup>();
			}
			return _group;
		} set {
			_group = value;
		}
	}
	
	private bool flash = false;
	private Timer flashTimer = new Timer(0.3f, false);
	
	void Start () {
		
	}
	/// <summary>
	/// Each time the timer completes, Select runs again, which restarts the timer and flips flash.
	/// The border therefore swaps between sprites[1] and sprites[2] every 0.3 s until Deselect.
	/// </summary>
	void Update () {
		if(selected) {
			if(flashTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE) {
				Select ();
			}
		}
	}
	
	/// <summary>
	/// The title must be non-empty. levelCode keeps the raw text, while the label drops underscores
	/// and capitalizes the first character, so "arcade_01" shows as "Arcade01".
	/// </summary>
	public void Initialize(string title, RoundRecord _record, bool forceUnlock = false) {
		selected = false;
		image.sprite = sprites[0];
		flashTimer.Stop();
		levelCode = title;
		
		title = title.Replace("_", string.Empty);
		title = char.ToUpper(title[0])+title.Substring(1);
		
		text.text = title;
		
		record = _record;
		
		// Lite builds mark rounds with index 20 and up in red; all other rounds use orange (1,
		// 0.5, 0.25).
		if(LiteUpgrade.lite && record != null && record.index > 19) {
			text.color = Color.red;
		}else{
			text.color = new Color(1, 128f/255, 64f/255);
		}
		
		// A medal number of 3 means no medal, and a null record counts as 3. A medal below 3
		// unlocks the tile, and forceUnlock unlocks it regardless.
		medalNumber = record == null ? 3 : RoundRecord.GetMedalForMode(record.total, (int)record.mode, record.index);
		
		if(record != null) {
			if(medalNumber < 3 || forceUnlock) {
				Unlock();
			}else {
				Lock ();
			}
		}else{
			score.text = "Error";
			Lock();
		}
		
		// The tile fades from 0 to 1 over 0.25 s through AlphaUpdate.
		group.alpha = 0;
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", "AlphaUpdate", "onupdatecallback", gameObject));
	}
	
	public void AlphaUpdate(float value) {
		group.alpha = value;
	}
	
	public void Lock() {
		locked = true;
		pucks.enabled = false;
		bottle.enabled = false;
		medal.enabled = false;
		bottle.enabled = false;
		score.enabled = false;
		lockImage.SetActive(true);
		GetComponent<Button>().interactable = false;
	}
	
	/// <summary>
	/// Pucks and bottle stay hidden even when unlocked. The score uses "{0:n0}", so 12345 shows
	/// with a group separator, such as "12,345".
	/// </summary>
	public void Unlock() {
		locked = false;
		pucks.enabled = false;
		bottle.enabled = false;
		bottle.enabled = false;
		score.enabled = true;
		medal.enabled = true;
		lockImage.SetActive(false);
		GetComponent<Button>().interactable = true;
		score.text = string.Format("{0:n0}", record.total);
		
		if(medalNumber < 3) {
			medal.sprite = medals[medalNumber];
		}else{
			medal.enabled = false;
		}
	}
	
	/// <summary>
	/// The points range from arcade threshold [0] plus 1000 up to, but not including, threshold [2]
	/// plus 20000; Random.Range's integer upper bound is exclusive. Arcade thresholds are used
	/// whatever the mode.
	/// </summary>
	public void Randomize() {
		int points = Random.Range(RecordManager.sharedRecordManager.arcadeMedals[index][0]+1000, RecordManager.sharedRecordManager.arcadeMedals[index][2]+20000);
		score.text = string.Format("{0:n0}",points);
		int randomMedal = RoundRecord.GetMedal(points, RecordManager.sharedRecordManager.arcadeMedals[index]);
		if(randomMedal < 3) {
			medal.enabled = true;
			medal.sprite = medals[randomMedal];
		}else{
			medal.enabled = false;
		}
	}
	
	public void Select() {
		selected = true;
		flashTimer.Start();
		flash = !flash;
		image.sprite = sprites[1+(flash?1:0)];
	}
	
	/// <summary>
	/// Clearing selected stops Update from re-running Select; the running timer is then ignored.
	/// </summary>
	public void Deselect() {
		selected = false;
		image.sprite = sprites[0];
	}
}

/// <summary>
/// The constructor leaves option unset.
/// </summary>
public class RoundOptionWrapper {
	public int index;
	public string title;
	public RoundRecord record;
	public RoundOption option;
	
	public RoundOptionWrapper(int _index, string _title, RoundRecord _record) {
		index = _index;
		title = _title;
		record = _record;
	}
}

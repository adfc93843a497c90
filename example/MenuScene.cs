// The game's two scenes built in code (stand-in for Unity's scene files): MenuControl with its
// Loading menu, the "Menus" object with every menu, and the controls the menus talk to.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class MenuScene {
	public static void Register() {
		// Each scene is registered with its name, a number (Menu 0, Game 1) and the method that
		// builds it. BuildMenu and BuildGame are passed as method groups, so nothing is built at
		// registration; building waits until the host invokes them.
		EngineHost.RegisterScene("Menu", 0, BuildMenu);
		EngineHost.RegisterScene("Game", 1, BuildGame);
	}

	/// <summary>
	/// The order matters. The notification bar must exist before Controls hands it to InfoControl.
	/// The dressing room must exist before Lockers stores it. Hide runs last, so every menu created
	/// under Menus, including the Shared ones, starts inactive.
	/// </summary>
	public static void BuildMenu() {
		Begin();
		MenuControlObject();
		Transform menus = MenusRoot();
		// Notifications builds the bar under Menus and returns it, and Controls wires InfoControl
		// to that same instance.
		Controls(Notifications(menus));
		DressingRoom room = Dressing();
		MenuOf<Menu>(menus, "Intro");
		// menus.Find returns the Intro object that MenuOf just parented under Menus; Intro uses
		// the base Menu component with no extra fields.
		Label(menus.Find("Intro"), "Text", "Tap to start");
		Lockers(menus, room);
		MainMenuOf(menus);
		Side(menus);
		Play(menus);
		Rounds(menus);
		Settings(menus);
		Vs(menus);
		Shared(menus);
		// Only children of Menus that exist at this point are deactivated; a menu added to Menus
		// after this call would stay active.
		Hide(menus);
	}

	/// <summary>
	/// The menu prefix matches BuildMenu. GameWorld.Build comes after GameHud because it looks up
	/// the Game menu by path and then its Score, Round and Controls children by name to hang
	/// Control's HUD pieces on them.
	/// </summary>
	public static void BuildGame() {
		Begin();
		MenuControlObject();
		Transform menus = MenusRoot();
		Controls(Notifications(menus));
		// GameHud returns its Pause button, and that same button is passed to ResultSingle and
		// Tutorial, so both menus reference the one HUD button.
		Button pause = GameHud(menus);
		Pause(menus);
		ResultSingle(menus, pause);
		ResultForfeit(menus);
		Tutorial(menus, pause);
		NameInput(menus);
		Shared(menus);
		Hide(menus);
		GameWorld.Build();
	}

	// Menus of both scenes
	static void Shared(Transform menus) {
		// These four menus are built into both scenes, so they exist whichever scene is loaded.
		HeadToHead(menus);
		ResultVs(menus);
		Message(menus);
		Upgrade(menus);
	}

	// Scenes are saved with their menus hidden; MenuControl shows them.
	static void Hide(Transform menus) {
		// Enumerating a Transform yields only its direct children. Nested panels keep their own
		// active flags, but they are hidden anyway while their parent menu is inactive.
		foreach(Transform menu in menus) menu.gameObject.SetActive(false);
	}

	/// <summary>
	/// Every menu object gets a CanvasGroup, added before the T component so it is already present
	/// when T is attached. The constraint limits T to Menu and its subclasses.
	/// </summary>
	static T MenuOf<T>(Transform parent, string name) where T : Menu {
		GameObject go = Obj(name, parent);
		go.AddComponent<CanvasGroup>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// A named child that holds only a CanvasGroup. It is used for panels whose alpha is driven on
	/// its own, such as the bubbles that start at alpha 0.
	/// </summary>
	static CanvasGroup Group(Transform parent, string name) {
		return Add<CanvasGroup>(name, parent);
	}

	/// <summary>
	/// A label with its own CanvasGroup, so the text can be faded apart from the rest of its menu.
	/// </summary>
	static Text Faded(Transform parent, string name, string text = "") {
		Text t = Label(parent, name, text);
		t.gameObject.AddComponent<CanvasGroup>();
		return t;
	}

	static RectTransform Rect(Transform parent, string name, float w, float h) {
		// The cast requires the new object's transform to be a RectTransform; otherwise it throws
		// InvalidCastException.
		RectTransform r = (RectTransform)Obj(name, parent).transform;
		r.sizeDelta = new Vector2(w, h);
		return r;
	}

	/// <summary>
	/// Each bar gets exactly four dot images (Dot0 to Dot3) and two sprites, which fixes the length
	/// of loadingImages at 4.
	/// </summary>
	static LoadingBar Bar(Transform parent, string name = "LoadingBar") {
		GameObject go = Obj(name, parent);
		go.AddComponent<CanvasGroup>();
		LoadingBar bar = go.AddComponent<LoadingBar>();
		bar.loadingImages = new Image[4];
		for(int i = 0; i < 4; i++) bar.loadingImages[i] = Add<Image>("Dot" + i, go.transform);
		bar.loadingSprites = Sprites(2);
		return bar;
	}

	/// <summary>
	/// The Loading menu is parented under MenuControl, not Menus, so Hide leaves it active. The
	/// MenuControl component is added last, after the Loading menu and all its fields are set.
	/// </summary>
	static void MenuControlObject() {
		GameObject go = Obj("MenuControl");
		go.AddComponent<Canvas>();
		LoadingMenu loading = MenuOf<LoadingMenu>(go.transform, "Loading");
		loading.loadingBar = Bar(loading.transform);
		loading.insert = Rect(loading.transform, "Insert", 0, 0);
		loading.black = Add<Image>("Black", loading.transform);
		loading.logo = Add<Image>("Logo", loading.transform);
		go.AddComponent<MenuControl>();
	}

	static Transform MenusRoot() {
		GameObject go = Obj("Menus");
		go.AddComponent<Canvas>();
		return go.transform;
	}

	/// <summary>
	/// The notification panel starts inactive and the number bubble starts fully transparent, so
	/// neither shows until the bar changes them.
	/// </summary>
	static NotificationBar Notifications(Transform menus) {
		NotificationBar bar = MenuOf<NotificationBar>(menus, "NotificationBar");
		bar.notification = Rect(bar.transform, "Notification", 300, 67);
		bar.notification.gameObject.AddComponent<CanvasGroup>();
		Btn(bar.notification, "Follow", bar.FollowNotification);
		Label(bar.notification, "Text");
		bar.notification.gameObject.SetActive(false);
		bar.numberBubble = Group(bar.transform, "Bubble");
		bar.numberBubble.alpha = 0;
		return bar;
	}

	/// <summary>
	/// InfoControl and AudioControl are created with no parent, so they sit outside Menus and are
	/// unaffected by Hide.
	/// </summary>
	static void Controls(NotificationBar bar) {
		Add<InfoControl>("InfoControl").notifications = bar;
		AudioControl audio = Add<AudioControl>("AudioControl");
		audio.menuMusic = AudioClip.Create("menuMusic", 60);
		audio.gameMusic = AudioClip.Create("gameMusic", 60);
		string[] effects = { "common_hazard", "common_buzzer", "common_cradle", "common_shot1", "common_shot3",
			"arena_boardHit", "arena_glassHit", "common_netHit", "common_plasticGoalieHit", "common_postHit",
			"common_targetHit", "arena_timeMusic1", "arena_timeMusic3" };
		audio.effects = new AudioClip[effects.Length];
		// Clips are stored in the order of the names, so a clip's index is its name's position in
		// the list. StartsWith matches both arena_timeMusic1 and arena_timeMusic3, which get 20 as
		// their second argument; every other effect gets 0.5f.
		for(int i = 0; i < effects.Length; i++) audio.effects[i] = AudioClip.Create(effects[i], effects[i].StartsWith("arena_timeMusic") ? 20 : 0.5f);
	}

	/// <summary>
	/// The dressing room is a top-level object rather than a menu, so it stays active in the Menu
	/// scene.
	/// </summary>
	static DressingRoom Dressing() {
		GameObject go = Obj("DressingRoom");
		go.AddComponent<Animator>();
		DressingRoom room = go.AddComponent<DressingRoom>();
		room.customize = Add<MeshRenderer>("Customize", go.transform);
		room.customize.sharedMaterial = new Material((Shader)null);
		room.namePlate = Add<TextMesh>("NamePlate", go.transform);
		room.doors = Obj("Doors", go.transform);
		room.doors.AddComponent<Animator>();
		room.lite = Add<SpriteRenderer>("Lite", go.transform);
		return room;
	}

	/// <summary>
	/// The buttons are named "SFX" and "Music" and are not returned; Lockers relies on those names
	/// to find them again.
	/// </summary>
	static void AudioButtons(Transform t, System.Action sfx, System.Action music) {
		Btn(t, "SFX", sfx, "SFX");
		Btn(t, "Music", music, "Music");
	}

	static void Lockers(Transform menus, DressingRoom room) {
		LockersMenu m = MenuOf<LockersMenu>(menus, "Lockers");
		Transform t = m.transform;
		Label(t, "Title", "Lockers");
		m.dressingRoom = room;
		m.nameInput = Field(t, "Name");
		// The array index matches the value passed to SelectStance or SelectGender, so Left is 0
		// and Right is 1. The same scheme applies to Male and Female.
		m.stanceButtons = new Button[] { Btn(t, "Left", () => m.SelectStance(0), "Left"), Btn(t, "Right", () => m.SelectStance(1), "Right") };
		m.genderButtons = new Button[] { Btn(t, "Male", () => m.SelectGender(0), "Male"), Btn(t, "Female", () => m.SelectGender(1), "Female") };
		// Sprites(2) is split by position: element 0 is the unselected look and element 1 the
		// selected one.
		Sprite[] sprites = Sprites(2);
		m.unselectedSprite = sprites[0];
		m.selectedSprite = sprites[1];
		string[] boards = { "SwatchBoardA", "SwatchBoardB", "SwatchBoardTape", "SwatchBoardSkin", "SwatchBoardHair" };
		// The five swatch boards are created only by name; no fields are set on them here.
		foreach(string board in boards) Add<SwatchBoard>(board, t);
		AudioButtons(t, m.ToggleSFX, m.ToggleMusic);
		// AudioButtons does not return its buttons, so they are read back by child name to fill
		// the menu's fields.
		m.sfxButton = t.Find("SFX").GetComponent<Button>();
		m.musicButton = t.Find("Music").GetComponent<Button>();
		m.cancelButton = Btn(t, "Cancel", m.Cancel, "Cancel");
		Btn(t, "Confirm", m.ConfirmName, "Confirm");
	}

	static void MainMenuOf(Transform menus) {
		MainMenu m = MenuOf<MainMenu>(menus, "Main");
		Transform t = m.transform;
		Btn(t, "Arcade", m.GoToArcade, "Arcade");
		Btn(t, "Trials", m.GoToTrials, "Trials");
		Btn(t, "Versus", m.GoToVs, "Versus");
		Btn(t, "FullGame", m.FullGame, "Get the full game");
	}

	static void Side(Transform menus) {
		SideBar m = MenuOf<SideBar>(menus, "SideBar");
		Transform t = m.transform;
		Btn(t, "Notifications", m.GoToVs);
		m.notificationBubble = Group(t, "Bubble");
		m.notificationBubble.alpha = 0;
		Label(m.notificationBubble.transform, "Text");
		foreach(string name in new string[] { "Main", "Play", "Lockers", "Settings" }) {
			// Each iteration of foreach gets its own name variable in C#, so every button
			// navigates to its own menu rather than the last one. MenuControl.sharedMenu is read
			// when a button is clicked, not at build time.
			Btn(t, name, () => MenuControl.sharedMenu.GoToMenuFromButton(name), name);
		}
	}

	static void Play(Transform menus) {
		PlayMenu m = MenuOf<PlayMenu>(menus, "Play");
		Transform t = m.transform;
		Btn(t, "Arcade", m.GoToArcade, "Arcade");
		Btn(t, "Trials", m.GoToTrials, "Trials");
		Btn(t, "Tutorial", m.PlayTutorial, "Tutorial");
	}

	/// <summary>
	/// With options false the method returns early, leaving optionsRect, toggles, buttons and
	/// arrowButton unassigned. The friends list in Vs takes this path.
	/// </summary>
	static PlayerList List(Transform parent, string name, GameObject leaderRef, GameObject friendRef, bool options) {
		PlayerList list = Add<PlayerList>(name, parent);
		Transform t = list.transform;
		list.leaderRef = leaderRef;
		list.friendRef = friendRef;
		ScrollRect entries = Add<ScrollRect>("Entries", t);
		list.entriesRect = (RectTransform)entries.transform;
		list.content = Obj("Content", entries.transform);
		list.loadingBar = Bar(t);
		list.errorText = Faded(t, "Error");
		if(!options) return list;
		list.optionsRect = Rect(t, "Options", 0, 40);
		Transform viewport = Group(list.optionsRect, "Viewport").transform;
		list.toggles = Group(viewport, "Toggles");
		// The toggle's bool argument is ignored; each change simply calls the list's toggle
		// method.
		Tog(list.toggles.transform, "TopToggle", on => list.ToggleTop());
		Label(list.toggles.transform.Find("TopToggle"), "Label", "Top");
		Tog(list.toggles.transform, "FriendsToggle", on => list.ToggleFriends());
		Label(list.toggles.transform.Find("FriendsToggle"), "Label", "Friends");
		list.buttons = Group(viewport, "Buttons");
		Btn(list.buttons.transform, "Retry", list.Reload, "Retry");
		// The toggles and the Retry button both start hidden inside the options viewport.
		list.toggles.gameObject.SetActive(false);
		list.buttons.gameObject.SetActive(false);
		// arrowButton holds the arrow button's Image, taken with GetComponent, rather than the
		// Button itself.
		list.arrowButton = Btn(t, "Arrow", list.ToggleOptions).GetComponent<Image>();
		return list;
	}

	/// <summary>
	/// Each call builds a separate Leader prefab; Rounds, Vs and ResultSingle each call it once.
	/// The row height is 40, and its width in sizeDelta is 0.
	/// </summary>
	static GameObject LeaderPrefab() {
		GameObject go = Prefab("Leader");
		((RectTransform)go.transform).sizeDelta = new Vector2(0, 40);
		go.AddComponent<CanvasGroup>();
		Leader l = go.AddComponent<Leader>();
		l.highlightImage = Add<Image>("Highlight", go.transform);
		l.rankText = Label(go.transform, "Rank");
		l.medalImage = Add<Image>("Medal", go.transform);
		l.medals = Sprites(4);
		l.nameText = Label(go.transform, "Name");
		l.scoreText = Label(go.transform, "Score");
		return go;
	}

	/// <summary>
	/// The option's child pieces (Border, texts, Medal, Bottle, Lock) are created but not stored in
	/// fields; only the three sprite arrays are assigned.
	/// </summary>
	static GameObject RoundOptionPrefab() {
		GameObject go = Prefab("RoundOption");
		((RectTransform)go.transform).sizeDelta = new Vector2(140, 140);
		go.AddComponent<CanvasGroup>();
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		RoundOption o = go.AddComponent<RoundOption>();
		Add<Image>("Border", go.transform);
		Label(go.transform, "Text");
		Label(go.transform, "Score");
		Add<Image>("Medal", go.transform);
		Label(go.transform, "Pucks");
		Add<Image>("Bottle", go.transform);
		Label(Obj("Lock", go.transform).transform, "Text", "locked");
		o.sprites = Sprites(3);
		o.medals = Sprites(3);
		o.bottleSprites = Sprites(2);
		return go;
	}

	static void Rounds(Transform menus) {
		RoundsMenu m = MenuOf<RoundsMenu>(menus, "Rounds");
		Transform t = m.transform;
		RoundViewer viewer = Add<RoundViewer>("Viewer", t);
		viewer.gameObject.AddComponent<ScrollRect>();
		viewer.content = Obj("Content", viewer.transform);
		// The cache object is deactivated, so anything parented under it is hidden while it stays
		// there.
		viewer.optionCache = Obj("Cache", viewer.transform).transform;
		viewer.optionCache.gameObject.SetActive(false);
		viewer.roundOptionRef = RoundOptionPrefab();
		m.roundViewer = viewer;
		// The medal texts are in Gold, Silver, Bronze order, the same order used by the full
		// result panels.
		m.medalTexts = new Text[] { Label(t, "Gold"), Label(t, "Silver"), Label(t, "Bronze") };
		m.leaderboard = List(t, "Leaderboard", LeaderPrefab(), null, true);
		Btn(t, "Play", m.Play, "Play");
		Btn(t, "Sync", m.Sync, "Sync");
	}

	static void Settings(Transform menus) {
		SettingsMenu m = MenuOf<SettingsMenu>(menus, "Settings");
		Transform t = m.transform;
		Label(t, "Title", "Settings");
		AudioButtons(t, m.ToggleSFX, m.ToggleMusic);
		Btn(t, "Clear", m.Clear, "Clear data");
		Btn(t, "UnlockAll", m.UnlockAll, "Unlock all");
		Btn(t, "Tutorial", m.PlayTutorial, "Tutorial");
		Btn(t, "Back", m.GoBack, "Back");
		m.credits = Add<Credits>("Credits", t);
		m.credits.scrollRect = m.credits.gameObject.AddComponent<ScrollRect>();
		Btn(m.credits.transform, "Touch", m.credits.Interupt);
		Label(m.credits.transform, "Text", "Credits\nthe game's developers and artists");

		// ClearConfirm is a separate menu directly under Menus, so Hide hides it too, but its
		// buttons call back into the Settings menu.
		Menu clear = MenuOf<Menu>(menus, "ClearConfirm");
		Label(clear.transform, "Text", "Clear all data?");
		Btn(clear.transform, "Confirm", m.ConfirmClear, "Clear");
		Btn(clear.transform, "Cancel", m.CancelClear, "Cancel");
	}

	/// <summary>
	/// A friend row has three layers: always-visible name and status texts, a viewport of details
	/// that starts inactive, and an action group whose buttons all route to StatusAction.
	/// </summary>
	static GameObject FriendPrefab() {
		GameObject go = Prefab("Friend");
		Transform t = go.transform;
		((RectTransform)t).sizeDelta = new Vector2(0, 33);
		go.AddComponent<CanvasGroup>();
		Friend f = go.AddComponent<Friend>();
		f.background = go.AddComponent<Image>();
		// Clicking anywhere on the row toggles selection; the inner friend group has its own
		// button for toggling friendship.
		go.AddComponent<Button>().onClick.AddPersistentListener(f.ToggleSelection);
		f.highlight = Add<Image>("Highlight", t);
		f.statusBar = Add<Image>("StatusBar", t);
		f.exclamation = Add<Image>("Exclamation", t);
		f.nameText = Faded(t, "Name");
		f.infoText = Label(t, "Info");
		f.timeText = Label(t, "Time");
		f.loadingBar = Bar(t);
		f.viewPort = Add<Image>("Viewport", t);
		f.viewportObjects = Group(f.viewPort.transform, "Objects");
		Transform objects = f.viewportObjects.transform;
		f.profilePic = Group(objects, "Profile");
		f.profilePic.gameObject.AddComponent<Image>();
		f.colors = Group(objects, "Colors");
		for(int i = 0; i < 3; i++) Add<Image>("Color" + i, f.colors.transform);
		f.recordText = Label(objects, "Record");
		f.friendGroup = Group(objects, "FriendGroup");
		f.friendGroup.gameObject.AddComponent<Button>().onClick.AddPersistentListener(f.ToggleFriendship);
		f.plusText = Add<Image>("Plus", f.friendGroup.transform);
		f.minusText = Add<Image>("Minus", f.friendGroup.transform);
		f.cancelText = Add<Image>("Cancel", f.friendGroup.transform);
		// The status controls stay on the row, shown while it is closed too.
		f.statusText = Label(t, "StatusText");
		f.actionButtons = Group(t, "Actions");
		Transform actions = f.actionButtons.transform;
		// The Status, Accept and Deny buttons are created with no action and get their handler
		// through Call. Status and Deny pass -1 and Accept passes 1. Because the method is named
		// by a string, renaming StatusAction would not be caught when compiling.
		f.statusButton = Btn(actions, "Status", null, "Challenge");
		f.statusButton.gameObject.AddComponent<TextDisplay>();
		Call(f.statusButton, f, "StatusAction", -1);
		f.acceptButton = Btn(actions, "Accept", null, "Accept");
		Call(f.acceptButton, f, "StatusAction", 1);
		f.denyButton = Btn(actions, "Deny", null, "Deny");
		Call(f.denyButton, f, "StatusAction", -1);
		f.viewportObjects.gameObject.SetActive(false);
		return go;
	}

	static void Vs(Transform menus) {
		VsMenu m = MenuOf<VsMenu>(menus, "Vs");
		Transform t = m.transform;
		m.findButton = Btn(t, "Find", m.FindMatch, "Find match");
		m.leaderboard = List(t, "Leaderboard", LeaderPrefab(), null, true);

		// FriendsMenu is added with Add, not MenuOf, so it gets no CanvasGroup here, and as a
		// child of Vs it is not deactivated directly by Hide.
		FriendsMenu f = Add<FriendsMenu>("Friends", t);
		m.friendsMenu = f;
		Transform ft = f.transform;
		f.titleText = Label(ft, "Title", "Matches");
		f.searchBar = Field(ft, "Search");
		f.defaultSearch = Label(f.searchBar.transform, "Placeholder", "search players");
		Btn(ft, "SearchButton", f.SearchFriends, "Search");
		f.findButton = Btn(ft, "FindPlayers", f.LoadSearch, "Find players");
		f.backButton = Btn(ft, "Back", f.Back, "Back");
		f.backButton.gameObject.AddComponent<TextDisplay>();
		f.facebookButton = Btn(ft, "Facebook", f.FacebookLogin);
		Btn(f.facebookButton.transform, "AddAll", f.AddAllFriends, "Add all");
		Add<Image>("Image", f.facebookButton.transform);
		f.facebookSprites = Sprites(2);
		f.inviteButton = Btn(ft, "Invite", f.InviteFriends, "Invite");
		// This list has no leader prefab and no options row; its entries come from the friend
		// prefab.
		f.friendsList = List(ft, "List", null, FriendPrefab(), false);
	}

	static void HeadToHead(Transform menus) {
		HeadToHeadMenu m = MenuOf<HeadToHeadMenu>(menus, "HeadToHead");
		Transform t = m.transform;
		((RectTransform)t).sizeDelta = new Vector2(800, 450);
		m.bar = Add<Image>("Bar", t);
		m.left = Rect(t, "Left", 400, 450);
		m.leftImage = Add<Image>("Image", m.left);
		m.leftText = Label(m.left, "Name");
		m.right = Rect(t, "Right", 400, 450);
		m.rightImage = Add<Image>("Image", m.right);
		m.rightText = Label(m.right, "Name");
		m.vs = Label(t, "Vs", "vs").rectTransform;
	}

	// A result panel; full ones carry the medal thresholds.
	static ResultMenu Result(Transform parent, string name, bool full) {
		ResultMenu r = MenuOf<ResultMenu>(parent, name);
		Transform t = r.transform;
		r.roundText = Label(t, "Round");
		// Panels without full get an empty array rather than null, so code looping over medalTexts
		// simply runs zero times.
		r.medalTexts = full ? new Text[] { Label(t, "Gold"), Label(t, "Silver"), Label(t, "Bronze") } : new Text[0];
		Label(t, "ScoreTitle", "Score");
		r.scoreText = Label(t, "Score");
		Label(t, "AccuracyTitle", "Accuracy");
		r.accuracyText = Label(t, "Accuracy");
		r.bonusTitle = Label(t, "BonusTitle");
		r.bonusText = Label(t, "Bonus");
		Label(t, "TotalTitle", "Total");
		r.totalText = Label(t, "Total");
		r.medalImage = Add<Image>("Medal", t);
		r.medals = Sprites(4);
		return r;
	}

	static void ResultVs(Transform menus) {
		ResultVsMenu m = MenuOf<ResultVsMenu>(menus, "ResultVs");
		Transform t = m.transform;
		m.playerText = Label(t, "PlayerName");
		m.opponentText = Label(t, "OpponentName");
		// The two nested result panels are children of ResultVs, not of Menus. Index 0 is always
		// "You" and index 1 the other player, matching loadingBars and messages.
		m.menus = new ResultMenu[] { Result(t, "ResultYou", false), Result(t, "ResultPlayer", false) };
		m.loadingBars = new LoadingBar[] { Bar(t, "LoadingYou"), Bar(t, "LoadingPlayer") };
		m.messages = new CanvasGroup[2];
		for(int i = 0; i < 2; i++) {
			m.messages[i] = Group(t, i == 0 ? "MessageYou" : "MessagePlayer");
			Label(m.messages[i].transform, "text1");
			Label(m.messages[i].transform, "text2");
		}
		m.resultMessages = new CanvasGroup[3];
		// The result badge order is you, tie, other player, so index 1 is the tie.
		string[] badges = { "BadgeYou", "Tie", "BadgePlayer" };
		for(int i = 0; i < 3; i++) {
			m.resultMessages[i] = Group(t, badges[i]);
			m.resultMessages[i].gameObject.AddComponent<Image>();
		}
		m.resultSprites = Sprites(2);
		m.buttonGroup = Group(t, "Buttons");
		Btn(m.buttonGroup.transform, "Rematch", m.Rematch, "Rematch");
		Btn(m.buttonGroup.transform, "Menu", m.Menu, "Menu");
		m.friendButton = Btn(t, "Friend", m.FriendOpponent, "Add friend");
		m.friendButton.gameObject.SetActive(false);
	}

	static void Message(Transform menus) {
		MessageMenu m = MenuOf<MessageMenu>(menus, "Message");
		m.messageText = Faded(m.transform, "Text");
		m.loadingBar = Bar(m.transform);
		// The OK button is given no action here.
		m.confirmButton = Btn(m.transform, "Confirm", null, "OK");
	}

	static void Upgrade(Transform menus) {
		LiteUpgrade m = MenuOf<LiteUpgrade>(menus, "LiteUpgrade");
		m.messageText = Faded(m.transform, "Text");
		m.loadingBar = Bar(m.transform);
		m.confirmButton = Btn(m.transform, "Close", null, "Close");
		// Both store buttons call the same VisitStore method.
		m.storeButtons = new Button[] { Btn(m.transform, "AppStore", m.VisitStore, "App Store"), Btn(m.transform, "PlayStore", m.VisitStore, "Play Store") };
	}

	// The in-round HUD menu; Control's own HUD texts come with the world.
	static Button GameHud(Transform menus) {
		GameMenu m = MenuOf<GameMenu>(menus, "Game");
		// The in-round HUD and the Pause menu have fade switched off, unlike the other menus.
		m.fade = false;
		m.controls = Group(m.transform, "Controls");
		m.score = Group(m.transform, "Score");
		m.round = Group(m.transform, "Round");
		return Btn(m.controls.transform, "Pause", () => MenuControl.sharedMenu.GoToMenuFromButton("Pause"), "Pause");
	}

	static void Pause(Transform menus) {
		PauseMenu m = MenuOf<PauseMenu>(menus, "Pause");
		m.fade = false;
		Label(m.transform, "Title", "Paused");
		AudioButtons(m.transform, m.ToggleSFX, m.ToggleMusic);
		Btn(m.transform, "Resume", () => MenuControl.sharedMenu.GoToMenuFromButton("Game"), "Resume");
		Btn(m.transform, "Forfeit", m.Forfeit, "Forfeit");
	}

	static void ResultSingle(Transform menus, Button pause) {
		// ResultSingle goes through Result with full set, so it carries the medal texts; the Game
		// HUD's pause button is attached to it as well.
		ResultMenu m = Result(menus, "ResultSingle", true);
		Transform t = m.transform;
		m.pauseButton = pause;
		m.leaderboard = List(t, "Leaderboard", LeaderPrefab(), null, true);
		m.message = Obj("Message", t);
		Label(m.message.transform, "Text", "Tutorial complete!\nNow try the arcade rounds.");
		m.buttonGroup = Group(t, "Buttons");
		m.replayButton = Btn(m.buttonGroup.transform, "Replay", m.Replay, "Replay");
		m.nextButton = Btn(m.buttonGroup.transform, "Next", m.Next, "Next");
		Btn(m.buttonGroup.transform, "Menu", m.Locker, "Menu");
	}

	static void ResultForfeit(Transform menus) {
		// ResultForfeit uses MenuOf directly instead of Result, so its score, medal and total
		// fields stay unassigned and it only shows a fixed text.
		ResultMenu m = MenuOf<ResultMenu>(menus, "ResultForfeit");
		Label(m.transform, "Text", "Round forfeited");
		Btn(m.transform, "Replay", m.Replay, "Replay");
		Btn(m.transform, "Menu", m.Locker, "Menu");
	}

	static void Tutorial(Transform menus, Button pause) {
		TutorialMenu m = MenuOf<TutorialMenu>(menus, "Tutorial");
		Transform t = m.transform;
		m.pauseButton = pause;
		Add<Image>("Fade", t);
		m.panel = Group(t, "Panel");
		m.quitButton = Btn(t, "Quit", m.ExitTutorial, "Quit");
		// Each row holds a slide name, the slide text, and then any objectives. The Scoring row
		// has four entries, so it gets a Go button plus Objective1 and Objective2. Welcome has
		// only two entries, so it gets neither.
		string[][] slides = {
			new string[] { "Welcome", "Welcome to the rink! Tap to begin." },
			new string[] { "Shooting", "Pull the stick to aim and let go to shoot.", "Shot 1", "Shot 2", "Shot 3" },
			new string[] { "Wrist", "Shoot quickly after the puck arrives for a wrist shot.", "Wrist shot 1", "Wrist shot 2", "Wrist shot 3" },
			new string[] { "Scoring", "Hit targets in a row to raise the multiplier.", "Score 15 points", "Reach a x2 multiplier" },
			new string[] { "Goalie1", "A goalie guards the net: shoot past him.", "Beat the goalie 1", "Beat the goalie 2", "Beat the goalie 3" },
			new string[] { "Goalie2", "Hit the targets beside the goalie.", "Goalie target 1", "Goalie target 2", "Goalie target 3" },
			new string[] { "Ordered", "Numbered targets must be hit in order.", "In order 1", "In order 2", "In order 3" },
			new string[] { "Reinforced", "Reinforced targets take two hits.", "Reinforced 1", "Reinforced 2", "Reinforced 3" },
			new string[] { "Hazard", "Avoid the hazard targets.", "Hazard cleared 1", "Hazard cleared 2", "Hazard cleared 3" },
			new string[] { "Moving", "Moving targets slide along the boards.", "Moving target 1", "Moving target 2", "Moving target 3" },
			new string[] { "Test", "Now a real round: score what you can!", "Finish the test round" },
			new string[] { "GoodLuck", "Good luck!" },
			new string[] { "Fail", "Time is up!" },
		};
		m.slides = new CanvasGroup[slides.Length];
		for(int i = 0; i < slides.Length; i++) {
			CanvasGroup slide = Group(m.panel.transform, slides[i][0]);
			((RectTransform)slide.transform).sizeDelta = new Vector2(400, 200);
			m.slides[i] = slide;
			if(slides[i].Length > 2) {
				Btn(slide.transform, "Go", m.ShowObjectives, "Go");
				Transform objectives = Obj("Objectives", slide.transform).transform;
				// Objectives start at entry 2, and j - 1 numbers the toggles from 1.
				for(int j = 2; j < slides[i].Length; j++) Label(Tog(objectives, "Objective" + (j - 1)).transform, "Label", slides[i][j]);
			}
			Label(slide.transform, "Text", slides[i][1]);
		}
		// The FAIL enum value is used as an index into slides. It must equal the position of the
		// Fail row, the thirteenth row at index 12, or the Restart and Exit buttons land on the
		// wrong slide.
		Transform fail = m.slides[(int)TutorialMenu.SlideType.FAIL].transform;
		Btn(fail, "Restart", m.RestartTutorial, "Restart");
		Btn(fail, "Exit", m.ExitTutorial, "Exit");
	}

	static void NameInput(Transform menus) {
		NameInputMenu m = MenuOf<NameInputMenu>(menus, "NameInput");
		m.messageText = Label(m.transform, "Text", "Pick a name for the leaderboards");
		// The name field sits beside a fixed prompt text.
		m.nameInput = Field(m.transform, "Name");
		m.confirmButton = Btn(m.transform, "Confirm", m.ConfirmName, "Confirm");
		m.cancelButton = Btn(m.transform, "Cancel", m.Cancel, "Cancel");
	}
}

// The Game scene's world, built in code (the stand-in for the scene file): rink, net, goalie,
// target spawns, player, puck feed, the HUD pieces that Control uses, and the prefabs.
// Geometry: the ice is y = 0, the player shoots along +z. Player.GetAimPos aims at
// net + (aim.x * 1.25, aim.y * 0.75, -0.5), so every target sits on the plane z = 10.5 at its aim point.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class GameWorld {
	static readonly Vector3 netPos = new Vector3(0f, 0.75f, 11f);	// goal mouth centre on the goal line
	static readonly Vector3 targetPlane = new Vector3(0f, 0.75f, 10.5f);
	static readonly Vector3 targetSize = new Vector3(0.3f, 0.3f, 0.1f);
	static readonly Vector3 puckSize = new Vector3(0.15f, 0.05f, 0.15f);
	static readonly Vector3 launchPos = new Vector3(0.5f, 0.025f, 1f);	// where the player holds and shoots the puck

	// Target spot offsets from the net centre (x, y); a joystick pull of (40x, 66.7y) px aims at one.
	static readonly (string side, (string name, float x, float y)[] spots)[] sides = {
		("Left", new[]{ ("Top", -1f, 0.45f), ("Middle", -1f, 0f), ("Bottom", -1f, -0.45f) }),
		("Top", new[]{ ("Left", -0.5f, 0.6f), ("Middle", 0f, 0.6f), ("Right", 0.5f, 0.6f) }),
		("Right", new[]{ ("Top", 1f, 0.45f), ("Middle", 1f, 0f), ("Bottom", 1f, -0.45f) }),
		("Middle", new[]{ ("TopLeft", -0.5f, 0.15f), ("TopRight", 0.5f, 0.15f), ("BottomLeft", -0.5f, -0.3f), ("BottomRight", 0.5f, -0.3f) }),
	};
	// Per goalie: its body (width, height) and the four spots beside it.
	static readonly (float w, float h, (float x, float y)[] spots)[] goalies = {
		(0.7f, 1.2f, new[]{ (-0.75f, -0.3f), (0.75f, -0.3f), (-0.75f, 0.3f), (0.75f, 0.3f) }),
		(1.2f, 0.75f, new[]{ (-1f, -0.3f), (1f, -0.3f), (-0.5f, 0.3f), (0.5f, 0.3f) }),
		(1f, 1.1f, new[]{ (-0.75f, 0f), (0.75f, 0f), (-0.25f, 0.6f), (0.25f, 0.6f) }),
	};

	public static void Build() {
		Transform game = Obj("Game").transform;
		Control control = Add<Control>("Control", game);
		control.gameTransform = game;

		// Rink: boards and glass behind the net (the scuff plane z = 14.229) and along the sides.
		Transform rink = Obj("Rink", game).transform;
		Box(rink, "BoardsBack", new Vector3(0f, 0.6f, 14.329f), new Vector3(16f, 1.2f, 0.2f), "Boards");
		Box(rink, "GlassBack", new Vector3(0f, 2.2f, 14.329f), new Vector3(16f, 2f, 0.2f), "Glass");
		Box(rink, "BoardsLeft", new Vector3(-8.1f, 0.6f, 6f), new Vector3(0.2f, 1.2f, 17f), "Boards");
		Box(rink, "BoardsRight", new Vector3(8.1f, 0.6f, 6f), new Vector3(0.2f, 1.2f, 17f), "Boards");
		Box(rink, "GlassLeft", new Vector3(-8.1f, 2.2f, 6f), new Vector3(0.2f, 2f, 17f), "Glass");
		Box(rink, "GlassRight", new Vector3(8.1f, 2.2f, 6f), new Vector3(0.2f, 2f, 17f), "Glass");
		control.ads = new Ad[2];
		for(int i = 0; i < 2; i++) {
			control.ads[i] = Add<Ad>("Ad" + (i + 1), rink);
			control.ads[i].gameObject.AddComponent<MeshRenderer>();
			control.ads[i].designs = new Material[8];
			for(int d = 0; d < 8; d++) control.ads[i].designs[d] = Mat();
		}

		// Net: a 2 x 1.35 mouth on the goal line (the aim zone is wider: wide shots hit the posts or the
		// boards), netting behind, the water bottles on top (high shots clear the crossbar).
		Transform net = Add<Net>("Net", game).transform;
		net.position = netPos;
		Box(net, "PostLeft", new Vector3(-1.05f, 0.675f, 11f), new Vector3(0.1f, 1.35f, 0.1f), "Post");
		Box(net, "PostRight", new Vector3(1.05f, 0.675f, 11f), new Vector3(0.1f, 1.35f, 0.1f), "Post");
		Box(net, "Crossbar", new Vector3(0f, 1.4f, 11f), new Vector3(2.2f, 0.1f, 0.1f), "Post");
		Box(net, "Bounds", new Vector3(0f, 0.675f, 11.4f), new Vector3(2f, 1.35f, 0.4f), "NetBounds", true);
		control.net = Box(net, "Netting", new Vector3(0f, 0.675f, 11.8f), new Vector3(2.2f, 1.45f, 0.1f), "Net").gameObject.AddComponent<Cloth>();
		Box(net, "NettingLeft", new Vector3(-1.05f, 0.675f, 11.4f), new Vector3(0.05f, 1.35f, 0.8f), "Net");
		Box(net, "NettingRight", new Vector3(1.05f, 0.675f, 11.4f), new Vector3(0.05f, 1.35f, 0.8f), "Net");
		Transform bottles = Box(net, "Bottles", new Vector3(0f, 1.7f, 11.4f), new Vector3(2.2f, 0.4f, 0.8f), null, true).transform;
		bottles.gameObject.AddComponent<Pop>();
		for(int i = 0; i < 2; i++) {
			GameObject bottle = Box(bottles, "Bottle" + (i + 1), new Vector3(i == 0 ? -0.5f : 0.5f, 1.6f, 11.5f), new Vector3(0.1f, 0.25f, 0.1f), null).gameObject;
			bottle.layer = LayerMask.NameToLayer("Bottle");
			bottle.AddComponent<Rigidbody>().isKinematic = true;
			bottle.AddComponent<WaterBottle>();
		}

		// Goalie: stands in front of the goal line; its Score trigger fills the goal mouth behind its body.
		Goalie goalie = Add<Goalie>("Goalie", game);
		goalie.transform.position = new Vector3(0f, 0f, 10.8f);
		Add<MeshRenderer>("Mesh", goalie.transform);
		Collider score = Box<MeshCollider>(goalie.transform, "Score", new Vector3(0f, 0.675f, 11f), new Vector3(2f, 1.35f, 0.1f), "Score", true);
		score.enabled = false;
		goalie.materials = new Material[goalies.Length];
		for(int i = 0; i < goalies.Length; i++) goalie.materials[i] = Mat();
		control.goalie = goalie;

		// Target spawns on the plane z = 10.5, in the child order the rounds' rows follow.
		Transform spawns = Obj("TargetSpawns", game).transform;
		spawns.position = targetPlane;
		foreach(var s in sides) {
			Transform side = Obj(s.side, spawns).transform;
			side.localPosition = Vector3.zero;
			foreach(var p in s.spots) Obj(p.name, side).transform.localPosition = new Vector3(p.x, p.y, 0f);
		}
		Transform goalieSpots = Obj("Goalies", spawns).transform;
		goalieSpots.localPosition = Vector3.zero;
		for(int g = 0; g < goalies.Length; g++) {
			Transform set = Obj((g + 1).ToString(), goalieSpots).transform;
			set.localPosition = Vector3.zero;
			for(int i = 0; i < goalies[g].spots.Length; i++)
				Obj((i + 1).ToString(), set).transform.localPosition = new Vector3(goalies[g].spots[i].x, goalies[g].spots[i].y, 0f);
		}
		control.targetSpawns = spawns;
		control.targets = spawns;

		// Pucks are fed from either side along the line of the player's launch point.
		Transform puckSpawns = Obj("PuckSpawns", game).transform;
		Add<PuckSpawn>("Left", puckSpawns).transform.position = new Vector3(-6f, 0f, launchPos.z);
		Add<PuckSpawn>("Right", puckSpawns).transform.position = new Vector3(6f, 0f, launchPos.z);
		control.spawns = puckSpawns;

		// Prefabs.
		GameObject impact = Prefab("Impact");
		impact.AddComponent<ParticleSystem>();
		Effect impactEffect = impact.AddComponent<Effect>();

		GameObject puckRef = Prefab("Puck");
		puckRef.tag = "Puck";
		Rigidbody body = puckRef.AddComponent<Rigidbody>();
		body.useGravity = false;
		Puck puck = puckRef.AddComponent<Puck>();
		puck.impactParticle = impactEffect;
		puck.mesh = puckRef.AddComponent<MeshRenderer>();
		puck.mesh.material = Mat();
		puck.mesh.size = puckSize;	// Puck.height comes from the renderer's bounds
		CapsuleCollider puckCollider = puckRef.AddComponent<CapsuleCollider>();
		puckCollider.size = puckSize;
		control.puckRef = puckRef;

		GameObject targetRef = Prefab("Target");
		Target target = targetRef.AddComponent<Target>();
		target.defaultMat = Mat();
		target.reinforcedMat = Mat();
		target.hazardMat = Mat();
		target.priorityMats = new Material[] { Mat(), Mat(), Mat() };
		target.plusMat = Mat();
		target.minusMat = Mat();
		target.impactEffectRef = impact;
		targetRef.AddComponent<Animator>();
		Transform pivot = Obj("Pivot", targetRef.transform).transform;
		Box(pivot, "Board", pivot.position, targetSize, "Target").gameObject.AddComponent<MeshRenderer>();

		GameObject scoreEffectRef = Prefab("ScoreEffect");
		scoreEffectRef.AddComponent<ScoreEffect>();
		GameObject scuffRef = Prefab("Scuff");
		scuffRef.AddComponent<MeshRenderer>().material = Mat();
		scuffRef.AddComponent<Scuff>();

		GameObject[] goalieRefs = new GameObject[goalies.Length];
		for(int g = 0; g < goalies.Length; g++) {
			goalieRefs[g] = Prefab("GoalieModel" + (g + 1));
			goalieRefs[g].AddComponent<GoalieCollision>().goalieIndex = g;
			Collider c = goalieRefs[g].AddComponent<BoxCollider>();
			c.tag = "Plastic";
			c.center = new Vector3(0f, goalies[g].h / 2f, 0f);
			c.size = new Vector3(goalies[g].w, goalies[g].h, 0.2f);
		}

		ReferenceLibrary references = Add<ReferenceLibrary>("References", game);
		references.gameRefs = new GameObject[] { targetRef, scoreEffectRef, scuffRef };
		references.goalieRefs = goalieRefs;
		control.references = references;

		// Player: both gender meshes (Start destroys one), the launch trigger that receives fed pucks.
		Player player = Add<Player>("Player", game);
		foreach(string name in new[] { "MeshMan", "MeshWoman" }) {
			PlayerMesh mesh = Add<PlayerMesh>(name, player.transform);
			mesh.gameObject.AddComponent<Animator>();
			Add<SkinnedMeshRenderer>("mesh", mesh.transform).sharedMaterial = Mat();
			mesh.stick = Add<MeshRenderer>("Stick", mesh.transform);
			mesh.stick.sharedMaterial = Mat();
		}
		player.puckLaunch = Box(player.transform, "PuckLaunch", launchPos, new Vector3(1f, 0.5f, 1f), "PuckLaunch", true).transform;
		player.stickLaunchs = new Transform[] { Obj("StickLaunchMan", player.transform).transform, Obj("StickLaunchWoman", player.transform).transform };
		foreach(Transform t in player.stickLaunchs) t.position = new Vector3(launchPos.x, 0f, launchPos.z);

		control.uiCamera = Add<Camera>("UI Camera", game);

		// HUD pieces inside the menus' Game menu.
		Transform hud = FindPath("Menus/Game").transform;
		Transform scorePanel = hud.Find("Score");
		control.scoreText = Label(scorePanel, "Score", "0");
		control.multiplierText = Label(scorePanel, "Multiplier", "Mult:1");
		control.multiplierImages = new Image[] { Add<Image>("Pip1", scorePanel), Add<Image>("Pip2", scorePanel), Add<Image>("Pip3", scorePanel) };
		control.multiplierSprites = Sprites(2);
		Transform roundPanel = hud.Find("Round");
		control.roundTimeText = Label(roundPanel, "Time", "00.0");
		control.timerImage = Add<Image>("TimerBar", roundPanel);
		control.waveText = Label(Obj("Wave", roundPanel).transform, "Text");
		control.messageText = Label(Obj("Message", hud).transform, "Text");
		Transform title = Obj("Title", hud).transform;
		title.gameObject.AddComponent<TextDisplay>();
		title.gameObject.AddComponent<CanvasGroup>();
		control.titleText = Label(title, "Text");
		player.aimImage = Add<Image>("Aim", hud);

		Joystick joystick = Add<Joystick>("Joystick", hud.Find("Controls"));
		Add<Image>("Back", joystick.transform).rectTransform.sizeDelta = new Vector2(200f, 200f);
		Add<Image>("Front", joystick.transform).rectTransform.sizeDelta = new Vector2(100f, 100f);
		player.joystick = joystick;
	}

	// An axis-aligned box collider centred at a world position.
	static Collider Box(Transform parent, string name, Vector3 center, Vector3 size, string tag, bool trigger = false) {
		return Box<BoxCollider>(parent, name, center, size, tag, trigger);
	}

	static T Box<T>(Transform parent, string name, Vector3 center, Vector3 size, string tag, bool trigger = false) where T : Collider {
		T box = Add<T>(name, parent);
		box.transform.position = center;
		box.size = size;
		box.isTrigger = trigger;
		if(tag != null) box.tag = tag;
		return box;
	}

	static Material Mat() {
		return new Material((Shader)null);
	}
}

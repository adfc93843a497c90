/*
 * Controls the local shooter. At start it applies the saved body, stance and colour choices to the
 * model. It holds a received puck on the stick, moves an aim reticle toward a point near the net,
 * and launches the puck there. Receive accepts a puck only after Ready has set ready. BeginCradle
 * starts aiming, Cradle and Aim feed in stick motion and aim direction, and Shoot releases the
 * puck and resets the aiming state. Rest detaches any held puck and stops further receiving.
 */
using UnityEngine;

public class Player : MonoBehaviour {

	//Components
	private Control _control;
	public Control control{
		get{
			// Unity's overloaded bool test repeats the lookup while the cached reference is null
			// or destroyed.
			if(!_control) _control = FindObjectOfType<Control>();
			return _control;
		}
	}

	private Puck _puck;
	public Puck puck{
		get{
			return _puck;
		}
		set{
			_puck = value;
		}
	}

	/// <summary>
	/// Holds the last puck shot, so the next Shoot can check whether that shot scored.
	/// </summary>
	private Puck prevPuck;

	private bool _paused = false;
	public bool paused{
		get{
			return _paused;
		}
		set{
			_paused = value;
		}
	}
	/// <summary>
	/// Stopping aimTimer here keeps it from running on after Resume; aiming starts again only
	/// through BeginCradle.
	/// </summary>
	public void Pause(){
		paused = true;
		aiming = false;
		aimTimer.Stop();
	}
	public void Resume(){
		paused = false;
	}

	private Net _net;
	public Net net{
		get{
			if(!_net) _net = FindObjectOfType<Net>();
			return _net;
		}
	}

	private Vector2 aim;
	/// <summary>
	/// This is the radius of random jitter added in GetAimPos; at 0 the jitter term is zero.
	/// </summary>
	private float innacuracy = 0f;
	/// <summary>
	/// This scales aim per axis, so an aim of (0.4, -1) becomes an offset of (0.5, -0.75).
	/// </summary>
	private Vector2 shotZone = new Vector2(1.25f, 0.75f);
	private float power = 25f;
	/// <summary>
	/// Its percentLeft shrinks the reticle, and in the tutorial it decides the WRIST objective.
	/// </summary>
	public Timer aimTimer = new Timer(3f);

	public Transform puckLaunch;
	/// <summary>
	/// Indexed by gender, which is 0 or 1, to pick the stick point the held puck follows.
	/// </summary>
	public Transform[] stickLaunchs;
	private int gender;

	public Joystick joystick;
	public UnityEngine.UI.Image aimImage;

	private bool aiming = false;
	/// <summary>
	/// Grows by twice the frame time on each Cradle call and is reset by Shoot; the cradle bonus
	/// needs it below 0.2.
	/// </summary>
	private float cradleHold;

	private Timer cradleBonusTimer = new Timer(0.1f);
	/// <summary>
	/// When this completes, Update zeroes Cradle; while it runs, BeginCradle only succeeds if
	/// currentTime is under 0.1.
	/// </summary>
	private Timer shotCooldown = new Timer(0.2f);

	private bool _ready = false;
	public bool ready{
		get{
			return _ready;
		}
		set{
			_ready = value;
		}
	}

	private Animator _animator;
	/// <summary>
	/// This uses new to hide Component.animator and caches the first Animator found in the
	/// children.
	/// </summary>
	public new Animator animator{
		get{
			if(!_animator) _animator = GetComponentInChildren<Animator>();
			return _animator;
		}
		set{ _animator = value; }
	}

	void Start(){
		gender = PlayerPrefs.GetInt("Gender");
		// Gender 0 destroys the woman mesh; the lookup below finds the surviving child with the
		// inverse test.
		Destroy(transform.Find(gender == 0 ? "MeshWoman" : "MeshMan").gameObject);
		// Stance 0 mirrors the model by setting the X scale to -1.
		transform.localScale = new Vector3(PlayerPrefs.GetInt("Stance") == 0 ? -1 : 1, 1, 1);
		PlayerMesh pl = transform.Find(gender == 1 ? "MeshWoman" : "MeshMan").GetComponent<PlayerMesh>();
		// Writing to sharedMaterial recolours every renderer that uses this material, not just
		// this one.
		pl.mesh.sharedMaterial.SetColor("_ColorA", SwatchBoard.colors[PlayerPrefs.GetInt("ColorA")]);
		pl.mesh.sharedMaterial.SetColor("_ColorB", SwatchBoard.colors[PlayerPrefs.GetInt("ColorB")]);
		pl.mesh.sharedMaterial.SetColor("_ColorC", SwatchBoard.skinColors[PlayerPrefs.GetInt("ColorSkin")]);
		pl.mesh.sharedMaterial.SetColor("_ColorD", SwatchBoard.hairColors[PlayerPrefs.GetInt("ColorHair")]);
		pl.stick.sharedMaterial.SetColor("_ColorA", SwatchBoard.tapeColors[PlayerPrefs.GetInt("ColorTape")]);
	}

	void Update () {
		float aimAlpha = 0f;
		float aimFadeSpeed = 0.5f;

		// Cradle is 1 while holding a puck and 0 otherwise, so with no puck both aim timer and
		// reticle fade stop advancing.
		float cradleSpeed = Mathf.Sqrt(animator.GetFloat("Cradle"));

		if(aiming && puck != null){
			aimAlpha = 0.5f;
			Vector3 aimPos = GetAimPos();
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(aimPos);
			aimImage.rectTransform.anchorMin = viewportPos;
			aimImage.rectTransform.anchorMax = viewportPos;
			aimTimer.Update(Time.deltaTime * cradleSpeed * 2);
			// The scale runs from 2 at full time down to 0.2 when the timer is empty; at
			// percentLeft 0.5 it is (0.45 + 0.1) * 2 = 1.1.
			aimImage.rectTransform.localScale = Vector3.one * (aimTimer.percentLeft * 0.9f + 0.1f) * 2f;
		}
		else aimFadeSpeed = 10f;

		if(puck){
			// Keeps the puck at the stick's x and z, with its centre at half height so its base
			// sits at y = 0.
			puck.transform.position = new Vector3(stickLaunchs[gender].transform.position.x, puck.height / 2, stickLaunchs[gender].transform.position.z);
		}

		aimFadeSpeed *= cradleSpeed;

		aimImage.color = Color.Lerp(aimImage.color, new Color(aimImage.color.r, aimImage.color.g, aimImage.color.b, aimAlpha), Time.deltaTime * aimFadeSpeed);

		cradleBonusTimer.Update(Time.deltaTime);
		if(shotCooldown.Update(Time.deltaTime) == TimerStatus.COMPLETE) animator.SetFloat("Cradle", 0);
	}

	public void Ready(){
		animator.SetTrigger("Ready");
		ready = true;
	}
	public void Rest(){
		if(puck) puck.transform.parent = transform.parent;
		animator.SetTrigger("Rest");
		// Clearing Ready stops a pending trigger from sending the model back to the ready pose.
		animator.ResetTrigger("Ready");
		animator.SetFloat("Cradle", 0);
		ready = false;
	}
	public void Receive(Puck p){
		if(!ready) return;
		puck = p;
		puck.transform.parent = puckLaunch;
		// Update overrides this world position each frame to follow the stick point.
		puck.transform.localPosition = Vector3.zero;

		animator.SetFloat("Cradle", 1);
		cradleBonusTimer.Start();
	}

	public bool BeginCradle(){
		if(!shotCooldown.running || shotCooldown.currentTime < 0.1f){
			aiming = true;

			aimTimer.Start();
			
			return true;
		}
		return false;
	}
	public void Cradle(Vector3 position){
		if(!control.roundRunning){
			aiming = false;
			aimTimer.Stop();
			return;
		}
		animator.SetFloat("AimX", aim.x);

		// Any y becomes a non-positive z, so the magnitude test below ignores the sign of y.
		position = new Vector3(position.x, 0f, -Mathf.Abs(position.y));

		// Example: an input of (0.3, 0.5) becomes (0.3, 0, -0.5), whose magnitude of 0.58 passes;
		// stopping the timer limits the bonus to once per receive.
		if(cradleBonusTimer.running && cradleHold < 0.2f && position.magnitude > 0.5f){
			control.ScorePoint(1, puckLaunch.transform.position + new Vector3(0.5f, 0f, 0f), 0.5f, false);
			cradleBonusTimer.Stop();
			AudioControl.PlaySoundEffect("common_cradle");
			
		}
		cradleHold += Time.deltaTime * 2f;
	}
	public void Aim(Vector2 newAim){
		// The factor is the frame time times 10, so at 60 fps each call moves aim about a sixth of
		// the remaining gap.
		aim = Vector2.Lerp(aim, newAim, Time.deltaTime * 10f);
	}
	public void Shoot(){
		if(!control.roundRunning || paused) return;

		// This runs before prevPuck is replaced, so it judges the earlier shot.
		if(prevPuck != null && !prevPuck.validHit) control.ResetMultiplier();

		// Force a shot
		if(puck != null){
			puck.transform.parent = transform.parent;
			puck.ShootTowards(GetAimPos(), power);
			prevPuck = puck;
			puck = null;

			control.ShotMade();

			// The integer Random.Range excludes its upper bound, so this plays shot1 or shot3.
			AudioControl.PlaySoundEffect("common_shot" + (Random.Range(0, 2) == 0 ? "1" : "3"));
			animator.SetTrigger("Shoot");
			
			if(control.gameType == Control.GameType.TUTORIAL){
				if(aimTimer.percentLeft < 0.5f) MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.WRIST);
				MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.SHOOTING);
			}
		}

		// These resets run even when no puck was held.
		aiming = false;
		aimTimer.Stop();
		cradleHold = 0f;
		shotCooldown.Start();
	}
	public Vector3 GetAimPos(){
		// Jitter is drawn on every call, so the reticle and the shot only agree when innacuracy is
		// 0.
		return net.transform.position + new Vector3(0, 0f, -0.5f) + Fnc.Vec2ToVec3(new Vector2(aim.x * shotZone.x, aim.y * shotZone.y) + (Random.insideUnitCircle * innacuracy));
	}
}

/*
 * A puck's whole life, from spawn to removal. The puck is picked up by a player through the launch
 * trigger and launched by ShootTowards. Its collisions score targets, goalie goals and hazards
 * through Control, play impact sounds and destroy it. Spawned resets the per-shot flags, and a 5 s
 * shotLife removes a shot that never finishes. Setting inBounds blocks any later target or goalie
 * scoring. PuckCollision forwards events from a child collider to these handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class Puck : MonoBehaviour {

	public Effect impactParticle;

	/// <summary>
	/// The -1 sentinel means the height has not been computed yet; it is then taken once as twice
	/// the renderer's vertical extent.
	/// </summary>
	private float _height = -1f;
	public float height{
		get{
			if(_height == -1f) _height = GetComponent<Renderer>().bounds.extents.y * 2f;
			return _height;
		}
	}

	private bool _received;
	public bool received{
		get{
			return _received;
		}
		set{
			_received = value;
		}
	}
	private bool _shot;
	public bool shot{
		get{
			return _shot;
		}
		set{
			_shot = value;
		}
	}
	private bool _validHit;
	public bool validHit{
		get{
			return _validHit;
		}
		set{
			_validHit = value;
		}
	}
	private bool _inBounds;
	public bool inBounds{
		get{
			return _inBounds;
		}
		set{
			_inBounds = value;
		}
	}

	private CapsuleCollider _netCollision;
	public CapsuleCollider netCollision{
		get{
			if(!_netCollision) _netCollision = GetComponentInChildren<CapsuleCollider>();
			return _netCollision;
		}
	}
	private Control _control;
	public Control control{
		get{
			if(!_control) _control = FindObjectOfType<Control>();
			return _control;
		}
	}

	private float grey = 0.25882354f;

	private Timer shotLife = new Timer(5f);
	private Cloth net;

	/// <summary>
	/// Each cooldown counts down in Update and suppresses repeat sounds from rapid contacts.
	/// </summary>
	private float netHitCooldown = 0f;
	private float wallhitCooldown = 0f;
	private float posthitCooldown = 0f;

	void Start () {
	
	}
	public void Spawned () {
		received = false;
		shot = false;
		validHit = false;
		inBounds = false;

		hitGoalie = false;
		hitTarget = false;

		transform.localEulerAngles = Vector3.zero;
		// The puck stays on the Ghost layer until ShootTowards moves a received puck onto the Puck
		// layer.
		gameObject.layer = LayerMask.NameToLayer("Ghost");

		// A fresh timer replaces any one still running from an earlier use.
		shotLife = new Timer(5f);
	}
	public void Despawned () {
		shotLife.Stop();
	}
	
	void Update () {
		if(shotLife.Update(Time.deltaTime) == TimerStatus.COMPLETE) Remove();
		// Update the cooldowns
		if(netHitCooldown > 0f) netHitCooldown -= Time.deltaTime;
		if(wallhitCooldown > 0f) wallhitCooldown -= Time.deltaTime;
		if(posthitCooldown > 0f) posthitCooldown -= Time.deltaTime;
	}

	public void OnTriggerEnter(Collider collider){

		if(collider.gameObject.tag == "PuckLaunch" && !received){
			Player p = collider.gameObject.GetComponentInParent<Player>();
			if(p) {
				// Making the body kinematic stops physics from moving the puck while it is held.
				GetComponent<Rigidbody>().isKinematic = true;
				p.Receive(this);
				received = true;
			}
		}
		else if(collider.gameObject.tag == "NetBounds") inBounds = true;
		else if(collider.gameObject.tag == "Score"){

			// A goal counts only for a received puck that has not yet scored or entered the net
			// bounds, and only when no targets are up.
			if(received && !inBounds){
				Goalie g = collider.gameObject.GetComponentInParent<Goalie>();
				if(g && control.numTargetsUp == 0){
					g.ScoredOn();
					inBounds = true;

					Score(1, new Vector3(transform.position.x, transform.position.y, g.transform.position.z));
					if(control.gameType == Control.GameType.TUTORIAL){
						MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.GOALIE1);
					}
				}
			}
		}
	}
	public void OnCollisionEnter(Collision collision){
		// A hit counts only if the contact normal points toward -z or the puck still moves toward
		// +z.
		if(collision.gameObject.tag == "Target" && shot && !inBounds && (collision.contacts[0].normal.z < 0 || GetComponent<Rigidbody>().velocity.z > 0)){
			// This is set before Hit, so even a rejected hit ends target scoring for this puck;
			// PuckHit runs in either case.
			inBounds = true;
			Target t = collision.transform.GetComponentInParent<Target>();
			if(t.Hit(this)){
				// Bonus targets add time rather than points.
				Score(t.isBonus ? t.timeBonus : t.targetValue, collision.contacts[0].point, t.isBonus);
				if(control.gameType == Control.GameType.TUTORIAL && control.numTargetsUp == 1) {
					// The first matching property decides the objective, checked in order: lowest
					// priority, moving, reinforced, otherwise hazard.
					if(t.LowestPriority()) MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.ORDERED);
					else if(t.moving) MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.MOVING);
					else if(t.wasReinforced) MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.REINFORCED);
					else MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.HAZARD);
					
				}
				if(control.activeGoalie && control.numTargetsUp == 1){
					control.goalie.DropGoalie();
					if(control.gameType == Control.GameType.TUTORIAL) {
						MenuControl.sharedMenu.GetMenu("Tutorial").GetComponent<TutorialMenu>().CompleteObjective(TutorialMenu.SlideType.GOALIE2);
					}
				}
				RemoveEnd();
			}
			control.PuckHit();
		}
		if(collision.gameObject.tag == "Puck"){
			GetComponent<Rigidbody>().useGravity = true;
		}
		// Once more than 0.1 has passed by this timer measure, any contact restores gravity and
		// clears shot, so later contacts cannot score targets.
		if(shot && shotLife.time - shotLife.currentTime > 0.1f){
			GetComponent<Rigidbody>().useGravity = true;
			shot = false;
		}

		switch(collision.gameObject.tag){
			case "Boards":
				if(wallhitCooldown > 0f) break;
				GenerateScuff(collision.contacts[0].point);

				AudioControl.PlaySoundEffect("arena_boardHit");
				wallhitCooldown = 0.05f;
				break;
			case "Glass":
				if(wallhitCooldown > 0f) break;
				AudioControl.PlaySoundEffect("arena_glassHit");
				wallhitCooldown = 0.05f;
				break;
			case "Net":
				// The velocity is damped by 20% on every net contact, even during the sound
				// cooldown.
				GetComponent<Rigidbody>().velocity *= 0.8f;
				if(netHitCooldown > 0f) break;
				AudioControl.PlaySoundEffect("common_netHit");
				netHitCooldown = 0.75f;
				break;
			case "Plastic":
				// These two flags are shared, so a target hit also silences any later plastic
				// sound.
				if(!hitGoalie && !hitTarget) 
				{
					AudioControl.PlaySoundEffect("common_plasticGoalieHit");
					hitGoalie = true;
				}
				break;
			case "Post":
				if(posthitCooldown > 0f) break;
				SoundEffect s = AudioControl.PlaySoundEffect("common_postHit");
				// Volume is (speed / 12) squared, clamped to 0..1; a speed of 6 gives 0.25.
				if(s) s.source.volume = Mathf.Clamp(Mathf.Pow((GetComponent<Rigidbody>().velocity.magnitude / 12f), 2), 0f, 1f);
				posthitCooldown = 0.05f;
				break;
			case "Target":
				if(!hitTarget) 
				{
					AudioControl.PlaySoundEffect("common_targetHit");
					hitTarget = true;
				}
				break;
		}
	}
	private bool hitGoalie = false;
	private bool hitTarget = false;

	public void ShootTowards(Vector3 point, float power){
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().velocity = (point - transform.position).normalized * power;
		// A puck that was never received is launched but keeps gravity, never starts shotLife and
		// is never marked shot.
		if(received) {
			shot = true;
			GetComponent<Rigidbody>().useGravity = false;
			shotLife.Start();
			gameObject.layer = LayerMask.NameToLayer("Puck");
		}
	}
	public void AddNetCollision(Cloth _net){
	}
	public void RemoveNetCollision(){
	}
	public void Score(int val, Vector3 position, bool isBonus = false){
		Effect e = Instantiate(impactParticle);
		e.transform.position = position;

		if(!isBonus)
			control.ScorePoint(val, position);
		else control.ScoreTime(val, position);
		// validHit tells Player that this shot scored, which keeps the multiplier from being
		// reset.
		validHit = true;
	}
	public void HitHazard(){
		// A hazard takes 2 points but still sets validHit through Score.
		Score(-2, transform.position);
		AudioControl.PlaySoundEffect("common_hazard");
	}
	public void Remove(){
		RemoveEnd();
	}
	public void UpdateRemove(float value){
		// The value becomes the alpha of the instance material's grey colour.
		mesh.material.color = new Color(grey, grey, grey, value);
	}
	public MeshRenderer mesh;
	public void RemoveEnd(){
		RemoveNetCollision();
		Destroy(gameObject);
	}

	public void GenerateScuff(Vector3 position){
		var scuff = PoolManager.Spawn<Scuff>(null, null);
		scuff.transform.parent = transform.parent;
		// z is fixed to a constant while x and y follow the contact point.
		scuff.transform.position = new Vector3(position.x, position.y, 14.229f);
	}
}

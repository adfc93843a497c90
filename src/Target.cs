/*
 * Pooled puck target that can be plain, reinforced, hazardous, priority-linked, moving or carrying
 * a time bonus, with each state shown by swapping the mesh material. Spawned resets every state
 * field, timer and tween so a reused instance starts plain, and the setup methods then layer
 * states on top. Hit decides from the state whether a puck scores, and GetHit plays the hit
 * animation and starts a short timer whose completion makes Update despawn the target. Moving
 * targets go back and forth between limits found by BeginMove, driven by chained iTween moves.
 */
using UnityEngine;

public class Target : MonoBehaviour 
{
    Control _control = null;

    /// <summary>
    /// Looked up once with FindObjectOfType and cached; LowestPriority reads its activeTargets.
    /// </summary>
    public Control control 
    {
        get { if(!_control) { _control = FindObjectOfType<Control>(); } return _control; }
    }

    private bool _hit = false;

    public bool hit
    {
        get { return _hit; }
        set { _hit = value; }
    }

    public Material defaultMat = null;
    public Material reinforcedMat = null;
    public Material hazardMat = null;
    public Material[] priorityMats = null;
    public Material plusMat = null;
    public Material minusMat = null;

    public GameObject impactEffectRef = null;

    // DATA
    private bool _reinforced = false;
    private bool _wasReinforced = false;
    private bool _hazardous = false;
    private int _targetValue = 1;

    // PRIORITY
    private int _priority = 0;
    private bool _moving = false;
    private Vector3 limitA = Vector3.zero;
    private Vector3 limitB = Vector3.zero;
    private int moveDir = 1;
    private float moveSpeed = 0.5f;

    // REWARD
    private int _timeBonus = 0;
    /// <summary>
    /// Three-second countdown started by SetTimeBonus; when it completes, Update calls Reset, which
    /// makes the target take a hit.
    /// </summary>
    Timer bonusTimer = new Timer(3f);

    public bool reinforced
    {
        get { return _reinforced; }
        set { _reinforced = value; }
    }
    public bool wasReinforced
    {
        get { return _wasReinforced; }
        set { _wasReinforced = value; }
    }
    public bool hazardous
    {
        get { return _hazardous; }
        set { _hazardous = value; }
    }

    public int targetValue
    {
        get { return _targetValue; }
        set { _targetValue = value; }
    }
    public int priority
    {
        get { return _priority; }
        set { _priority = value; }
    }
    public bool hasLink
    {
        get { return priority > 0; }
    }
    public bool moving
    {
        get { return _moving; }
        set { _moving = value; }
    }
    public int timeBonus
    {
        get { return _timeBonus; }
        set { _timeBonus = value; }
    }
    public bool isBonus
    {
        get { return timeBonus != 0; }
    }

    /// <summary>
    /// Short countdown started by GetHit; while it runs, Hit ignores further pucks, and its
    /// completion despawns the target.
    /// </summary>
    Timer hitTimer = new Timer(0.1f);
    
    private MeshRenderer _mesh = null;
    public MeshRenderer mesh
    {
        get
        {
            if (!_mesh)
            {
                // Lazily cached from the first MeshRenderer under the child named Pivot; every
                // material swap goes through it.
                _mesh = transform.Find("Pivot").GetComponentInChildren<MeshRenderer>();
            }
            return _mesh;
        }
    }

	void Start () 
    {
	}

    public void Spawned()
    {
        wasReinforced = reinforced = moving = hazardous = hit = false;

        targetValue = 1;
        priority = 0;

        limitA = limitB = Vector3.zero;

        timeBonus = 0;
        bonusTimer.Stop();
        
        mesh.material = defaultMat;

        hitTimer.Stop();
        iTween.Stop(gameObject);
    }

    public void Despawned()
    {
        if (moving) { iTween.Stop(gameObject); }
    }

    public void Initialize()
    {
        // Cancels the parent's z rotation on the mesh, e.g. a parent at 90 degrees gives the mesh
        // -90.
        mesh.transform.localEulerAngles = new Vector3(0, 0, -transform.parent.localEulerAngles.z);
    }
	
    void Update()
    {
        if (hitTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE)
        {
            PoolManager.Despawn<Target>(this);
        }
        if (bonusTimer.Update(Time.deltaTime) == TimerStatus.COMPLETE)
        {
            Reset();
        }
    }

    /// <summary>
    /// Returns true only for a scoring hit. A priority target scores only if no target with a lower
    /// positive priority is active; a reinforced one loses its reinforcement and marks the puck's
    /// hit valid without scoring; a hazardous one notifies the puck and breaks without scoring.
    /// </summary>
    public bool Hit(Puck puck)
    {
        if (!hitTimer.running)
        {
            if (priority > 0)
            {
                if (!LowestPriority())
                {
                    return false;
                }
            }
            else if (reinforced)
            {
                UnReinforce();
                puck.validHit = true;
                return false;
            }
            else if (hazardous)
            {
                puck.HitHazard();
                GetHit();
                return false;
            }
            GetHit();

            Effect effect = Instantiate<GameObject>(impactEffectRef).GetComponent<Effect>();
            // The effect appears at the puck's x and y but at the target's depth.
            effect.transform.position = new Vector3(puck.transform.position.x, puck.transform.position.y, transform.position.z);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: with active priorities 1 and 2, the priority-2 target returns false until the
    /// priority-1 target is gone from activeTargets; priority 0 always returns false.
    /// </summary>
    public bool LowestPriority()
    {
        if (priority == 0) { return false; }

        foreach (Target target in control.activeTargets)
        {
            if (target.priority < priority && target.priority > 0)
            {
                return false;
            }
        }

        return true;
    }

    public void Reset()
    {
        GetHit();
    }

    public void SetPriority(int p)
    {
        // Outside play mode the target is reset first, so an editor setup starts from plain state;
        // this also clears any earlier priority, reinforcement or hazard.
        if (!Application.isPlaying) { Spawned(); }

        priority = p;
        // The score value equals the priority; 1 to 3 pick priorityMats[p - 1], e.g. 2 uses
        // priorityMats[1], so a priority of 3 needs three entries.
        targetValue = priority;

        switch (p)
        {
            default:
                mesh.material = defaultMat;
                break;
            case 1:
            case 2:
            case 3:
                mesh.material = priorityMats[p - 1];
                break;
        }
    }
    public void Reinforce()
    {
        if (!Application.isPlaying) { Spawned(); }

        reinforced = true;
        wasReinforced = true;

        mesh.material = reinforcedMat;

        targetValue = 3;
    }
    public void UnReinforce()
    {
        if (!Application.isPlaying) { Spawned(); }

        reinforced = false;

        mesh.material = defaultMat;
    }

    public void MakeHazardous()
    {
        if (!Application.isPlaying) { Spawned(); }

        hazardous = true;

        mesh.material = hazardMat;
    }

    public void GetHit()
    {
        // Guard so a target already hit does not retrigger the animation or restart the despawn
        // timer.
        if (hit) { return; }
        GetComponentInChildren<Animator>().SetTrigger("Hit");
        hitTimer.Start();
        hit = true;
    }

    // PRIORITY
    public void BeginMove()
    {
        moving = true;

        // Bounding box of the positions of every child of the grandparent, that is the target's
        // parent and its siblings.
        float xMin = float.PositiveInfinity;
        float xMax = float.NegativeInfinity;
        float yMin = float.PositiveInfinity;
        float yMax = float.NegativeInfinity;

        foreach (Transform child in transform.parent.parent)
        {
            if (child.transform.position.x < xMin) { xMin = child.transform.position.x; }
            if (child.transform.position.x > xMax) { xMax = child.transform.position.x; }
            if (child.transform.position.y < yMin) { yMin = child.transform.position.y; }
            if (child.transform.position.y > yMax) { yMax = child.transform.position.y; }
        }

        // Movement runs along the wider axis and keeps the target's other coordinates: e.g. a span
        // of 4 in x and 2 in y gives a horizontal track from xMin to xMax.
        if ((xMax - xMin) > (yMax - yMin))
        {
            limitA = new Vector3(xMin, transform.position.y, transform.position.z);
            limitB = new Vector3(xMax, transform.position.y, transform.position.z);
        }
        else
        {
            limitA = new Vector3(transform.position.x, yMin, transform.position.z);
            limitB = new Vector3(transform.position.x, yMax, transform.position.z);
        }

        // In the editor only the limits are computed, for the gizmo; no tween starts.
        if (!Application.isPlaying) { return; }

        Move();
    }

    public void Move()
    {
        // At either end the direction turns back; anywhere between, Fnc.RandomDir picks it.
        if ((transform.position - limitA).magnitude < 0.1f)
        {
            moveDir = 1;
        }
        else if ((transform.position - limitB).magnitude < 0.1f)
        {
            moveDir = -1;
        }
        else
        {
            moveDir = Fnc.RandomDir();
        }

        Vector3 dest = (moveDir == 1 ? limitB : limitA);
        // Constant speed: a 4-unit leg at 0.5 units per second takes 8 seconds, and oncomplete
        // calls Move again to continue back and forth.
        float time = ((dest - transform.position).magnitude / moveSpeed);
        iTween.MoveTo(gameObject, iTween.Hash("position", dest, "time", time, "easetype", "linear",
                                                  "oncompletetarget", gameObject, "oncomplete", "Move"));
    }
    // REWARD

    public void SetTimeBonus(int plusOrMinus)
    {
        // Any positive argument gives +5; zero or negative gives -5.
        timeBonus = 5 * (plusOrMinus > 0 ? 1 : -1);
        bonusTimer.Start();
        mesh.material = plusOrMinus > 0 ? plusMat : minusMat;
    }

    public void OnDrawGizmos()
    {
        if (!moving) { return; }


        Gizmos.color = Color.green;

        if (transform.childCount > 0)
        {
            Vector3 offset = transform.GetChild(0).transform.position - transform.position;

            // Box centred between the limits, shifted by the first child's offset and padded by
            // 0.05 on each axis so a one-axis track stays visible.
            Gizmos.DrawCube(limitA + ((limitB - limitA) / 2) + offset, (limitB - limitA) + (Vector3.one * 0.05f));
        }
    }
}

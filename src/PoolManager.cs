using UnityEngine;

public class PoolManager : MonoBehaviour
{
	Control _control;
	public Control control {
		get{ 
			if (! _control)
				_control = FindObjectOfType (typeof(Control)) as Control;
			return _control; 
		}
		set{ _control = value; }
	}

	/// <summary>
	/// Lazily created singleton that is parented under the Control object when first accessed.
	/// </summary>
	static PoolManager _poolManager;
	public static PoolManager poolManager {
		get {
			if (! _poolManager) {
				_poolManager = new GameObject ().AddComponent<PoolManager> ();
				_poolManager.name = "PoolManager";
				_poolManager.transform.parent = _poolManager.control.transform;
			}
			return _poolManager;
		}
	}

	/// <summary>
	/// Cached list of pool transforms; it includes this object's own transform because
	/// GetComponentsInChildren returns the root as well.
	/// </summary>
	Transform[] _pools;
	public Transform[] pools {
		get {
			if (_pools == null)
				_pools = GetComponentsInChildren<Transform> (true);
			return _pools;
		}
		set {
			_pools = value;
		}
	}

	void Start ()
	{

	}

	void Update ()
	{

	}

	/// <summary>
	/// When no pool is given, the pool named after the component's type is used and is created if
	/// it does not exist.
	/// </summary>
	public static void Despawn <T>(T despawned, Transform pool = null) where T : Component
	{
		if (pool == null) {
			pool = poolManager.GetPool (typeof(T).ToString ());
		}
        if (Application.isPlaying)
        {
            // The Despawned message is skipped outside play mode.
            despawned.SendMessage("Despawned");
        }
		// Reparenting under a pool object that is inactive hides the despawned object.
		despawned.transform.parent = pool;
	}

	/// <summary>
	/// Takes an object out of the pool, or makes a new one when the pool is empty, and sends it
	/// Spawned. When no pool is given, the pool named after the component's type is used.
	/// </summary>
	public static T Spawn <T>(Transform pool = null, GameObject reference = null) where T : Component
	{
		if (pool == null) {
			pool = poolManager.GetPool (typeof(T).ToString ());
		}
		T spawned = pool.childCount > 0 ? pool.GetChild (0).GetComponent<T> () : Create<T> (reference);
		spawned.transform.parent = null;
		spawned.SendMessage ("Spawned");
		return spawned;
	}

	/// <summary>
	/// Fills the pool with count new objects.
	/// </summary>
	public static void PrePool <T>(int count, Transform pool, GameObject reference) where T : Component
	{
		if (pool == null) {
			pool = poolManager.GetPool (typeof(T).ToString ());
		}
		for (int i = 0; i < count; i++) {
			Create<T> (reference).transform.parent = pool;
		}
	}

	/// <summary>
	/// A copy of reference, or of the library's game reference for T when none is given.
	/// </summary>
	static T Create <T>(GameObject reference) where T : Component
	{
		if (reference == null) {
			reference = poolManager.control.references.GetGameRef<T> ();
		}
		return Instantiate (reference).GetComponent<T> ();
	}
	
	public Transform GetPool (string name)
	{
		// Find the pool and return it if it exists
		foreach (Transform t in pools) {
			if (t.gameObject.name == name)
				return t;
		}
		
		// Create a new pool and return it if a pool was not found
		GameObject o = new GameObject ();
		o.transform.parent = transform;
		o.name = name;
		o.gameObject.SetActive (false);
		// The cache is cleared so that the next lookup also finds the new pool.
		pools = null;
		return o.transform;
	}

	/// <summary>
	/// Every cached transform is destroyed, and that includes this manager's own object.
	/// </summary>
	public void Clear ()
	{
		foreach (Transform p in pools) {
			Destroy (p.gameObject);
		}
	}
}

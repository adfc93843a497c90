// Stand-in for UnityEngine.EventSystems: the event data the game's pointer handlers take.
namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
	}

	public class BaseEventData {
	}

	public class PointerEventData : BaseEventData {
		public Vector2 position { get; set; }
	}
}

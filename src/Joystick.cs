/*
 * An on-screen joystick for aiming. BeginHold, Drag and EndHold come from UI pointer events. Drag
 * clamps the finger's offset from the knob's start to dragLimit and stores it as an angle and a
 * 0–1 strength. Each frame, Update turns those back into an aim vector for the player and eases
 * the knob toward the offset. It also tints the pad green while held and shoots on mouse clicks in
 * the left half of the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour 
{
	Vector3 startPosition;
	
	/// <summary>
	/// x holds the angle in radians from Atan2, and y the drag length as a fraction of dragLimit,
	/// from 0 to 1.
	/// </summary>
	Vector2 _coordinates = new Vector2(0, 0);
	public Vector2 coordinates {
		get { return _coordinates; }
		set { _coordinates = value; }
	}
	
	Image _back;
	public Image back {
		get { 
			if (! _back)
				_back = transform.Find("Back").GetComponent<Image>();
			return _back; 
		}
	}

	Image _front;
	public Image front {
		get { 
			if (! _front)
				_front = transform.Find("Front").GetComponent<Image>();
			return _front; 
		}
	}
	
	Control _control;
	public Control control {
		get { 
			if (! _control)
				_control = FindObjectOfType (typeof(Control)) as Control;
			return _control; 
		}
	}
	
	bool dragged;
	
	Vector3 drag = Vector3.zero;
	float dragLimit;

	float deviceScale = 1.0f;
	
	void Start () 
	{
		// Height in inches: for example, 1920 pixels at 480 dpi gives 4, which takes the tablet
		// branch.
		float physicalHeight = Screen.height/Screen.dpi;
		
		if (physicalHeight < 3.1f) {
			Debug.Log ("Phone");
            // Move control pad to bottom left corner for phones
			deviceScale = 1.4f;
			GetComponent<RectTransform>().anchoredPosition = new Vector3 (10, 50, 0);
		} else {
			Debug.Log ("Tablet");
            // Move control pad to bottom left corner for tablets
			deviceScale = 1f;
			GetComponent<RectTransform>().anchoredPosition = new Vector3 (25, 80, 0);
		}
		transform.localScale = Vector3.one * deviceScale;
		
		startPosition = Vector3.zero;
		// The knob may travel half the width difference between back and front, in screen pixels;
		// for example, widths 200 and 80 at scale 1.4 and canvas factor 1 give 84.
		dragLimit = deviceScale * FindObjectOfType<Canvas> ().scaleFactor * (back.GetComponent<RectTransform>().rect.width - front.GetComponent<RectTransform>().rect.width)/2;

	}

	void Update () 
	{
		// Return until the joystick is initialized
		if (startPosition == Vector3.zero)
			return;

		// Get touches
		Touch[] touches = Input.touches;

		// Update player aim
		control.player.Aim (new Vector2(Mathf.Cos (coordinates.x), Mathf.Sin (coordinates.x)) * coordinates.y);

		// Mouse Shooting
		if (Input.GetMouseButtonDown (0) && touches.Length == 0 && control.player.ready) {
			// Only clicks on the left half of the screen shoot.
			if (Input.mousePosition.x < Screen.width / 2f)
				control.player.Shoot ();
		}


		front.transform.position = Vector3.Lerp (front.transform.position, startPosition + drag, Time.deltaTime * 25);
		// Eases toward green while held and toward gray when released, so any color set by
		// SetAlpha is gradually replaced once the joystick is initialized.
		back.color = Color.Lerp (back.color, dragged ? new Color (0, 1, 0, 0.27058825f) : new Color(94/255f,94/255f,94/255f, 0.27058825f), Time.deltaTime*2);
	}
	
	public void BeginHold (BaseEventData data)
	{
		// Touches are ignored, and startPosition stays unset, while no round is running.
		if (! control.roundRunning)
			return;

		// Set the startposition only when the knob is first touched
		if (startPosition == Vector3.zero)
			startPosition = front.transform.position;

		dragged = true;
		Drag (data);
	}
	
	public void Drag (BaseEventData data)
	{
		if (! dragged)
			return;
		
		PointerEventData eventData = data as PointerEventData;
		// Clamping keeps the knob inside the pad however far the finger moves.
		drag = Vector3.ClampMagnitude(Fnc.Vec2ToVec3 (eventData.position) - startPosition, dragLimit);
		coordinates = new Vector2(Mathf.Atan2(drag.y, drag.x), drag.magnitude / dragLimit);
	}
	
	/// <summary>
	/// Only dragged is cleared here, so drag and coordinates keep their last values.
	/// </summary>
	public void EndHold ()
	{
		if (! dragged)
			return;
		// Release the knob
		dragged = false;
	}

    public void SetAlpha(float alpha)
    {
        back.color = new Color(0, 0, 0, 0.2f*alpha);
        front.color = new Color(1, 0, 0, alpha);
    }
}

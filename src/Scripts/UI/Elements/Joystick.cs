/*
 * An NGUI touch joystick. OnPress puts the background at the touch point, converted from screen
 * pixels to UI units centred on the screen. OnDrag keeps the knob within maxDist of that point,
 * and GetDirection turns the offset into a vector of length 0..1. It follows only the touch id
 * that pressed first, and pausing the game resets it.
 */
using UnityEngine;
using System.Collections;

public class Joystick : MonoBehaviour
{
	private const int NO_TOUCH = -1;

	private bool isPressed;
	private int touchIndex = NO_TOUCH;
	private float maxDist;
	private float minHeight	;
	private Vector3 initialPos;
	public GameObject joystickImage;
	public GameObject joystickBG;

	private bool isShiftClicked;
	private Coroutine shiftRelease;

	void Awake ()
	{
		minHeight   = GameObject.Find ("UI Root").GetComponent<UIRoot> ().minimumHeight;
		joystickImage = GameObject.Find ("joystickImage");
		joystickBG  = GameObject.Find ("joystickBG");
		// Screen.height/7 is integer division. For example, height 1080 and minHeight 720 give 154
		// × 720/1080 ≈ 102.7 UI units.
		maxDist	= (Screen.height/7)*(minHeight/Screen.height);
		joystickBG.GetComponent<UITexture>().SetDimensions((int)maxDist, (int)maxDist);
	}

    void Start()
    {
        GameController.Instance().OnPause += OnPause;
    }

    private void OnPause(bool obj)
    {
        if (obj)
        {
            Reset();
        }
    }

	void OnDrag (Vector2 delta)
	{
	    // Other fingers are ignored while a touch owns the joystick.
	    if (touchIndex != NO_TOUCH && touchIndex != UICamera.currentTouchID)
	        return;

		if (isPressed) {
			// This is initialPos minus the clamped offset, so the knob follows the finger but
			// stays within maxDist of the press point.
			joystickImage.transform.localPosition = initialPos - Vector3.ClampMagnitude ( initialPos - ((new Vector3(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y) - new Vector3(Screen.width*0.5f, Screen.height*0.5f))*(minHeight/Screen.height)), maxDist);
		}
	}

	void OnPress(bool value)
	{
	    if (touchIndex != NO_TOUCH && touchIndex != UICamera.currentTouchID)
	        return;

		isPressed = value;
		if (value) {
		    touchIndex = UICamera.currentTouchID;
            Transform bgTrans = joystickBG.transform;
            initialPos = bgTrans.localPosition = (UICamera.currentTouch.pos - new Vector2 (Screen.width * 0.5f, Screen.height * 0.5f)) * (minHeight / Screen.height);
			joystickImage.transform.localPosition = initialPos;
		} else {
		    touchIndex = NO_TOUCH;
			joystickImage.transform.localPosition = initialPos;
		}
	}

	public Vector2 GetDirection ()
	{
		if (!isPressed) {
			return Vector2.zero;
		}
		// Returns initialPos minus the knob position, scaled by maxDist, so its length runs from 0
		// to 1.
		return Vector2.ClampMagnitude(initialPos - joystickImage.transform.localPosition, maxDist)/maxDist;
	}

	IEnumerator ShiftRelease ()
	{
		yield return new WaitForSeconds(0.8f);
		isShiftClicked = false;
	}

	/// <summary>
	/// Centres the knob and frees the touch lock so that any finger can press next.
	/// </summary>
	public void Reset ()
	{
	    isPressed = false;
        touchIndex = NO_TOUCH;
        joystickImage.transform.localPosition = initialPos;
	}
}

/*
 * Turns touch drags into a one-shot camera axis and places the main camera for dialogs and desk
 * sitting. Scene anchors, the player and the camera's TweenPosition are looked up through a
 * delayed call from Start, so the dialog and desk methods must not run before it fires. Dialog
 * placement sphere-casts from the player's head toward the right and left talk anchors. It prefers
 * the right anchor, falls back to the left, and leaves the camera in place when both are blocked.
 * Entering a dialog also turns off FancyCamera and this component's input flag.
 */
using UnityEngine;

public class TouchCamera : MonoBehaviour {
    /// <summary>
    /// Reading consumes the value: the getter returns the stored drag and resets it to zero, so a
    /// second read before the next drag gets zero.
    /// </summary>
    public Vector2 Axis {
        get {
            Vector2 a = axis;
            axis = Vector2.zero;
            return a;
        }
        set { axis = value; }
    }

    private float dragSpeed = 0.005f;

    public bool isPressed;
    public bool isInputEnabled = true;

    private Camera mainCamera;
    private Transform cameraPivot;
    private Transform cameraAnchorTalkRight;
    private Transform cameraAnchorTalkLeft;
    private Transform cameraAnchorSitDesk;
    private TweenTransform tween;
    private Vector3 initialPos;
    private Quaternion initialRot;
    private Transform player;
    private Transform head;
    private TweenPosition mainCameraTweenPos;
    private Vector2 axis;
    private float shakeIntensity = 1f;

    public static TouchCamera Instance() {
        return GameObject.Find("TouchCamera").GetComponent<TouchCamera>();
    }

    void Start() {
        // The lookups go through a delayed call rather than running at once, so every one of these
        // fields stays null until it fires.
        StartCoroutine(Actions.DelayCall(() => {
            mainCamera = Camera.main;
            cameraPivot = GameObject.Find("CameraPivot").transform;
            cameraAnchorTalkRight = GameObject.Find("CameraAnchorTalkRight").transform;
            cameraAnchorTalkLeft = GameObject.Find("CameraAnchorTalkLeft").transform;
            player = GameObject.FindWithTag(Tags.Player).transform;
            head = player.transform.Find("CameraAnchor");
            initialPos = cameraPivot.localPosition;
            initialRot = cameraPivot.localRotation;
            mainCameraTweenPos = mainCamera.GetComponent<TweenPosition>();
            mainCameraTweenPos.AddOnFinished(new EventDelegate(this, "OnTweenFinished"));
        }, 1));
    }

    void OnDrag(Vector2 delta) {
        // The drag is divided by 0.5% of the screen width: on a 1000-pixel-wide screen, a 10-pixel
        // drag gives an axis of 2.
        Axis = delta / (Screen.width * dragSpeed);
    }

    void OnPress(bool value) {
        isPressed = value;
    }

    public void SetCameraForDialog(bool value) {
        float d = Vector3.Distance(head.position, cameraAnchorTalkRight.position);
        RaycastHit hit;
        // The mask skips the player layer so the player's own colliders do not count. Both casts
        // use the head-to-right-anchor distance, and a miss leaves hit.collider null.
        Physics.SphereCast(new Ray(head.position, cameraAnchorTalkRight.position - head.position), 0.35f, out hit, d, ~(1 << Tags.PlayerLayer));
        bool isRightBlocked = hit.collider != null;
        RaycastHit hit2;
        Physics.SphereCast(new Ray(head.position, cameraAnchorTalkLeft.position - head.position), 0.35f, out hit2, d, ~(1 << Tags.PlayerLayer));
        bool isLeftBlocked = hit2.collider != null;
        // If the right side is free, the camera uses the right anchor; if only the left is free,
        // it uses the left; if both are blocked, null is passed, which only switches modes without
        // moving the camera.
        SetCameraForDialog(value, isRightBlocked ? (isLeftBlocked ? null : cameraAnchorTalkLeft) : cameraAnchorTalkRight);
    }

    public void SetCameraForDialog(bool value, Transform trans) {
        mainCamera.GetComponent<FancyCamera>().enabled = !value;
        isInputEnabled = !value;
        if (trans != null) {
            mainCamera.transform.position = trans.position;
            mainCamera.transform.rotation = trans.rotation;
        }
    }

    public void SetCameraForDialog(bool value, Vector3 pos, Quaternion rot) {
        mainCamera.GetComponent<FancyCamera>().enabled = !value;
        isInputEnabled = !value;
        mainCamera.transform.position = pos;
        mainCamera.transform.rotation = rot;
    }

    public void SetCameraForDesk(bool value, Transform anchor) {
        isInputEnabled = !value;
        cameraAnchorSitDesk = anchor;
        if (value) {
            mainCamera.transform.position = cameraAnchorSitDesk.position;
            mainCamera.transform.rotation = cameraAnchorSitDesk.rotation;
            // Setting the tween's from and to to the same point makes any running TweenPosition
            // hold the camera at the desk anchor.
            mainCameraTweenPos.to = mainCameraTweenPos.from = mainCamera.transform.position;
        }
        else
            mainCameraTweenPos.enabled = false;
    }
}

/*
 * Third-person orbit camera that follows the object tagged Player. Start subscribes to Account's
 * camera style and distance events, which OnDestroy unsubscribes. It may play a two-second intro
 * tween from a scene anchor while this component and player input are off, and it turns the Camera
 * on after 0.3 s. Each LateUpdate sphere-casts from the head anchor toward the camera to shorten
 * the orbit on obstruction. It then builds a rotation from touch input, plus head movement in
 * action style, and places the camera behind the player.
 */
using UnityEngine;

public class FancyCamera : MonoBehaviour
{

	/// <summary>
	/// Set to the last instance to run Awake, with no check for an existing one.
	/// </summary>
	public static FancyCamera instance;
	public float Y_OFFSET = 3;

	public const float RAY_OFFSET = 0.35f;
	private float MIN_DIST = 1;
	private float currentMinDist;
	private float currentMaxDist;
	
	public float distance = 6;
	private const float clampYrot = 60;
	
	private const float LERP_SPEED = 3;

	private Vector3 prevPos;

	private Transform player;
	private Transform head;
	private TouchCamera touchCamera;
	private Account.CameraStyle camStyle;

	public Camera cam;
	private void Awake()
	{
		instance = this;
	}
	
	void Start()
	{
		Account.OnCameraStyleChanged += OnCameraStyleChanged;
		OnCameraStyleChanged(Account.Camera_Style);
		// Needs an object tagged Player with a child named CameraAnchor, because head feeds every
		// raycast and the intro pose.
		player = GameObject.FindWithTag("Player").transform;
		head = player.transform.Find("CameraAnchor");
		
		
		distance = Account.CameraDistance;
		FixCameraPosAtStart();
		
		// Turns the Camera component on 0.3 s after Start, once the intro setup has run.
		StartCoroutine(Actions.DelayCall(() => 
		                                 {
			cam.enabled = true;
		}, 0.3f));
		
		prevPos = head.position;


		touchCamera = GameObject.Find("TouchCamera").GetComponent<TouchCamera>();

		Account.OnCameraDistanceChanged += OnCameraDistanceChanged;
	}

	private void OnDestroy()
	{
		Account.OnCameraDistanceChanged -= OnCameraDistanceChanged;
		Account.OnCameraStyleChanged -= OnCameraStyleChanged;
	}
	
	private void OnCameraDistanceChanged(float obj)
	{
		distance = Account.CameraDistance;
	}

	private void OnCameraStyleChanged(Account.CameraStyle obj)
	{
		camStyle = Account.Camera_Style;
	}

	void Update()
	{
		///////////CHANGE DISTANCE///////////
		if (Input.GetKeyDown(KeyCode.V))
		{
			// Steps the distance up by one and wraps back to 3 once it would pass 6, e.g. 5
			// becomes 6 and then 6 becomes 3.
			Account.CameraDistance = Account.CameraDistance + 1f > 6 ? 3 : Account.CameraDistance + 1f; 
		}
	}
	
	void LateUpdate()
	{
		////////////// fix lags
		if (Time.deltaTime == 0)
			return;
		//////////////

		RaycastDistance();
		
		// Touch x changes yaw and touch y is subtracted from pitch; both are ignored while touch
		// input is disabled.
		Vector2 axis = touchCamera.isInputEnabled ? touchCamera.Axis : Vector2.zero;
		Quaternion rotation = new Quaternion();
		Vector3 position = new Vector3();
		if (camStyle == Account.CameraStyle.classic)
		{
			// 0 < angle < 180
			float rotationX = transform.eulerAngles.x - axis.y;
			// Pitch stays in 0..60 (looking down) or 300..360 (looking up), e.g. 65 becomes 60 and
			// 290 becomes 300; a result below zero such as 2 - 5 = -3 is kept as -3.
			rotationX = (rotationX < 180 && rotationX > 0) ? Mathf.Clamp(rotationX, 0, clampYrot) : (rotationX < 0 ? Mathf.Clamp(rotationX, -clampYrot, 0) : Mathf.Clamp(rotationX, 360-clampYrot, 360));
			
			rotation = Quaternion.Euler(rotationX, transform.eulerAngles.y + axis.x, 0);
			
			// The orbit centre is Y_OFFSET above the player's pivot, and the camera sits
			// currentMaxDist back along its view direction.
			position = player.position + (Vector3.up * Y_OFFSET) - rotation * Vector3.forward * currentMaxDist;
		} else if (camStyle == Account.CameraStyle.action)
		{
			// The change in direction from the camera to the head since last frame; while the
			// screen is not pressed, this makes the camera turn to follow the head's motion.
			Vector3 headMovement = Quaternion.LookRotation(head.position - transform.position).eulerAngles-Quaternion.LookRotation(prevPos - transform.position).eulerAngles;
			if (!touchCamera.isPressed)
			{
				axis += new Vector2( headMovement.y, -headMovement.x);
			}

            float rotationX = transform.eulerAngles.x - axis.y;
            rotationX = (rotationX < 180 && rotationX > 0) ? Mathf.Clamp(rotationX, 0, clampYrot) : (rotationX <= 0 ? Mathf.Clamp(rotationX, -clampYrot, 0) : Mathf.Clamp(rotationX, 360 - clampYrot, 360));

			rotation = Quaternion.Euler(new Vector3(rotationX, transform.eulerAngles.y + axis.x, 0));
			
			position = player.position + (Vector3.up * Y_OFFSET) - rotation * Vector3.forward * currentMaxDist;

			prevPos = head.position;
		}

		transform.rotation = rotation;
		transform.position = position;
	}
	
	private void RaycastDistance()
	{
		bool _hitted = false;
		float _newDist = distance;
		RaycastHit _hit;
		// Casts from the head toward the camera's current position, up to the full distance,
		// ignoring the player layer so the player's own colliders never shorten the orbit.
		Physics.SphereCast(
			new Ray(head.position, transform.position - head.position), 
			RAY_OFFSET,
			out _hit,
			distance,
			~(1 << Tags.PlayerLayer)
			);

		Debug.DrawRay(
			head.position, 
			transform.position - head.position,
			Color.red, 0.1f
			);
		_hitted = _hit.collider != null;
		
		if (_hitted)
		{
			_newDist = Mathf.Min(_hit.distance, _newDist);
			// Example: with distance 6 and a hit at 0.7, currentMinDist becomes 0.7 and
			// currentMaxDist becomes MIN_DIST 1, so the orbit never closes in below 1.
			currentMinDist = currentMaxDist = Mathf.Clamp(_newDist, 0.4f, distance);
			currentMaxDist = Mathf.Clamp(_newDist, MIN_DIST, distance);
		} 
		if (!_hitted)
		{
			currentMinDist = MIN_DIST;
			currentMaxDist = distance;
		}
	}
	
	private void FixCameraPosAtStart()
	{
		// Detaches the camera so its world pose comes only from this script and the tween.
		transform.parent = null;
		GameObject startAnchor = GameObject.Find("CameraStartPos");
		if (startAnchor != null)
		{
			PlayerController controller = player.GetComponent<PlayerController>();
			controller.IsInputEnabled = false;
			Transform helper = player.transform.Find("CameraStartPosition");
			
			
			float oldRotation = transform.eulerAngles.x;
			
			// Intro target pose is at head height, distance back along the helper's forward,
			// keeping the camera's current pitch and yaw.
			helper.position = player.position + Vector3.up * head.localPosition.y - helper.forward * distance;
			helper.rotation = Quaternion.Euler(new Vector3(oldRotation, transform.eulerAngles.y, 0));
			
			RaycastHit _hit;
			Physics.SphereCast(
				new Ray(head.position, helper.position - head.position), 
				RAY_OFFSET,
				out _hit,
				distance,
				~(1 << Tags.PlayerLayer)
				);
			
			bool _hitted = _hit.collider != null;
			
			if (_hitted)
			{
				// Pulls the target in front of any obstacle, at least MIN_DIST from the head.
				helper.position = head.position + (helper.position - head.position).normalized * Mathf.Clamp(_hit.distance, MIN_DIST, Account.CameraDistance);
			}
			
			// Turns off the main camera's FancyCamera so LateUpdate does not override the tween;
			// it and player input come back after 2.1 s, just after the 2 s tween ends.
			Camera.main.GetComponent<FancyCamera>().enabled = false;
			TweenTransform tweenTransform = Camera.main.gameObject.AddComponent<TweenTransform>();
			tweenTransform.ignoreTimeScale = false;
			tweenTransform.from = GameObject.Find("CameraStartPos").transform;
			tweenTransform.to = helper;
			tweenTransform.duration = 2f;
			
			tweenTransform.PlayForward();
			
			StartCoroutine(Actions.DelayCall(() => 
			                                 {
				Camera.main.GetComponent<FancyCamera>().enabled = true;
				controller.IsInputEnabled = true;
			}, 2.1f));
		}
	}
 }

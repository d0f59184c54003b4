/*
 * Drives the player character: each frame it turns joystick input into a turn and an animator
 * speed measured against the camera, and it tracks overlapping trigger colliders to decide what
 * the HUD action button does. Start subscribes to the HUD button events (action, second action,
 * attack, use, weapon switch), and these are routed through actionButtonState, which
 * CheckActionButtonState recomputes when the overlapping colliders, carrying state or equipped
 * weapon change. Many interactions switch IsInputEnabled off and schedule later steps with delayed
 * coroutines, so their timings overlap. The inventory list and CurrentWeaponIndex together decide
 * which weapon model is shown and whether a weapon is in hands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : BaseUnitController {
	/// <summary>
	/// Each value is what the action button does now; CheckActionButtonState sets it and
	/// OnActionButtonClick dispatches on it.
	/// </summary>
	public enum ActionButtonState { none, weapon, target, dialog, deadTarget, stopDrag, senpai, grave, changingCloth, playersDesk, pushRoof, teaDesk, startGameDoor, startGameBed, shop };
	/// <summary>
	/// Extra clearance in units that DistanceToWall requires behind the player before it allows a
	/// step back.
	/// </summary>
	private const int DIST_TO_WALL = 1;
	private const int INSANE_LAYER_INDEX = 4;
	/// <summary>
	/// Damping time passed to Animator.SetFloat, so speed and rotate parameters ease toward their
	/// targets instead of jumping.
	/// </summary>
	private const float SPEED_DAMP = 0.25f;
	/// <summary>
	/// Seconds the dialog button stays blocked after a successful TalkDialog.
	/// </summary>
	public const int COOLDOWN_DIALOG_BTN = 4;
	/// <summary>
	/// Seconds passed to WaitForSeconds in TeleportToGraveDelay before CanTeleportToGrave is
	/// switched on.
	/// </summary>
	private const int DELAT_GRAVE_TELEPORT = 1000;
	public float currentSpeed;
	public float speed;
	public float walkSpeed;
	public float rotationSpeed;
	public Transform target;
	public Rigidbody cachedRigidbody;
	public GameObject cameraPc;
	public GameObject cameraMobile;
	/// <summary>
	/// Interactable trigger colliders currently overlapping the player, in entry order; only the
	/// first entry decides the action button state.
	/// </summary>
	private List<Collider> colliders = new List<Collider> ();
	/// <summary>
	/// Slot 0 is always the empty hand, added in Start before anything else; owned shop weapons and
	/// picked-up weapons follow.
	/// </summary>
	public List<Weapon.WeaponType> inventory = new List<Weapon.WeaponType> ();
	private Joystick joystick;
	private Transform fancyCamera;
	private ActionButtonState actionButtonState;
	private bool isEmbarrassed;
	private float prevSpeed;
	/// <summary>
	/// Seconds left on the dialog cooldown; CooldownDialogButton counts it down and reports it
	/// through OnCooldownDialogBtn.
	/// </summary>
	private float cooldownDialogBnt;
	public bool canIkHead;
	private bool isDigging;
	public Transform headIkTarget;
	private bool isUsingPlayersDesk;

	private bool isSpotted;
	private bool isDialogBlocked;
	/// <summary>
	/// True once the pick-up sequence has finished; while true, the hands are held on the carried
	/// body by IK and the body follows the player's speed.
	/// </summary>
	private bool canIkCarryBody;
	private bool hasWrittenTest;
	/// <summary>
	/// Set while a pick-up or drop sequence is running so a second press cannot start another one
	/// halfway.
	/// </summary>
	private bool isStartedPickDropAnim;
	/// <summary>
	/// Handle of the running TeleportToGraveDelay coroutine, kept so StopDrag can cancel it.
	/// </summary>
	private Coroutine teleportToGrave;
	private bool canTeleportToGrave_;

	/// <summary>
	/// These XZ projections of the camera and player directions feed the turn angle computed in
	/// Update.
	/// </summary>
	private Vector2 cameraForward;
	private Vector2 cameraRight;
	private Vector2 playerForward;
	private float joystickAngle;

    public event System.Action<ActionButtonState> OnActionChanged;
	public event System.Action OnAction2Changed;
	public event System.Action<Weapon.WeaponType> OnWeaponEquiped;
	public event System.Action<float> OnCooldownDialogBtn;
	public event System.Action<bool> OnSenpaiNear;
	public event System.Action OnDigGrave;
	public event System.Action OnStartGame;
	public event System.Action OnStartShopping;
	public event System.Action OnPlayerDead;

	public bool IsInputEnabled { get; set; }
	public int CurrentWeaponIndex { get; private set; }
	/// <summary>
	/// The setter raises OnAction2Changed on every assignment, even when the value is unchanged;
	/// CheckActionButtonState relies on this by assigning the property to itself.
	/// </summary>
	public bool CanTeleportToGrave {
		get {
			return canTeleportToGrave_;
		}
		set {
			canTeleportToGrave_ = value;
			if (OnAction2Changed != null) {
				OnAction2Changed ();
			}
		}
	}
	public bool IsCarryBody { get; set; }

	/// <summary>
	/// The mobile camera is activated and used as the reference for joystick directions, and the
	/// starting outfit is the account's uniform.
	/// </summary>
	void Awake () {
		cameraMobile.SetActive (true);
		fancyCamera = cameraMobile.transform;
		base.Awake ();
		SetAppearance (Account.PlayerAppearance.uniform);
	}
	
	/// <summary>
	/// Empty is added to the inventory before EquipWeapon(empty), because EquipWeapon reads
	/// inventory at CurrentWeaponIndex. Owned shop weapons are then appended, with the weapon type
	/// parsed as an integer from the item's path field.
	/// </summary>
	protected override void Start () {
		
		base.Start ();
		IsInputEnabled = true;
		cachedRigidbody = GetComponent<Rigidbody> ();
		// Without a HUD instance no button events are subscribed and joystick stays unset.
		if (HUD.Instance () != null) {
			joystick = HUD.Instance ().joystick;	
			HUD.Instance ().SignOnPlayersEvents (this);
			HUD.Instance ().OnActionButtonClick += OnActionButtonClick;
			HUD.Instance ().OnActionButton2Click += OnActionButton2Click;
			HUD.Instance ().OnAttackButtonClick += OnAttackButtonClick;
			HUD.Instance ().OnUseButtonClick += OnUseButtonClick;
			HUD.Instance ().OnSwitchWeapon += EquipNextWeapon;
		}
		inventory.Add (Weapon.WeaponType.empty);
		EquipWeapon (Weapon.WeaponType.empty);
		foreach (ShopItemData itemData in ShopScreen.GetShopMeta().shopItemData) {
			if (itemData.itemType == ShopItemData.ItemType.weapon && 
				Account.OwnedShopItems.Contains(itemData.id)) {
				inventory.Add ((Weapon.WeaponType)int.Parse (itemData.path));
			}
		}
		anim.updateMode = AnimatorUpdateMode.AnimatePhysics;

		PrepareJoystickCamera ();
	}

	/// <summary>
	/// Any assignment, including setting it back to true, raises OnPlayerDead.
	/// </summary>
	public override bool IsAlive {
		get {
			return base.IsAlive;
		}
		set {
			base.IsAlive = value;
			if (OnPlayerDead != null) {
				OnPlayerDead ();
			}
		}
	}

	/// <summary>
	/// Takes a snapshot of the camera and player directions flattened to the ground plane, so the
	/// first Update has a reference before the joystick moves.
	/// </summary>
	public void PrepareJoystickCamera () {
		cameraForward = new Vector2 (fancyCamera.forward.x, fancyCamera.forward.z);
		playerForward = new Vector2 (cachedTransform.transform.forward.x, cachedTransform.transform.forward.z);
		cameraRight = new Vector2 (fancyCamera.right.x, fancyCamera.right.z);
	}

	/// <summary>
	/// Hides the outfit at the old appearanceIndex, shows the new one and swaps the animator avatar
	/// to match it. The inventory check is needed because Awake calls this before Start fills the
	/// inventory; after that, the held weapon is shown again on the new outfit.
	/// </summary>
	public void SetAppearance (int appearanceIndex) {
		
		GetCharacterWear (this.appearanceIndex).gameObject.SetActive (false);
		this.appearanceIndex = appearanceIndex;
		GetCharacterWear (this.appearanceIndex).gameObject.SetActive (true);
		anim.avatar = GetCharacterWear (this.appearanceIndex).GetComponent <CharacterPrefabPreferences> ().avatar;
		if (inventory.Count > 0) {
			EnableWeapon (inventory [CurrentWeaponIndex]);
		}
		NotifyOnAppearanceChanged ();
	}

	void Update () {
		// With input off, speed and rotation ease to zero so the character settles into idle
		// instead of freezing mid-stride.
		if (IsInputEnabled == false) {
			anim.SetFloat (hash.speedFloat, 0, SPEED_DAMP, Time.deltaTime);
			anim.SetFloat (hash.rotateFloat, 0.0f, SPEED_DAMP, Time.deltaTime);
			base.Update ();
			return;
		}

		Vector2 direction = joystick.GetDirection ();

		// The stick deflection, 0 to 1, becomes the target speed. Later it is scaled by walkSpeed
		// while embarrassed and halved when running into an obstacle.
		currentSpeed = direction.magnitude;

		if (direction != Vector2.zero) {
			cameraForward = new Vector2 (fancyCamera.forward.x, fancyCamera.forward.z);
			cameraRight = new Vector2 (fancyCamera.right.x, fancyCamera.right.z);
			// Signed angle of the stick measured from its down direction, positive toward the
			// left. Pulling left gives 90, pushing right gives -90, and pushing straight up gives
			// 180 because Mathf.Sign(0) is 1.
			joystickAngle = Mathf.Sign(Vector2.Dot(direction, -Vector2.right)) * Vector2.Angle(direction, -Vector2.up);
		}
		SetPlayerAndCamForward (direction);
		// Signed angle between the player's facing and the camera's forward, positive when the
		// player faces to the camera's left. Adding the stick angle gives how far the player must
		// still turn.
		float targetAngle = Mathf.Sign (Vector2.Dot (playerForward, -cameraRight)) * Vector2.Angle (playerForward, cameraForward);
		float angleDiff = targetAngle + joystickAngle;
		// Wraps the sum into [-180, 180] so the player turns the short way. For example, 170 + 30
		// = 200 becomes -160.
		if (angleDiff < -180) {
			angleDiff = 360 + angleDiff;
		} else if (angleDiff > 180) {
			angleDiff -= 360;
		}

		currentSpeed = currentSpeed * (isEmbarrassed ? walkSpeed : 1.0f);

		// Running versus walking is judged from last frame's speed, before this frame's value
		// replaces it.
		bool isRun = prevSpeed > walkSpeed;
		// When movement has just stopped, a stop animation plays for the leg chosen by foot
		// heights (left variant when the right foot is lower). Its bool is cleared after 0.3 s so
		// it fires only once.
		if (prevSpeed > 0 && currentSpeed == 0) {
			bool isLeftLeg = CurrentAppearance.rightFoot.position.y < CurrentAppearance.leftFoot.position.y;
			if (isRun) {
				int newHash = isLeftLeg ? hash.StopLeftRun : hash.StopRightRun;
				anim.SetBool (newHash, true);
				StartCoroutine (Actions.SetBool (anim, newHash, false, 0.3f));
			} else {
				int newHash = isLeftLeg ? hash.StopLeftWalk : hash.StopRightWalk;
				anim.SetBool (newHash, true);
				StartCoroutine (Actions.SetBool (anim, newHash, false, 0.3f));
			}
		}

		// Turning is allowed only in idle, walk and stop states on layer 0, so attack, carry or
		// sit animations are not rotated.
		bool canRotate = CanRotate (anim.GetCurrentAnimatorStateInfo (0).shortNameHash);
		if (canRotate) {
			// angleDiff works as a turn rate: a larger remaining angle turns faster, scaled by
			// rotationSpeed and frame time.
			cachedTransform.rotation *= Quaternion.Euler (angleDiff * rotationSpeed * Time.deltaTime * Vector3.up);
		}
		prevSpeed = currentSpeed;

		RaycastHit hit;
		// A 1-unit forward probe from one unit above the feet. Running almost straight (under 10
		// degrees off) into anything other than a character halves the speed.
		Physics.Raycast (new Ray (cachedTransform.position + cachedTransform.up, cachedTransform.forward), out hit, 1);
		if (Mathf.Abs(angleDiff) < 10 && isRun && hit.collider != null && hit.collider.tag != "NPC" && hit.collider.tag != "Target" &&
		    hit.collider.tag != "Senpai" && hit.collider.tag != "Teacher") {
			currentSpeed *= 0.5f;
		}
		anim.SetFloat (hash.speedFloat, currentSpeed, SPEED_DAMP, Time.deltaTime);
		anim.SetFloat (hash.rotateFloat, (IsInputEnabled) ? angleDiff : 0.0f, SPEED_DAMP, Time.deltaTime);
		base.Update ();

		// While carrying, the body copies the player's speed into its own animator and is pinned
		// to the player's local origin every frame, so it cannot drift from the animation.
		if (canIkCarryBody) {
			target.GetComponent<BaseUnitController> ().anim.SetFloat (hash.speedFloat, currentSpeed);
			target.transform.localPosition = Vector3.zero;
			target.transform.localRotation = Quaternion.Euler (Vector3.zero);
		}
	}

	private bool CanRotate (int currentBaseState) {
		return currentBaseState == hash.idle || currentBaseState == hash.idle2 || currentBaseState == hash.idle3 || 
			currentBaseState == hash.walkState || currentBaseState == hash.walkStatePC || currentBaseState == hash.startWalkingState ||
			currentBaseState == hash.runStopR || currentBaseState == hash.runStopL || 
			currentBaseState == hash.walkStopR || currentBaseState == hash.walkStopL;
	}
	
	/// <summary>
	/// The camera forward is refreshed only while the stick is pushed, so releasing the stick keeps
	/// the last reference. The player forward is refreshed every frame.
	/// </summary>
	private void SetPlayerAndCamForward (Vector2 direction) {
		if (direction != Vector2.zero) {
			cameraForward = new Vector2 (fancyCamera.forward.x, fancyCamera.forward.z);
		}
		playerForward = new Vector2 (cachedTransform.transform.forward.x, cachedTransform.transform.forward.z);
	}
	
	/// <summary>
	/// Only these tags are tracked in colliders; CheckActionButtonState has a case for each of
	/// them.
	/// </summary>
	private bool IsPlayersInteractable (Collider other) {
		if (other.tag == "Untagged") {
			return false;
		}
		return other.tag == "Weapon" || other.tag == "Teacher" || other.tag == "NPC" || other.tag == "Senpai" || other.tag == "Grave" || 
			other.tag == "ChangingCloth" || other.tag == "Target" || other.tag == "PlayersDesk" || other.tag == "TeaDesk" || 
			other.tag == "StartGameDoor" || other.tag == "StartGameBed" || other.tag == "Shop";
	}

	/// <summary>
	/// Each interactable entering or leaving changes colliders[0] and so can change the action
	/// button.
	/// </summary>
	public void OnTriggerEnter (Collider other) {
		base.OnTriggerEnter (other);
		if (IsPlayersInteractable (other)) {
			colliders.Add (other);
			CheckActionButtonState ();
		}
	}
	
	public void OnTriggerExit (Collider other) {
		base.OnTriggerExit (other);
		if (IsPlayersInteractable (other)) {
			colliders.Remove (other);
			CheckActionButtonState ();
		}
	}

	void FixedUpdate () {

	}

	public override void OnAnimatorIK () {
		// The weapon hand is driven only while a weapon is held, input is on and no grave is being
		// dug. The hand weight lerps toward 1 or 0 at lookSmoother speed so it blends in and out.
		bool hasWeapon = HasWeaponInHands () && IsInputEnabled && !isDigging;
		handWeight = Mathf.Lerp (handWeight, (hasWeapon || canIkCarryBody) ? 1.0f : 0.0f, Time.deltaTime * lookSmoother);
		if (hasWeapon) {
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, handWeight);
			anim.SetIKRotation (AvatarIKGoal.RightHand, CurrentAppearance.rightHandWeaponIK.rotation);
		}
		lookWeight = Mathf.Lerp (lookWeight, canIkHead ? HEAD_IK_LOOKAT_WEIGHT : 0.0f, Time.deltaTime * lookSmoother);
		if (canIkHead) {
			anim.SetLookAtWeight (lookWeight);
			anim.SetLookAtPosition (headIkTarget.position);
		}

		// While carrying, both hands are pulled to the carried NPC's carry points (left hand to
		// the leg point, right hand to the back point), sharing the same blended weight.
		if (canIkCarryBody) {
			NpcController npc = target.GetComponent<NpcController> ();
			anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, handWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, handWeight);
			anim.SetIKPosition (AvatarIKGoal.LeftHand, npc.CurrentAppearance.carryIkLeg.position);
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, handWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, handWeight);
			anim.SetIKPosition (AvatarIKGoal.RightHand, npc.CurrentAppearance.carryIkBack.position);
		}
	}
	
	/// <summary>
	/// While a body is carried the state is always stopDrag, whatever overlaps. Otherwise the first
	/// overlapping collider's tag picks the state, and most cases also make that collider the
	/// target. Weapon and ChangingCloth leave target unchanged.
	/// </summary>
	public void CheckActionButtonState () {
		if (!IsCarryBody) {
			if (colliders.Count == 0) {
				actionButtonState = ActionButtonState.none;
				if (OnActionChanged != null) {
					OnActionChanged (actionButtonState);
				}
			} else {			
				switch (colliders[0].tag) {
				case "Weapon":
					actionButtonState = ActionButtonState.weapon;
					break;
				case "NPC":
					CaseNPC ();
					break;
				case "Target":
					CaseNPC ();
					break;
				case "Teacher":
					CaseNPC ();
					break;
				case "Senpai":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.senpai;
					break;
				case "Grave":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.grave;
					break;
				case "ChangingCloth":
					actionButtonState = ActionButtonState.changingCloth;
					break;
				case "PlayersDesk":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.playersDesk;
					break;
				case "TeaDesk":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.teaDesk;
					break;
				case "StartGameDoor":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.startGameDoor;
					break;
				case "StartGameBed":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.startGameBed;
					break;
				case "Shop":
					target = colliders[0].transform;
					actionButtonState = ActionButtonState.shop;
					break;
				}
			}
		} else {
			actionButtonState = ActionButtonState.stopDrag;
		}
		if (OnActionChanged != null) {
			OnActionChanged (actionButtonState);
		}
		// Assigning the property to itself fires OnAction2Changed so listeners recheck the
		// grave-teleport button along with the main one.
		CanTeleportToGrave = CanTeleportToGrave;
	}
	
	/// <summary>
	/// Checks are made in this order: a dead NPC can be dragged; a quest NPC in normal AI state is
	/// talked to; with a weapon in hands the NPC can be attacked; an NPC in a roof zone can be
	/// pushed; otherwise it is talked to. For example, a living quest NPC in a non-normal AI state,
	/// with a weapon in hands, gives target.
	/// </summary>
	private void CaseNPC () {
		target = colliders[0].transform;
		NpcController npcController = target.GetComponent<NpcController>();
		bool isInNormalState = npcController.GetAiEventsDetector().IsInNormaAiState();
		actionButtonState = (!npcController.IsAlive)
			? ActionButtonState.deadTarget 
				: (npcController.HasQuest && isInNormalState)
					? ActionButtonState.dialog 
						: ((HasWeaponInHands()) 
							? ActionButtonState.target
							: (npcController.RoofZone != null)
								? ActionButtonState.pushRoof
								: ActionButtonState.dialog);
	}

	/// <summary>
	/// The use button always means "talk" for NPCs: attack or push states are swapped to dialog for
	/// this single press, then restored.
	/// </summary>
	private void OnUseButtonClick () {
		if (!IsInputEnabled) {
			return;
		}
		if (actionButtonState == ActionButtonState.target || actionButtonState == ActionButtonState.pushRoof) {
			ActionButtonState previousState = actionButtonState;
			actionButtonState = ActionButtonState.dialog;
			OnActionButtonClick ();
			actionButtonState = previousState;
		} else {
			OnActionButtonClick ();
		}
	}

	/// <summary>
	/// This is the reverse of the use button. Facing a quest NPC in dialog state, the state is
	/// switched to target for one press so the attack still happens. With nothing to hit, an armed
	/// player swings at the air.
	/// </summary>
	private void OnAttackButtonClick () {
		if (!IsInputEnabled) {
			return;
		}
		if (target == null) {
			return;
		}
		NpcController npcController = target.GetComponent<NpcController>();
		if (actionButtonState == ActionButtonState.dialog && npcController != null && npcController.HasQuest) {
			actionButtonState = ActionButtonState.target;
			OnActionButtonClick ();
			actionButtonState = ActionButtonState.dialog;
		} else if (actionButtonState == ActionButtonState.target || actionButtonState == ActionButtonState.pushRoof) {
			OnActionButtonClick ();
		} else if (IsInputEnabled && !IsCarryBody && IsAlive && HasWeaponInHands ()) {
			anim.SetTrigger (hash.EmptyAttack);
		}
	}

	/// <summary>
	/// Finds the Grave-tagged object closest to the player and moves the player onto it 0.5 s after
	/// the pink fade starts, so the jump happens behind the fade.
	/// </summary>
	private void OnActionButton2Click () {
		GameObject[] graveZones = GameObject.FindGameObjectsWithTag ("Grave");
		float shortestDist = float.MaxValue;
		GameObject nearestGrave = null;
		foreach (GameObject graveZone in graveZones) {
			float distToPlayer = Vector3.Distance (graveZone.transform.position, cachedTransform.position);
			if (distToPlayer < shortestDist) {
				shortestDist = distToPlayer;
				nearestGrave = graveZone;
			}
		}
		HUD.Instance ().ShowPinkFade ();
		StartCoroutine (Actions.DelayCall ( () => {
			cachedTransform.position = nearestGrave.transform.position;
		}, 0.5f));
		
	}
	
	private void OnActionButtonClick () {
		if (!IsInputEnabled) {
			return;
		}
		switch (actionButtonState) {
		case ActionButtonState.none:
			break;
		case ActionButtonState.weapon:
			PickWeapon ();
			break;
		case ActionButtonState.target:
			Attack ();
			break;
		// In dialog state, TalkQuest is tried first and TalkDialog only if it returns false;
		// NoDialog is shown when neither succeeds. A successful TalkDialog blocks further dialog
		// presses until the cooldown ends.
		case ActionButtonState.dialog:
			NpcController npc = target.GetComponent<NpcController> ();
			bool isInNormalState = npc.GetAiEventsDetector().IsInNormaAiState();
			if (!isInNormalState) {
				HUD.Instance ().NoDialog ();
			} else {
				if (!isDialogBlocked && !target.GetComponent<NpcController> ().TalkQuest ()) {
					if (!target.GetComponent<NpcController> ().TalkDialog ()) {
						HUD.Instance ().NoDialog ();
					} else {
						isDialogBlocked = true;
						cooldownDialogBnt = COOLDOWN_DIALOG_BTN;
						StartCoroutine (CooldownDialogButton ());
						// On levels 4 and 6 the talk animation and greeting sound are skipped.
						if (GameController.LevelIndex != 4 && GameController.LevelIndex != 6) {
							CurrentAppearance.PlayTalkAnimation (0.3f);
							characterSound.PlayPlayerHey ();
						}
					}
				}
			}
			break;
		case ActionButtonState.deadTarget:
			StartDrag ();
			break;
		case ActionButtonState.stopDrag:
			StopDrag ();
			break;
		case ActionButtonState.senpai:
			target.GetComponent<NpcController> ().TalkQuest ();
			break;
		case ActionButtonState.grave:
			UseGrave ();
			break;
		case ActionButtonState.changingCloth:
			ChangeCloth ();
			break;
		case ActionButtonState.playersDesk:
			UsePlayersDesk ();
			break;
		case ActionButtonState.pushRoof:
			PushFromRoof();
			break;
		case ActionButtonState.teaDesk:
			UseTeaDesk ();
			break;
		case ActionButtonState.startGameDoor:
			StartGame();
			break;
		case ActionButtonState.startGameBed:
			StartGame ();
			break;
		case ActionButtonState.shop:
			StartShopping ();
			break;
		}
		
	}
	
	/// <summary>
	/// Counts the cooldown down by frame time and reports it each frame. Starting from 4 at 60 fps,
	/// that is about 240 frames before isDialogBlocked clears.
	/// </summary>
	private IEnumerator CooldownDialogButton () {
		while (cooldownDialogBnt > 0.0f) {
			cooldownDialogBnt -= Time.deltaTime;
			if (OnCooldownDialogBtn != null) {
				OnCooldownDialogBtn (cooldownDialogBnt);
			}
			yield return new WaitForEndOfFrame ();
		}
		isDialogBlocked = false;
	}

	private void StartShopping () {
		if (!IsInputEnabled) {
			return;
		}
		if (OnStartShopping != null) {
			OnStartShopping ();
		}
	}

	private void StartGame () {
		if (OnStartGame != null) {
			OnStartGame ();
		}
	}

	/// <summary>
	/// Input stays off for 5 s, the weapon is put away and the push itself is handed to the NPC's
	/// roof zone.
	/// </summary>
	private void PushFromRoof () {
		float delay = 5;
		IsInputEnabled = false;
		StartCoroutine (Actions.DelayCall ( () => {
			IsInputEnabled = true;
		}, delay));
		EquipWeapon (Weapon.WeaponType.empty);
		NpcController npc = target.GetComponent<NpcController> ();
		npc.RoofZone.PushFromRoof (this, npc);
	}
	
	/// <summary>
	/// Toggles sitting. Sitting tweens to the "anchor" child over 0.3 s, freezes the rigidbody in
	/// place and moves the camera to the desk. The first use on an odd-numbered level also opens
	/// the exam screen, once per player object.
	/// </summary>
	private void UsePlayersDesk () {
		if (!isUsingPlayersDesk) {
			anim.SetBool (hash.SitDesk, true);
			anim.Play (hash.SitDesk);
			StartCoroutine (UsableTalkBench.TweenPositionAndRotation (cachedTransform, target.Find ("anchor"), 0.3f));
			isUsingPlayersDesk = true;
			cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
			TouchCamera.Instance ().SetCameraForDesk (true, target.Find ("CameraAnchorSitDesk"));
			canIkHead = true;
			headIkTarget = target.Find ("headIkTarget");
			EquipWeapon (Weapon.WeaponType.empty);
			// hasWrittenTest is never cleared here, so the exam loads at most once for this player
			// object.
			if (!hasWrittenTest && GameController.LevelIndex % 2 == 1) {
				hasWrittenTest = true;
				ScreenController.Instance().LoadExamScreen ();
			}
		} else {
			anim.SetBool (hash.SitDesk, false);
			isUsingPlayersDesk = false;
			StartCoroutine (UsableTalkBench.TweenPositionAndRotation (cachedTransform, target.Find ("anchor_2"), 0.3f));
			// The position freeze is lifted only after the 0.3 s tween to "anchor_2" has finished,
			// so physics cannot push the player during the tween; rotation stays frozen.
			StartCoroutine (Actions.DelayCall ( () => {
				cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}, 0.3f));
			TouchCamera.Instance ().SetCameraForDesk (false, null);
			canIkHead = false;
		}
	}

	/// <summary>
	/// Uses the same isUsingPlayersDesk flag as the players' desk, so it works like that toggle but
	/// plays the drink pose, shows the cup and does not turn on head IK.
	/// </summary>
	private void UseTeaDesk () {
		if (!isUsingPlayersDesk) {
			anim.SetBool (hash.SitDrink, true);
			StartCoroutine (UsableTalkBench.TweenPositionAndRotation (cachedTransform, target.Find ("anchor"), 0.3f));
			isUsingPlayersDesk = true;
			cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
			TouchCamera.Instance ().SetCameraForDesk (true, target.Find ("CameraAnchorSitDesk"));
			headIkTarget = target.Find ("headIkTarget");
			EquipWeapon (Weapon.WeaponType.empty);
			CurrentAppearance.handItems [(int)CharacterPrefabPreferences.HandItems.cup].SetActive (true);
			Achievements.UnlockDrinkTea ();
		} else {
			anim.SetBool (hash.SitDrink, false);
			isUsingPlayersDesk = false;
			StartCoroutine (UsableTalkBench.TweenPositionAndRotation (cachedTransform, target.Find ("anchor_2"), 0.3f));
			StartCoroutine (Actions.DelayCall ( () => {
				cachedRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			}, 0.3f));
			TouchCamera.Instance ().SetCameraForDesk (false, null);
			CurrentAppearance.handItems [(int)CharacterPrefabPreferences.HandItems.cup].SetActive (false);
		}
	}
	
	/// <summary>
	/// Switches between the sport outfit and the account's uniform. The swap happens at 0.5 s,
	/// hidden by the fade, and input returns at 2 s.
	/// </summary>
	private void ChangeCloth () {
		IsInputEnabled = false;
		HUD.Instance ().ShowPinkFade ();
		StartCoroutine (Actions.DelayCall ( () => {
			SetAppearance (appearanceIndex == (int)CharacterPrefabPreferences.WearTypes.girlSport ? Account.PlayerAppearance.uniform : (int)CharacterPrefabPreferences.WearTypes.girlSport);
		}, 0.5f));
		StartCoroutine (Actions.DelayCall ( () => {
			IsInputEnabled = true;
		}, 2.0f));
		characterSound.PlayChangeCloth ();
	}
	
	private IEnumerator TeleportToGraveDelay () {
		yield return new WaitForSeconds (DELAT_GRAVE_TELEPORT);
		CanTeleportToGrave = true;
	}

	/// <summary>
	/// Picks up the targeted dead NPC. Unless already carrying, dead or mid pick-up, the player
	/// faces the body, backs away from a wall behind it, parents the body to itself and shows a
	/// side camera shot.
	/// </summary>
	private void StartDrag () {
		if (IsCarryBody || !IsAlive || isStartedPickDropAnim) {
			return;
		}
		isStartedPickDropAnim = true;
		EquipWeapon(Weapon.WeaponType.empty);
		IsCarryBody = true;
		StartCoroutine (Actions.DelayCall ( () => {
			characterSound.PlayPickBody(); 
		}, 0.3f));
		NpcController npc = target.GetComponent<NpcController> ();
		npc.CurrentAppearance.RagdollSetActive (false);
		Vector3 pos = new Vector3(target.position.x, cachedTransform.position.y, target.position.z);
		cachedTransform.LookAt (pos);
		cachedTransform.position += cachedTransform.forward * -DistanceToWall ();
		
		anim.Play (hash.StartCarry);
		npc.anim.Play (hash.StartCarry);
		anim.SetBool (hash.IsCarryBody, true);
		target.transform.parent = cachedTransform;
		target.transform.localPosition = Vector3.zero;
		target.transform.localRotation = Quaternion.Euler (Vector3.zero);
		// Camera placed 4 up, 2 forward and 2 to the left of the player, aimed at a point 2 up and
		// 2 in front of the NPC.
		Vector3 pos2 = cachedTransform.position + Vector3.up * 4 + cachedTransform.forward * 2 - cachedTransform.right * 2;
		TouchCamera.Instance ().SetCameraForDialog (true, pos2, Quaternion.LookRotation (npc.cachedTransform.position + Vector3.up * 2 + npc.cachedTransform.forward * 2 - pos2));
		// After 4.8 s, when the pick-up animation ends, carry IK starts, the body's visual is
		// re-zeroed and the button is recomputed, which gives stopDrag because IsCarryBody is
		// already true.
		StartCoroutine (Actions.DelayCall ( () => {
			canIkCarryBody = true;
			target.transform.parent = cachedTransform;
			npc.CurrentAppearance.transform.localPosition = Vector3.zero;
			npc.CurrentAppearance.transform.localRotation = Quaternion.Euler (Vector3.zero);
			CheckActionButtonState ();
			isStartedPickDropAnim = false;
			TouchCamera.Instance ().SetCameraForDialog (false);
		}, 4.8f));
		// The grave teleport is offered only after carrying for DELAT_GRAVE_TELEPORT seconds;
		// StopDrag cancels this wait.
		teleportToGrave = StartCoroutine (TeleportToGraveDelay ());
	}
	
	/// <summary>
	/// Returns how far the player should step back so an animation reaching up to 5 units forward
	/// clears the obstacle in front. That happens only if nothing is behind within that distance
	/// plus DIST_TO_WALL. Example: wall ahead at 3 and nothing behind within 3, so it returns 2; a
	/// wall behind within 3 returns 0.
	/// </summary>
	private float DistanceToWall () {
		RaycastHit hit;
		int backDist = 5;
		Physics.Raycast (cachedTransform.position + Vector3.up, cachedTransform.forward, out hit, backDist, 1 << Tags.AiVisualObstacles);
	    if (hit.collider != null) {
            RaycastHit hit2;
            Physics.Raycast(cachedTransform.position + Vector3.up, -cachedTransform.forward, out hit2, backDist - hit.distance + DIST_TO_WALL, 1 << Tags.AiVisualObstacles);
            if (hit2.collider == null) {
                return backDist - hit.distance;
            }
        }
		return 0;
	}
	
	/// <summary>
	/// Drop order matters. Carry IK stops at once, the body is unparented after 0.1 s, its ragdoll
	/// turns on after 1.2 s, and IsCarryBody clears after 2 s. Only then can CheckActionButtonState
	/// choose from the overlapping colliders again.
	/// </summary>
	private void StopDrag () {
		if (!IsCarryBody || isStartedPickDropAnim) {
			return;
		}
		isStartedPickDropAnim = true;
		characterSound.PlayDropBody ();
		cachedTransform.position += cachedTransform.forward * -DistanceToWall ();
		NpcController npc = target.GetComponent<NpcController> ();
		npc.anim.SetFloat (hash.speedFloat, 0.0f);
		anim.Play (hash.StopCarry);
		npc.anim.Play (hash.StopCarry);
		anim.SetBool (hash.IsCarryBody, false);
		canIkCarryBody = false;
		StartCoroutine (Actions.DelayCall ( () => {
			target.transform.parent = null;
		}, 0.1f));
		StartCoroutine (Actions.DelayCall ( () => {
			npc.CurrentAppearance.RagdollSetActive (true);
		}, 1.2f));
		CanTeleportToGrave = false;
		if (teleportToGrave != null) {
			StopCoroutine (teleportToGrave);
			teleportToGrave = null;
		}
		Vector3 pos2 = cachedTransform.position + Vector3.up * 4 + cachedTransform.forward * 2 - cachedTransform.right * 2;
		TouchCamera.Instance ().SetCameraForDialog (true, pos2, Quaternion.LookRotation (npc.cachedTransform.position + Vector3.up * 2 + npc.cachedTransform.forward * 2 - pos2));
		StartCoroutine (Actions.DelayCall ( () => {
			IsCarryBody = false;
			isStartedPickDropAnim = false;
			CheckActionButtonState ();
			TouchCamera.Instance ().SetCameraForDialog (false);
		}, 2.0f));
	}

	/// <summary>
	/// Releases a carried body at once, with no animation delays, so the carry state is gone before
	/// death handling goes on.
	/// </summary>
	public void StopDragOnDeath () {
		if (!IsCarryBody) {
			return;
		}
		NpcController npc = target.GetComponent<NpcController> ();
		npc.anim.SetFloat (hash.speedFloat, 0.0f);
		anim.SetBool (hash.IsCarryBody, false);
		anim.Play(hash.idle);
		target.transform.parent = null;
		npc.CurrentAppearance.RagdollSetActive (true);
		IsCarryBody = false;
		canIkCarryBody = false;
		CheckActionButtonState ();
	}
	
	/// <summary>
	/// Only the first Weapon-tagged collider is considered, even if that weapon is already owned.
	/// The model is equipped and the pickup destroyed 0.8 s later, when the hand reaches it in the
	/// pick animation.
	/// </summary>
	private void PickWeapon () {
		foreach (Collider other in colliders) {
			if (other.tag == "Weapon") {
				Weapon.WeaponType weaponType = other.GetComponent<Weapon>().weaponType;
				if (!inventory.Contains(weaponType)) {
					anim.SetTrigger (hash.Pick);
					inventory.Add (weaponType);
					StartCoroutine (Actions.DelayCall ( () => {
						EquipWeapon (weaponType);
						Destroy (other.gameObject);
					}, 0.8f));
					// The collider is removed from the list and OnTriggerExit is called by hand,
					// so the button no longer offers the picked weapon; the loop breaks right
					// after, so the changed list is not iterated further.
					colliders.Remove (other);
					OnTriggerExit (other);
					StartCoroutine (Actions.DelayCall ( () => {
						characterSound.PlayPickWeapon ();
					}, 0.65f));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Needs a shovel in the inventory, otherwise the player thinks a line aloud. Digging timeline:
	/// sound at 0.8 s, fade at 2.0 s, Grave.Use at 2.5 s, hand IK back at 4.0 s, input and button
	/// refresh at 4.5 s.
	/// </summary>
	private void UseGrave () {
		if (!inventory.Contains(Weapon.WeaponType.shovel)) {
			HearedTalk ("talk.confess_need_shovel", gameObject, SpeechBubble.white, SpeechBubble.BubbleType.thought);
			return;
		}
		if (!IsInputEnabled) {
			return;
		}
		EquipWeapon (Weapon.WeaponType.shovel);
		StartCoroutine (Actions.DelayCall ( () => {
			HUD.Instance ().ShowPinkFade ();
		}, 2.0f));
		StartCoroutine (Actions.DelayCall ( () => {
			target.GetComponent <Grave> ().Use ();
		}, 2.5f));
		StartCoroutine (Actions.DelayCall ( () => {
			characterSound.PlayDigGrave ();
		}, 0.8f));
		float timeDelay = 4.5f;
		IsInputEnabled = false;
		isDigging = true;
		StartCoroutine (Actions.DelayCall ( () => {
			isDigging = false;
		}, timeDelay - 0.5f));
		StartCoroutine (Actions.DelayCall ( () => {
			IsInputEnabled = true;
			CheckActionButtonState ();
		}, timeDelay));
		
		anim.SetTrigger (HashIDs.Instance ().ShovelDig);
		if (OnDigGrave != null) {
			OnDigGrave ();
		}
	}
	
	/// <summary>
	/// Faces the target on the horizontal plane and runs the kill routine for the held weapon. Each
	/// routine returns how long input stays off.
	/// </summary>
	private void Attack () {
		if (HasWeaponInHands () && IsInputEnabled) {
			cachedTransform.LookAt (new Vector3 (target.position.x, cachedTransform.position.y, target.position.z));
			float timeDelayToResetPlayer = 0;
			switch (inventory [CurrentWeaponIndex]) {
			case Weapon.WeaponType.empty:
				break;
			case Weapon.WeaponType.baseballBat:
				timeDelayToResetPlayer = Weapon.KillWithBat (this, anim, target, hash);
				break;
			case Weapon.WeaponType.shovel:
				timeDelayToResetPlayer = Weapon.KillWithShovel (this, anim, target, hash);
				break;
			case Weapon.WeaponType.kitchenKnife:
				timeDelayToResetPlayer = Weapon.KillWithKnife (this, anim, target, hash);
				break;
			case Weapon.WeaponType.katana:
				timeDelayToResetPlayer = Weapon.KillWithKatana (this, anim, target, hash);
				break;
			case Weapon.WeaponType.axe:
				timeDelayToResetPlayer = Weapon.KillWithAxe (this, anim, target, hash);
				break;
			case Weapon.WeaponType.hummer:
				timeDelayToResetPlayer = Weapon.KillWithHummer (this, anim, target, hash);
				break;
			case Weapon.WeaponType.crowbar:
				timeDelayToResetPlayer = Weapon.KillWithCrowbar (this, anim, target, hash);
				break;
			case Weapon.WeaponType.screwdriver:
				timeDelayToResetPlayer = Weapon.KillWithScrewdriver (this, anim, target, hash);
				break;
			}
			// For 5 s the animator runs in Normal update mode instead of AnimatePhysics while the
			// kill animation plays.
			if (inventory[CurrentWeaponIndex] != Weapon.WeaponType.empty) {
				anim.updateMode = AnimatorUpdateMode.Normal;
				StartCoroutine (Actions.DelayCall ( () => {
					anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
				}, 5.0f));
			}
			IsInputEnabled = false;
			StartCoroutine (Actions.DelayCall ( () => {
				IsInputEnabled = true;
				CheckActionButtonState ();
			}, timeDelayToResetPlayer));
		}
	}

	/// <summary>
	/// Shows the new model, then checks the weapon being left: the one at prevWeaponIndex, or the
	/// current one when none is given. A big weapon is dropped into the world and removed from the
	/// inventory. CurrentWeaponIndex is recomputed with IndexOf afterwards because the removal
	/// shifts later entries down by one.
	/// </summary>
	public void EquipWeapon (Weapon.WeaponType value, int prevWeaponIndex = -1) {
		EnableWeapon (value);
		int index = (prevWeaponIndex != -1) ? prevWeaponIndex : CurrentWeaponIndex;
		if (Weapon.IsBigWeapon (inventory[index])) {
			DropWeapon (inventory [index]);
			inventory.Remove (inventory [index]);
		}
		CurrentWeaponIndex = inventory.IndexOf (value);
		anim.SetBool (hash.HasWeapon, HasWeaponInHands ());
		if (OnWeaponEquiped != null) {
			OnWeaponEquiped (value);
		}
		CheckActionButtonState ();
	}
	
	/// <summary>
	/// CurrentAppearance.weapons is indexed by the WeaponType value, so its order must follow the
	/// enum.
	/// </summary>
	private void EnableWeapon (Weapon.WeaponType value) {
		foreach (GameObject weapon in CurrentAppearance.weapons) {
			weapon.SetActive (false);
		}
		CurrentAppearance.weapons [(int)value].SetActive(true);
	}

	public bool HasWeaponInHands () {
		return inventory[CurrentWeaponIndex] != Weapon.WeaponType.empty;
	}

	/// <summary>
	/// More than one entry, because slot 0 is always the empty hand.
	/// </summary>
	public bool HasWeaponInInventory () {
		return inventory.Count > 1;
	}

	/// <summary>
	/// Switching is ignored with fewer than two entries, while carrying, with input off, while
	/// seated or while paused. The index wraps: with 3 entries, next from 2 goes to 0 and previous
	/// from 0 goes to 2.
	/// </summary>
	private void EquipNextWeapon (bool isNext) {
		if (inventory.Count < 2 || IsCarryBody || !IsInputEnabled || isUsingPlayersDesk || Time.timeScale == 0) {
			return;
		}
		int prevWeaponIndex = CurrentWeaponIndex;
		if (isNext) {
			CurrentWeaponIndex = CurrentWeaponIndex >= inventory.Count - 1 ? 0 : CurrentWeaponIndex + 1;
		} else {
			CurrentWeaponIndex = CurrentWeaponIndex == 0 ? inventory.Count - 1 : CurrentWeaponIndex - 1;
		}
		// The old index is passed in because CurrentWeaponIndex has already moved, and EquipWeapon
		// must check the weapon being put down.
		EquipWeapon (inventory [CurrentWeaponIndex], prevWeaponIndex);
		characterSound.PlayButtonClick1 ();
	}

	/// <summary>
	/// Spawns the weapon's prefab half a unit forward and to the right and one unit up. Types whose
	/// resource path is empty spawn nothing.
	/// </summary>
	private void DropWeapon (Weapon.WeaponType weaponType) {
		string path = Weapon.WeaponResourcePath (weaponType);
		if (path != string.Empty) {
			Instantiate (Resources.Load (path), cachedTransform.position + cachedTransform.forward * 0.5f + cachedTransform.right  * 0.5f + Vector3.up, Quaternion.LookRotation(cachedTransform.forward));
		}
	}
	
	/// <summary>
	/// The navmesh obstacle is removed, any carried body is released and the weapon is put away.
	/// Setting IsAlive to false raises OnPlayerDead, and GameController is told 2 s later, after
	/// the camera has framed the death animation.
	/// </summary>
	public void CaughtByTeacher () {
		if (GetComponent <NavMeshObstacle> () != null) {
			DestroyObject (GetComponent <NavMeshObstacle> ());
		}
		StopDragOnDeath ();
		EquipWeapon (Weapon.WeaponType.empty);
		characterSound.PlayTeacherKills ();
		IsAlive = false;
		anim.Play (HashIDs.Instance ().Assassination);
		IsInputEnabled = false;
		Vector3 cameraPos = cachedTransform.position + Vector3.up * 4 + cachedTransform.forward * 2 - cachedTransform.right * 2;
		TouchCamera.Instance ().SetCameraForDialog (true, cameraPos, Quaternion.LookRotation (cachedTransform.position + Vector3.up * 2 - cameraPos));
		StartCoroutine (Actions.DelayCall ( () => {
			GameController.Instance ().CaughtByTeacher ();
		}, 2.0f));
	}
	
	public void HearedTalk (string phraseId, GameObject target) {
		HearedTalk (phraseId, target, SpeechBubble.white, SpeechBubble.BubbleType.speech);
	}

	public void HearedTalk (string phraseId, GameObject target, Color color, SpeechBubble.BubbleType type) {
		HearedTalk (phraseId, target, color, type, true);
	}

	/// <summary>
	/// The bubble stays up for the speaking NPC's last phrase time, clamped to 2–5 s (7 becomes 5,
	/// 1 becomes 2). A speaker that is not an NPC gets 5 s.
	/// </summary>
	public void HearedTalk (string phraseId, GameObject target, Color color, SpeechBubble.BubbleType type, bool playFaceAnimation = true) {
		NpcController npc = target.GetComponent <NpcController> ();
		HUD.Instance ().AddSpeechBubble (I18n.GetString(phraseId), target, color, type,
			Mathf.Clamp (npc == null ? 5.0f : npc.characterSound.lastPhraseTime, 2.0f, 5.0f));
		
		// The player's own lines also move the face for a time proportional to the translated text
		// length and play the phrase audio.
		if (target == gameObject) {
			if (playFaceAnimation) {
				CurrentAppearance.PlayTalkAnimation (I18n.GetString(phraseId).Length * NpcController.WORDS_PRONUNCIATION_RATIO);
			}
			characterSound.PlayPhrase (phraseId, 0);
		}
	}
	
	/// <summary>
	/// Being embarrassed makes Update scale movement by walkSpeed, sets the animator flag and turns
	/// the heart particles on or off.
	/// </summary>
	public void SenpaiNear (bool value) {
		isEmbarrassed = value;
		anim.SetBool (hash.Embarrassed, value);
		CurrentAppearance.heartsParticles.GetComponent<ParticleSystem> ().enableEmission = value;
		if (OnSenpaiNear != null) {
			OnSenpaiNear (value);
		}
	}
	
	/// <summary>
	/// Entering a dialog puts the weapon away, stops movement, turns the player toward the NPC on
	/// the horizontal plane and points head IK at the NPC's head. Leaving it restores input and the
	/// camera but does not re-equip the weapon.
	/// </summary>
	public void PrepareToDialog (NpcController targetForDialog, bool value) {
		if (value) {
			EquipWeapon(Weapon.WeaponType.empty);
			IsInputEnabled = false;
			anim.Play (HashIDs.Instance().Idle);
			anim.SetFloat (hash.speedFloat, 0.0f);
			cachedTransform.LookAt (new Vector3 (targetForDialog.cachedTransform.position.x, cachedTransform.position.y, targetForDialog.cachedTransform.position.z));
			TouchCamera.Instance ().SetCameraForDialog (true);
			targetForDialog.StartDialog (true);
			canIkHead = true;
			headIkTarget = targetForDialog.CurrentAppearance.head;
		} else {
			IsInputEnabled = true;
			TouchCamera.Instance ().SetCameraForDialog (false);
			targetForDialog.StartDialog (false);
			canIkHead = false;
		}
	}
	
	public void TargetNear (bool value) {
	}
	
	public void Spotted () {
	}
}

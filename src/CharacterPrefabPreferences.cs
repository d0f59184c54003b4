/*
 * Configures a character model's look and animation at runtime, and drives its face and ragdoll
 * behaviour. On enable it finds the owning NPC or player controller, gives it the Animator, and
 * applies appearance from the NPC's metadata or from the account's player appearance. Applying an
 * appearance also turns the ragdoll off and starts the eye loop once. All face changes go through
 * the shared faceMaterials array and the six loaded faces, and isTalking pauses the eye loop while
 * the talk coroutine runs. Each frame, Update copies the model's animated pose onto the unit's
 * root; while the ragdoll is on, it also drags the root to the pelvis.
 */
using UnityEngine;
using System.Collections;

public class CharacterPrefabPreferences : MonoBehaviour
{
	public const int NO_ITEM = -1;

	/// <summary>
	/// Number of face materials loaded per face set, indices 0 to 5; the talk loop uses indices 2
	/// to 5 and sometimes 0.
	/// </summary>
	public const int FACES = 6;
	/// <summary>
	/// Seconds BlinkEyes holds face 0 (or face 3 when scared) before it switches to face 1.
	/// </summary>
	const float BLINK_EYES_OPEN_DELAY = 5;
	/// <summary>
	/// Seconds BlinkEyes waits at the top of each loop, while face 1 stays shown.
	/// </summary>
	const float BLINK_EYES_CLOSED_DELAY = .2f;

	/// <summary>
	/// Seconds between talk frames; also the step added to both talk timers.
	/// </summary>
	const float TALK_CHANGE_FACE_DELAY = 0.2f;
	/// <summary>
	/// Talk time that must pass before the loop may leave the 2-4 cycle at index 4.
	/// </summary>
	const float TALK_TALK_LAST_FRAME = 1;


	
	public static string[] npcPrefabsPaths = {
		"girl_01", "girl_02",
		"boy_01", "boy_02",
		"teacher",
		"girl_school_uniform_01",
		"girl_school_uniform_02",
		"girl_school_uniform_03",
		"girl_maid",
		"nurse",
	};
	
	public enum WearTypes
	{
		girlSchool,
		girlSport,
		boySchool,
		boySport,

		teacher,

		girl_school_uniform_01,
		girl_school_uniform_02,
		girl_school_uniform_03,

		girl_maid,

		nurse,
		
	}
	/// <summary>
	/// Gates the leg material swap in the player overload of ApplyAppearance only.
	/// </summary>
	public bool isSchoolWear = false;
	
	public enum HandItems
	{
		can,
		phone,
		book,
		cup,
		bat,
		pen,
		paper,
	}

	public Avatar avatar;
	public enum Items
	{
		teaCup,
	}

	public Transform head;
	public GameObject heartsParticles;
	public Transform rightFoot;
	public Transform leftFoot;
	public Transform rightHandWeaponIK;
	public Transform legs;
	public GameObject[] weapons;

	public GameObject[] hairs;
	public GameObject[] faceAccessories;
	public GameObject[] headAccessories; 

	public Transform pelvis;
	public Transform face;
	public Collider[] ragdollColliders;
	
	public AnimatorOverrideController overrideController;
	public RuntimeAnimatorController aiController;

	public GameObject[] handItems;

	Animator anim;

	public Transform carryIkBack;
	public Transform carryIkLeg;
	public bool isScared = false;
	NpcController npc;
	BaseUnitController baseUnitController;
	Transform parent;

	/// <summary>
	/// Copy of the face renderer's materials; slot 0 is swapped and the whole array reassigned,
	/// because Renderer.materials returns a copy.
	/// </summary>
	Material[] faceMaterials;
	Material[] faces;

	Coroutine blinkEyes;
	/// <summary>
	/// Set by the talk coroutine; while it is true, BlinkEyes makes no face changes.
	/// </summary>
	bool isTalking = false;
	PlayerController player;

	/// <summary>
	/// Both parent lookups run, so on an object with both controllers the player branch runs last
	/// and its appearance wins. anim must be assigned before ApplyAppearance, which writes to it.
	/// baseUnitController is required, since its cachedTransform is stored for Update.
	/// </summary>
	void OnEnable()
	{
		npc = this.GetComponentInParent<NpcController>();
		baseUnitController = GetComponentInParent<BaseUnitController>();
		parent = baseUnitController.cachedTransform;
		if (npc != null)
		{
 			anim = npc.anim = GetComponent<Animator>();
			ApplyAppearance(npc.npcMeta);
		}

		player = GetComponentInParent<PlayerController>();
		if (player != null)
		{
			anim = player.anim = GetComponent<Animator>();
			ApplyAppearance(Account.PlayerAppearance);
		}
	}

	void Start()
	{
		// Every instance subscribes, and OnNpcDied filters for its own npc.
		GameController.Instance().OnNpcDied += OnNpcDied;
	}

	/// <summary>
	/// Hair is switched only when the chosen one is not already active, and all others are hidden
	/// first. Unlike the player overload, this one only turns face accessories on, never off.
	/// </summary>
	public void ApplyAppearance(NpcMeta npcMeta)
	{
		if (heartsParticles != null)
		{
			heartsParticles.GetComponent<ParticleSystem>().enableEmission = false;
		}
		if (pelvis != null)
		{
			ragdollColliders = pelvis.GetComponentsInChildren<Collider>();
			RagdollSetActive(false);
		}

		if(hairs.Length > npcMeta.hair && !hairs[npcMeta.hair].activeSelf)
		{
			foreach(GameObject h in hairs)
			{
				h.SetActive(false);
			}
			hairs[npcMeta.hair].SetActive(true);		
		}

		if(faceAccessories.Length > npcMeta.faceAccessories && npcMeta.faceAccessories != -1)
		{
			faceAccessories[npcMeta.faceAccessories].SetActive(true);	
		}

		if (legs != null)
		{
			// Slot 1 of the legs renderer gets the material named by npcMeta.legs; for example, a
			// legs value of 3 loads LegsMaterials/3.
			Material[] leggMaterials = legs.GetComponent<SkinnedMeshRenderer>().materials;
			Material legMat = Resources.Load("LegsMaterials/"+npcMeta.legs) as Material;
			leggMaterials[1] = legMat;
			legs.GetComponent<SkinnedMeshRenderer>().materials = leggMaterials;
		}
			
		if (face != null)
		{
			faceMaterials = face.GetComponent<SkinnedMeshRenderer>().materials;
			faces = new Material[FACES];
			// Loads FacesMaterials/{face}/{face}-{i}; for example, face 2 gives 2/2-0 through
			// 2/2-5.
			for(int i=0;i<FACES;i++)
			{
				faces[i] = Resources.Load("FacesMaterials/"+npcMeta.face+"/"+npcMeta.face+"-"+i) as Material;	
			}
			faceMaterials[0] = faces[0];
			
			face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
			
			// Keeps a single blink coroutine even when the appearance is applied again.
			if (blinkEyes == null)
			{
				blinkEyes = StartCoroutine(BlinkEyes());
			}
		}
		
		anim.avatar = avatar;
		if (overrideController != null)
		{
			anim.runtimeAnimatorController = overrideController;
		}
		// The sibling named AI must exist under the parent. It gets its own Animator running
		// aiController, and one is added when absent.
		Animator newAnim = null;
		newAnim = this.transform.parent.FindChild("AI").GetComponent<Animator>();
		if(newAnim == null)
		{
			newAnim = this.transform.parent.FindChild("AI").gameObject.AddComponent<Animator>();
		}
		newAnim.runtimeAnimatorController = aiController;
	}
	public void ApplyAppearance(PlayerAppearanceMeta meta, int faceTexture = -1)
	{
		if (heartsParticles != null)
		{
			heartsParticles.GetComponent<ParticleSystem>().enableEmission = false;
		}
		if (pelvis != null)
		{
			ragdollColliders = pelvis.GetComponentsInChildren<Collider>();
			RagdollSetActive(false);
		}
		
		if(hairs.Length > meta.hair && !hairs[meta.hair].activeSelf)
		{
			foreach(GameObject h in hairs)
			{
				h.SetActive(false);
			}
			hairs[meta.hair].SetActive(true);		
		}

		// Only the accessory whose index matches is shown and the rest are hidden, so -1 (NO_ITEM)
		// hides them all.
		for(int i = 0;i<faceAccessories.Length;i++)
		{ 
			if(meta.faceAccessories == i)
			{
				faceAccessories[i].SetActive(true);	
			} else
			{
				faceAccessories[i].SetActive(false);
			}
		}

		for(int i = 0;i<headAccessories.Length;i++)
		{ 
			if(meta.headAccessories == i)
			{
				headAccessories[i].SetActive(true);	
			} else
			{
				headAccessories[i].SetActive(false);
			}
		}


		if (legs != null && isSchoolWear)
		{
			Material[] leggMaterials = legs.GetComponent<SkinnedMeshRenderer>().materials;
			Material legMat = Resources.Load("LegsMaterials/"+meta.legs) as Material;
			leggMaterials[1] = legMat;
			legs.GetComponent<SkinnedMeshRenderer>().materials = leggMaterials;
		}

		if (face != null)
		{
			faceMaterials = face.GetComponent<SkinnedMeshRenderer>().materials;
			faces = new Material[FACES];
			for(int i=0;i<FACES;i++)
			{
				int faceCounter = 0;
				// With the default faceTexture of -1, face set 0 is loaded.
				if(faceTexture == -1)
				{
					faces[i] = Resources.Load("FacesMaterials/"+faceCounter+"/"+faceCounter+"-"+i) as Material;
				} else
				{
				 	faces[i] = Resources.Load("FacesMaterials/"+faceTexture+"/"+faceTexture+"-"+i) as Material;
				}
			}
			faceMaterials[0] = faces[0];
			
			face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
			
			if (blinkEyes == null)
			{
				blinkEyes = StartCoroutine(BlinkEyes());
			}
		}
	}

	/// <summary>
	/// Turning the ragdoll on disables the Animator, enables the bone colliders and makes their
	/// rigidbodies dynamic; turning it off reverses this. Update reads isMoveToRagdoll to keep the
	/// root with the pelvis. The damping coroutine starts in both cases.
	/// </summary>
	public void RagdollSetActive(bool value)
	{
		if (anim != null)
		{
			anim.enabled = !value;
		}
		isMoveToRagdoll = value;
		foreach (Collider item in ragdollColliders)
		{
			item.enabled = value;
			Rigidbody rb = item.GetComponent<Rigidbody>();
			if (rb != null)
			{
				rb.isKinematic = !value;
			}
		}
		StartCoroutine(SlowBonesFallSpeed());
	}

	/// <summary>
	/// Scales each bone's velocity by 0.6 for 10 physics steps, which leaves about 0.6^10 ≈ 0.006
	/// of the starting speed.
	/// </summary>
	IEnumerator SlowBonesFallSpeed()
	{
		float times = 10;

		while(times > 0)
		{
			times--;
			
			foreach (Collider item in ragdollColliders)
			{
				Rigidbody rb = item.GetComponent<Rigidbody>();
				if (rb != null)
				{
					rb.velocity = rb.velocity * 0.6f;
				}
			}
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Loops while the unit is alive. After 0.2 s it shows face 0 (or face 3 when scared), holds it
	/// for 5 s, then shows face 1. While talking, the loop only repeats the 0.2 s wait and leaves
	/// the faces to the talk coroutine.
	/// </summary>
	IEnumerator BlinkEyes()
	{
		while(baseUnitController.IsAlive)
		{
			yield return new WaitForSeconds(BLINK_EYES_CLOSED_DELAY);
			if (!isTalking)
			{
				faceMaterials[0] = faces[isScared ? 3 : 0];
				face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
				
				yield return new WaitForSeconds(BLINK_EYES_OPEN_DELAY);
				
				faceMaterials[0] = faces[1];
				face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
			}
		}
	}
	/// <summary>
	/// Cycles faces 3, 4, 2, 3, 4 and so on, one every 0.2 s. Once more than 1 s has built up and
	/// index 4 comes up, a coin flip shows face 5 or face 0 instead and the counter restarts. When
	/// duration is reached, face 0 is restored and blinking resumes.
	/// </summary>
	IEnumerator UpdateTalkFaceAnimation(float duration)
	{
		isTalking = true;
		float currentTime = 0;
		int imgTmpIn = 2;

		float talk_talk_last_frame=0;
		while (currentTime < duration)
		{
			imgTmpIn = imgTmpIn >= FACES-2 ? 2 : imgTmpIn+1;
			talk_talk_last_frame += TALK_CHANGE_FACE_DELAY;
			if (talk_talk_last_frame > TALK_TALK_LAST_FRAME && imgTmpIn == FACES-2)
			{
				talk_talk_last_frame = 0;
				// Integer Random.Range excludes its upper bound, so this is an even 0-or-1 choice.
				// After 5 the next frame wraps to 2; after 0 the count rises through 1 and 2.
				if (Random.Range(0,2)==0)
				   imgTmpIn +=1;
            	else
    			   imgTmpIn = 0;

			}
			faceMaterials[0] = faces[ imgTmpIn ];
			face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
			currentTime += TALK_CHANGE_FACE_DELAY;
			yield return new WaitForSeconds(TALK_CHANGE_FACE_DELAY);
		}
		faceMaterials[0] = faces[0];
		face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
		isTalking = false;
	}

	/// <summary>
	/// Reacts only to this character's own death: it stops any talk and shows face 0.
	/// </summary>
	private void OnNpcDied(NpcController obj)
	{
		if (obj == npc)
		{
			if (talkAnimation != null)
			{
				StopCoroutine(talkAnimation);
				talkAnimation = null;
			}
			faceMaterials[0] = faces[0];
			face.GetComponent<SkinnedMeshRenderer>().materials = faceMaterials;
		}
	}

	Coroutine talkAnimation;

	/// <summary>
	/// A running talk is stopped before the new one starts, so calls restart the animation rather
	/// than stack.
	/// </summary>
	public void PlayTalkAnimation(float duration)
	{
		if (talkAnimation != null)
		{
			StopCoroutine(talkAnimation);
			talkAnimation = null;
		}
		talkAnimation = StartCoroutine(UpdateTalkFaceAnimation(duration));
	}

	bool isMoveToRagdoll = false;
	/// <summary>
	/// Moves the unit root to the animated model's pose and zeroes the model's local offset, so
	/// each frame's movement builds up on parent instead of on the child.
	/// </summary>
	void Update()
	{
		parent.position = anim.transform.position;
		parent.rotation = anim.transform.rotation;
		anim.transform.localPosition = Vector3.zero;
		anim.transform.localRotation = new Quaternion();
		if (isMoveToRagdoll)
		{
			// Moves transform.parent to the pelvis, then shifts the pelvis back by the same
			// offset, so a pelvis that moved with its parent keeps its world position while the
			// root follows the ragdoll.
			Vector3 ragdoll_root_offset = pelvis.transform.position - transform.parent.transform.position;
			transform.parent.transform.position = pelvis.transform.position;
			pelvis.transform.position = pelvis.transform.position - ragdoll_root_offset;
		}
	}

	/// <summary>
	/// Unity calls this on the Animator's object; the call is forwarded so the unit controller can
	/// set IK.
	/// </summary>
	void OnAnimatorIK()
	{
		if (baseUnitController != null) baseUnitController.OnAnimatorIK();
	}

	void FootStep()
	{
		baseUnitController.FootStep();
	}

	void AnimationAudio(string clip)
	{
		baseUnitController.AnimationAudio(clip);
	}

	/// <summary>
	/// Steps 1 to 4 act in order: 1 spawns the cigarette and the pack, 2 moves the cigarette to the
	/// head, 3 moves it back to the right hand, and 4 drops it with physics. The cigarette is found
	/// by the NPC id plus a suffix, so steps 2 to 4 need step 1's cigarette to still exist. Other
	/// step values do nothing.
	/// </summary>
	void SmokeAnimation(int step)
	{
		switch (step)
		{
		case 1:
			// check is any cigarette exist
			GameObject oldCig = GameObject.Find(npc.npcMeta.id + "cigarette");
			if (oldCig != null)
			{
				Destroy(oldCig);
			}
		
			GameObject item = (GameObject)GameObject.Instantiate(Resources.Load("Weapon/cigarette"));
			item.name = npc.npcMeta.id+"cigarette";
			item.transform.parent = pelvis.FindChild("mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:RightShoulder/mixamorig:RightArm/mixamorig:RightForeArm/mixamorig:RightHand");
			item.transform.localPosition = new Vector3(-0.021f, 0.281f, 0.052f);
			item.transform.localRotation = Quaternion.Euler(-30, -180, -180);

			GameObject itemPack = (GameObject)GameObject.Instantiate(Resources.Load("Weapon/pack_of_cigarettes"));
			itemPack.name = npc.npcMeta.id+"cigarettePack";
			itemPack.transform.parent = pelvis.FindChild("mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:LeftShoulder/mixamorig:LeftArm/mixamorig:LeftForeArm/mixamorig:LeftHand");
			itemPack.transform.localPosition = new Vector3(-0.051f, 0.300f, 0.086f);
			itemPack.transform.localRotation = Quaternion.Euler(11, 80, 0);
			itemPack.transform.localScale = Vector3.one * 1.3f;

			// These timed lifetimes remove both props even if step 4 never runs.
			Destroy(item, 12);
			Destroy(itemPack, 4);
			break;
		case 2:
			GameObject itemHolderMouth = GameObject.Find(npc.npcMeta.id+"cigarette");
			itemHolderMouth.transform.parent = pelvis.FindChild("mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head");
			itemHolderMouth.transform.localPosition = new Vector3(0f, 0.032f, 0.22f);
			itemHolderMouth.transform.localRotation = Quaternion.Euler(Vector3.zero);
			break;
		case 3:
			GameObject itemHolderHAnd = GameObject.Find(npc.npcMeta.id+"cigarette");
			itemHolderHAnd.transform.parent = pelvis.FindChild("mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:RightShoulder/mixamorig:RightArm/mixamorig:RightForeArm/mixamorig:RightHand");
			itemHolderHAnd.transform.localPosition = new Vector3(-0.021f, 0.281f, 0.052f);
			itemHolderHAnd.transform.localRotation = Quaternion.Euler(-30, -180, -180);
			break;
		case 4:
			GameObject itemKiller = GameObject.Find(npc.npcMeta.id+"cigarette");
			itemKiller.transform.parent = null;
			// A Rigidbody plus a 0.3 box collider lets the detached cigarette fall and land.
			itemKiller.AddComponent<Rigidbody>();
			BoxCollider box = itemKiller.AddComponent<BoxCollider>();
			box.size = new Vector3(0.3f, 0.3f, 0.3f);
			break;
		}
	}
}

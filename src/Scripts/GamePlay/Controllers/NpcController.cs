/*
 * Runs one school NPC: it follows a timed schedule of usable objects, speaks localized phrases,
 * reacts to being caught or killed, and can be spawned from an NpcMeta. The schedule lives in
 * usableObjectsByNPC, CurrenUsableObjectIndex and ElapsedUsingObjTime, and the SelectUsableObject
 * coroutine checks it once per second. Every spoken line goes through Talk, which drives the
 * animator and voice and raises OnNpcTalk for the bubble UI. SpawnNpc assigns npcMeta right after
 * Instantiate, before Start reads the schedule from it.
 */
using UnityEngine;
using System.Collections;

public class NpcController : BaseUnitController
{
    public PushFromRoofZone RoofZone { get; set; }

    public event System.Action<NpcController> OnTalkQuest;
    public event System.Action<string, GameObject, Color, SpeechBubble.BubbleType> OnNpcTalk;

    public NpcMeta npcMeta = new NpcMeta();

    public bool canBeWitness = true;
    /// <summary>
    /// True only when the id is not SENPAI_ID, canBeWitness is set, and Account.WitnessIds contains
    /// the id. It is recomputed on every read.
    /// </summary>
    private bool IsWitness
    {
        get
        {
            return npcMeta.id != SENPAI_ID
                   && canBeWitness
                   && Account.WitnessIds.Contains(npcMeta.id);
        }
    }

    public NavMeshAgent navMeshAgent;

    public UsableObjectByNPC currenUsableObjectByNPC;
    public UsableObjectAndTimeMeta[] usableObjectsByNPC;

    public float ElapsedUsingObjTime { get; set; }

    public int CurrenUsableObjectIndex { get; private set; }
    private const float UPDATE_USABLE_DELAY = 1f;

    // Words pronunciation task ratio (sec per char)
    public const float WORDS_PRONUNCIATION_RATIO = 0.06666667f;

    public bool canLookAtPlayer = false;

    AiEventsDetector aiEventsDetector;
    Animator aiStates;
    PlayerController player;
    int lastDialogReply = 0;

    /// <summary>
    /// True while at least one handler is subscribed to OnTalkQuest.
    /// </summary>
    public bool HasQuest
    {
        get { return OnTalkQuest != null; }
    }

    void Awake()
    {
        base.Awake();
    }

    const int SENPAI_ID = 12;
    /// <summary>
    /// Shared by all NPCs. Each Start takes shockIndex % 3 and then increments it, so successive
    /// NPCs get shock variants 0, 1, 2, 0, …
    /// </summary>
    static int shockIndex;
    // Use this for initialization

    protected void Start()
    {
        base.Start();
        navMeshAgent.enabled = true;
        aiEventsDetector = GetComponentInChildren<AiEventsDetector>();
        aiStates = aiEventsDetector.transform.GetComponent<Animator>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();

        usableObjectsByNPC = npcMeta.usableObjectAndTimeMeta;
        // Entry 0 starts at once with no time check, and later entries are reached only through
        // SelectUsableObject. The usableObject field is a scene object name looked up with
        // GameObject.Find.
        if (usableObjectsByNPC.Length > 0)
        {
            currenUsableObjectByNPC = GameObject.Find(usableObjectsByNPC[CurrenUsableObjectIndex].usableObject).GetComponent<UsableObjectByNPC>();
            currenUsableObjectByNPC.StartUsing(this);
        }
        StartCoroutine(SelectUsableObject());

        anim.SetInteger(HashIDs.Instance().ShockIndex, shockIndex % 3);
        shockIndex++;
        anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
    }

    /// <summary>
    /// Starts the 2-second pull behind the player at once. After 0.3 s, and only if still alive, it
    /// plays Assassination, informs the player and sets NervousLook 3 s later.
    /// </summary>
    public void CaughtByTeacher()
    {
        StartCoroutine(TweenPosKillAnimation());
        StartCoroutine(Actions.DelayCall(() =>
        {
            if (IsAlive)
            {
                anim.Play(HashIDs.Instance().Assassination);
                player.CaughtByTeacher();
                StartCoroutine(Actions.DelayCall(() => anim.SetBool(hash.NervousLook, true), 3.0f));
            }
        }, 0.3f));
    }

    /// <summary>
    /// The target is 0.45 units behind the player and 0.15 units to the player's left. The lerp
    /// factor currentTweenTime*2 reaches 1 after 0.5 s, so from then until 2 s the NPC snaps to
    /// that point each frame. The capsule becomes a trigger and stays one.
    /// </summary>
    IEnumerator TweenPosKillAnimation()
    {
        float tweenTime = 2.0f;
        float currentTweenTime = 0f;
        GetComponent<CapsuleCollider>().isTrigger = true;
        while (currentTweenTime < tweenTime)
        {
            currentTweenTime += Time.deltaTime;
            cachedTransform.position = Vector3.Lerp(cachedTransform.position,
                player.cachedTransform.position + player.cachedTransform.forward*-0.45f +
                player.cachedTransform.right*-0.15f, currentTweenTime*2);
            cachedTransform.rotation = Quaternion.Lerp(cachedTransform.rotation, player.cachedTransform.rotation, currentTweenTime*2);
            yield return new WaitForEndOfFrame();
        }
    }


    public new void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
    }

    public new void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
    }

    /// <summary>
    /// The index advances only when the NPC is alive, a next entry exists, the day clock has
    /// reached that entry's startTime, and the current entry has been used for its usingTime. For
    /// example, with usingTime 10 and a next startTime of 60, the switch happens at the first tick
    /// with the clock ≥ 60 and elapsed time ≥ 10. The index moves at most one entry per tick.
    /// </summary>
    IEnumerator SelectUsableObject()
    {
        while (true)
        {
            if (IsAlive && CurrenUsableObjectIndex < (usableObjectsByNPC.Length - 1) &&
                GameController.Instance().timeSinceDayStart >= usableObjectsByNPC[CurrenUsableObjectIndex + 1].startTime &&
                ElapsedUsingObjTime >= usableObjectsByNPC[CurrenUsableObjectIndex].usingTime)
            {
                CurrenUsableObjectIndex++;
                SetUsableObject();
            }
            yield return new WaitForSeconds(UPDATE_USABLE_DELAY);
        }
    }

    /// <summary>
    /// Carries the started and paused state from the old object over to the new one. With no
    /// previous object, the new one is started and not paused. If the old object was not started
    /// for this NPC, the new one is not started either.
    /// </summary>
    public void SetUsableObject()
    {
        ElapsedUsingObjTime = 0;
        bool startWork = true;
        bool isPaused = false;
        if (currenUsableObjectByNPC != null)
        {
            startWork = currenUsableObjectByNPC.IsStartedForNPC(this);
            isPaused = currenUsableObjectByNPC.IsPausedForNPC(this);
            currenUsableObjectByNPC.StopUsing(this);
        }
        currenUsableObjectByNPC = GameObject.Find(usableObjectsByNPC[CurrenUsableObjectIndex].usableObject)
            .GetComponent<UsableObjectByNPC>();

        if (startWork)
        {
            currenUsableObjectByNPC.StartUsing(this);
            currenUsableObjectByNPC.PauseUsing(this, isPaused);
        }
    }

    /// <summary>
    /// The immediate part marks the NPC dead, stops detector coroutines, releases its object, stops
    /// the agent, fires OnDied and notifies GameController. After the delay, the capsule is laid
    /// along Z near the floor (direction 2) as a trigger, animation is disabled and the agent is
    /// destroyed.
    /// </summary>
    public void Die(float delay, bool enableRagdoll = true)
    {
        IsAlive = false;

        aiEventsDetector.StopAllCoroutines();

        if (currenUsableObjectByNPC != null)
            currenUsableObjectByNPC.StopUsing(this);

        if (navMeshAgent != null && navMeshAgent.enabled)
            navMeshAgent.Stop();

        aiStates.SetTrigger(hash.OnDied);

        // Subscribed before the delay, so if the player dies first the ragdoll is enabled through
        // Player_OnPlayerDead. When enableRagdoll is false, the subscription stays in place after
        // the delay.
        player.OnPlayerDead += Player_OnPlayerDead;
        StartCoroutine(Actions.DelayCall(() =>
                                         {
                                             var capsule = GetComponent<CapsuleCollider>();
                                             capsule.center = new Vector3(0, 0.1f, -0.7f);
                                             capsule.direction = 2;
                                             capsule.isTrigger = true;
                                             GetComponent<DoneEnemyAnimation>().enabled = false;

                                             Destroy(navMeshAgent);
                                             if (enableRagdoll)
                                             {
                                                 CurrentAppearance.RagdollSetActive(true); 
                                                 player.OnPlayerDead -= Player_OnPlayerDead;
                                             }
                                         }, delay));

        GameController.Instance().NotifyNpcDied(this);
    }

    private void Player_OnPlayerDead()
    {
        CurrentAppearance.RagdollSetActive(true);
    }

    public void CallToSeeCorpse(Transform trans, Vector3 lastSeenPosition)
    {
        aiEventsDetector.OnCorpse(trans, lastSeenPosition);
    }

    public float TalkTerrified()
    {
        // Random.Range with ints excludes the upper bound, so any entry of the list can be picked.
        string phraze = NpcChatResponseList.terrifiedResponses[Random.Range(0, NpcChatResponseList.terrifiedResponses.Length)];
        return Talk(phraze, SpeechBubble.red);
    }

    public float TalkTerrifiedSenpai()
    {
        string phraze = NpcChatResponseList.terrifiedResponsesSenpai[Random.Range(0, NpcChatResponseList.terrifiedResponsesSenpai.Length)];
        return Talk(phraze, SpeechBubble.red);
    }

    public float TalkStrange(AiEventsDetector.PlayerStrangeAppearance value)
    {
        string strangeResponse = string.Empty;
        switch (value)
        {
            case AiEventsDetector.PlayerStrangeAppearance.Weapon:

                    // The range has one extra slot past the list. With 4 responses, index 4 (1 in
                    // 5) builds a weapon-specific key from the inventory value at the current
                    // weapon index.
                    int index = Random.Range(0, NpcChatResponseList.strangeResponses.Length + 1);

                    if (index >= NpcChatResponseList.strangeResponses.Length)
                    {
                        strangeResponse = "ui.default_replies.weapon_" + player.inventory[player.CurrentWeaponIndex];
                    }
                    else
                    {
                        strangeResponse = NpcChatResponseList.strangeResponses[index];
                    }
                break;

            case AiEventsDetector.PlayerStrangeAppearance.Insanity:
                break;
        }
        return Talk(strangeResponse, SpeechBubble.yellow);
    }

    public float Talk(string textKey)
    {
        return Talk(textKey, SpeechBubble.white);
    }

    /// <summary>
    /// Always returns 3.27 s regardless of phrase length. Talk stays true on the animator for that
    /// time, while mouth animation length scales with the phrase. If the localized text equals that
    /// of "ui.dialogreplies.13", animation and voice are skipped but OnNpcTalk is still raised.
    /// </summary>
    public float Talk(string textKey, Color color)
    {
        string phrase = I18n.GetString(textKey);
        float duration = 3.27f;

        if (phrase != I18n.GetString("ui.dialogreplies.13"))
        {
            anim.SetBool(HashIDs.Instance().Talk, true);
            StartCoroutine(Actions.DelayCall(() => anim.SetBool(HashIDs.Instance().Talk, false), duration));
            CurrentAppearance.PlayTalkAnimation(phrase.Length * WORDS_PRONUNCIATION_RATIO);

            characterSound.PlayPhrase(textKey, npcMeta.id);
        }

        if (OnNpcTalk != null)
            OnNpcTalk(phrase, gameObject, color, SpeechBubble.BubbleType.speech);

       
        return duration;
    }

    /// <summary>
    /// Returns false without speaking when dialogReplies is null. Witnesses cycle keys
    /// "ui.talkcircle.replies.21" + 0..2, and others cycle dialogReplies in order (3 replies give
    /// 0, 1, 2, 0). Both paths share lastDialogReply.
    /// </summary>
    public bool TalkDialog()
    {
        if (npcMeta.dialogReplies == null)
            return false;

        string phrase = IsWitness
                            ? string.Format("ui.talkcircle.replies.21{0}", lastDialogReply)
                            : npcMeta.dialogReplies[lastDialogReply];
        lastDialogReply = lastDialogReply + 1;
        if (IsWitness
                ? (lastDialogReply >= (3))
                : (lastDialogReply >= npcMeta.dialogReplies.Length))
        {
            lastDialogReply = 0;
        }
        // Speed drops to 0.95 and is set back to 1.0 at 0.2, 0.4 and 0.6 s.
        if (IsWitness)
        {
            navMeshAgent.speed = 0.95f;
            StartCoroutine(Actions.DelayCall(() => { navMeshAgent.speed = 1.0f; }, 0.2f));
            StartCoroutine(Actions.DelayCall(() => { navMeshAgent.speed = 1.0f; }, 0.4f));
            StartCoroutine(Actions.DelayCall(() => { navMeshAgent.speed = 1.0f; }, 0.6f));
        }
        // The phrase is spoken after 0.6 s. IsWitness is read again at that moment to pick the
        // bubble colour.
        StartCoroutine(Actions.DelayCall(() => Talk(phrase,
                                                    IsWitness
                                                        ? SpeechBubble.red
                                                        : SpeechBubble.white), 0.6f));

        // Head look-at is not enabled while sitting with a drink, and it is cleared after 4 s
        // either way.
        if (!(anim.GetBool(HashIDs.Instance().SitDrink)))
        {
            canLookAtPlayer = true;
        }
        StartCoroutine(Actions.DelayCall(() => canLookAtPlayer = false, 4f));
        return true;
    }

    /// <summary>
    /// Eases lookWeight toward HEAD_IK_LOOKAT_WEIGHT or 0 at lookSmoother speed. The look target is
    /// always the player's head.
    /// </summary>
    public override void OnAnimatorIK()
    {
        lookWeight = Mathf.Lerp(lookWeight, canLookAtPlayer ? HEAD_IK_LOOKAT_WEIGHT : 0f, Time.deltaTime * lookSmoother);
        anim.SetLookAtWeight(lookWeight);
        anim.SetLookAtPosition(player.CurrentAppearance.head.position);
    }

    public AiEventsDetector GetAiEventsDetector()
    {
        return aiEventsDetector;
    }

    public Animator GetAiStates()
    {
        return aiStates;
    }

    public void StartDialog(bool value)
    {
        aiEventsDetector.StartDialog(value);
    }

	/// <summary>
	/// Uses Actions.DelayCall with zero delay, then releases the current usable object before
	/// destroying the NPC.
	/// </summary>
	public void GoHome()
	{
		StartCoroutine(Actions.DelayCall(
			() =>
			{
				if (currenUsableObjectByNPC != null)
				{
					currenUsableObjectByNPC.StopUsing(this);
				}
				Destroy(gameObject);
			}, 0));
	}

	public static void SpawnNpc(NpcMeta meta)
	{
		GameObject go = Instantiate(Resources.Load("NPC-Default") as GameObject) as GameObject;
		NpcController controller = go.GetComponent<NpcController>();

		// The localized NPC name is appended to the clone's name.
		go.name += I18n.GetString(string.Format("npc.name.id{0}", meta.id));
		controller.npcMeta = meta;
		controller.appearanceIndex = controller.GetUniformId();
	    controller.GetCharacterWear(controller.GetUniformId()).SetActive(true);
		go.tag = meta.tag;
		go.transform.position = new Vector3(meta.x, meta.y, meta.z);
	}

    /// <summary>
    /// A school-girl NPC takes the player's uniform when it lies in girl_school_uniform_01..03.
    /// Otherwise the NPC keeps its own npcMeta.wear.
    /// </summary>
    private int GetUniformId()
    {
        return npcMeta.wear == (int)CharacterPrefabPreferences.WearTypes.girlSchool && Account.PlayerAppearance.uniform >= (int)CharacterPrefabPreferences.WearTypes.girl_school_uniform_01 && Account.PlayerAppearance.uniform <= (int)CharacterPrefabPreferences.WearTypes.girl_school_uniform_03
            ? Account.PlayerAppearance.uniform
            : npcMeta.wear;
    }

    /// <summary>
    /// Hides every non-null wear object, stores the new type, shows the wear chosen by
    /// GetUniformId, then notifies listeners.
    /// </summary>
    public void ChangeWear(CharacterPrefabPreferences.WearTypes type)
	{
		foreach( var wear in characterWear)
		{
			if (wear != null)
			{
				wear.SetActive(false);
			}
		}

	    npcMeta.wear = (int) type;
		appearanceIndex = GetUniformId();
        GetCharacterWear(GetUniformId()).SetActive(true);
		NotifyOnAppearanceChanged();
	}

    /// <summary>
    /// Fires only when a handler exists and the NPC is not a witness. The return value tells
    /// whether it fired.
    /// </summary>
    public bool TalkQuest()
    {
        if (OnTalkQuest != null && !IsWitness)
        {
            OnTalkQuest(this);
            return true;
        }
        return false;
    }
}

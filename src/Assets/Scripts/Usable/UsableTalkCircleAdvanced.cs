/*
 * Plays a scripted conversation. phrases is an ordered list of npcID and phraseID pairs, and only
 * the user whose npcMeta.id matches the current entry says it. UpdateUsers, started in Start, runs
 * each second. It counts users standing at their waypoints, then moves or orients each user not
 * flagged true and calls Talk, then advances ElapsedUsingObjTime according to the flags. The
 * conversation runs only while npcsInsideCircle reaches ENOUGH_TO_TALK; below that, users text on
 * phones. The PhraseIndex setter wraps at the end of phrases and can start a pause before the
 * script repeats.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq.Expressions;

public class UsableTalkCircleAdvanced : UsableObjectByNPC
{
    private const int DELAY = 1;
    public int ENOUGH_TO_TALK = 2;
    public bool countTimeOnlyWhenTalking = false;
    public bool isPlayOnce = false;
    public Color speechBubbleColor = SpeechBubble.white;
    public float patrolSpeed = 2f;
    public GameObject[] patrolWayPoints;
    public GameObject center;
    /// <summary>
    /// Recounted at the start of every tick, before any Talk call reads it.
    /// </summary>
    private int npcsInsideCircle;
    public TalkCirclePhrase[] phrases;
    protected bool canTalkDelay = true;
    bool isWaitingPhraseDuration = false;
    /// <summary>
    /// Sum over spoken phrases of 7 minus (lastPhraseTime + 0.5). For example, a phrase with
    /// lastPhraseTime 2 adds 4.5. It is consumed when the script wraps.
    /// </summary>
    float waitingPhraseDuration = 0;
    int phrasesIndex = 0;
    /// <summary>
    /// Every increment goes through this setter, so wrapping and the end-of-script pause happen in
    /// one place.
    /// </summary>
    int PhraseIndex
    {
        get
        {
            return phrasesIndex;
        }
        set
        {
            phrasesIndex = value;
            if (phrasesIndex >= phrases.Length)
            {
                phrasesIndex = 0;

                // With isPlayOnce the per-tick increment is skipped, so this is the only change
                // made here to ElapsedUsingObjTime.
                if (isPlayOnce)
                {
                    foreach (var kvp in npcControllers)
                    {
                        kvp.Key.ElapsedUsingObjTime = 9999;
                    }
                }

                if (waitingPhraseDuration > 0)
                {
                    isWaitingPhraseDuration = true;
                    // While set, no user speaks or advances the script; it is cleared after the
                    // accumulated duration.
                    StartCoroutine(Actions.DelayCall(() => {
                        isWaitingPhraseDuration = false;
                    }, Mathf.Abs(waitingPhraseDuration)));
                    waitingPhraseDuration = 0;
                }

            }
        }
    }

    void Start()
    {
        StartCoroutine(UpdateUsers());
    }

    public override void StartUsing(NpcController npc)
    {
        base.StartUsing(npc);

        SetDestination(npc.navMeshAgent, patrolWayPoints[0].transform.position, patrolSpeed);
    }

    public override void StopUsing(NpcController npc)
    {
        base.StopUsing(npc);
        npc.anim.SetBool(HashIDs.Instance().TextPhone, false);
        npc.anim.SetBool(HashIDs.Instance().NervousLook, false);
        npc.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.phone].SetActive(false);
    }

    IEnumerator UpdateUsers()
    {
        while (true)
        {
            yield return new WaitForSeconds(DELAY);

            npcsInsideCircle = 0;
            int index = -1;
            foreach (var v in npcControllers.Keys)
            {
                // Waypoint index is derived the same way in both loops, so each user is checked
                // against the same waypoint. This count also includes users flagged true.
                index = Mathf.Clamp(index + 1, 0, patrolWayPoints.Length - 1);

                if(!CheckIfTooFar(index, v))
                {
                    npcsInsideCircle++;
                }
            }

            NpcController npcToTalk = null;
            index = -1;
            foreach (var v in npcControllers.Keys)
            {
                index = Mathf.Clamp(index + 1, 0, patrolWayPoints.Length - 1);

                if (npcControllers[v])
                {
                    continue;
                }
                if (CheckIfTooFar(index, v))
                {
                    SetDestination(v.navMeshAgent, patrolWayPoints[index].transform.position, patrolSpeed); 
                }
                else
                {
                    var angle = Quaternion.Angle(v.transform.rotation, Quaternion.LookRotation(v.transform.position - center.transform.position));

                    if (angle < 175 && angle > 5) 
                    {
                        v.StartCoroutine(UsableObjectByNPC.TweenLookAt(v.transform, center.transform));
                    }

                    Vector3 targetPostition = new Vector3( center.transform.position.x, v.transform.position.y, center.transform.position.z ) ;
                    v.transform.LookAt( targetPostition ) ;

                    if (!isWaitingPhraseDuration)
                    {
                        // Talk below can increment PhraseIndex, so users later in this loop are
                        // compared against the following entry.
                        if (v.npcMeta.id == phrases[PhraseIndex].npcID)
                        {
                            npcToTalk = v;
                        }

                        Talk(v);
                    }

                }
            }
            // If the scripted speaker is absent, walking or skipped while enough users stand in
            // the circle, its line is dropped so the script does not stall.
            if (npcToTalk == null && npcsInsideCircle >= ENOUGH_TO_TALK && !isWaitingPhraseDuration)
            {
                PhraseIndex++;
            }

            foreach (var v in npcControllers.Keys)
            {
                // Time counts every tick unless countTimeOnlyWhenTalking is set, in which case it
                // counts only while enough users are inside.
                if(!countTimeOnlyWhenTalking
                || (countTimeOnlyWhenTalking && npcsInsideCircle >= ENOUGH_TO_TALK))
                {
                    if (!isPlayOnce)
                    {
                        v.ElapsedUsingObjTime++;
                    }
                }

            }
        }

    }

    private bool CheckIfTooFar(int index, NpcController v)
    {
        // True while the agent is still travelling beyond its stopping distance, or the user is
        // more than MIN_DIST from its waypoint.
        return (v.navMeshAgent.enabled && v.navMeshAgent.remainingDistance > v.navMeshAgent.stoppingDistance) || Vector3.Distance(v.transform.position, patrolWayPoints[index].transform.position) > MIN_DIST;
    }

    protected void Talk(NpcController npc)
    {
        // Speaks only if this user owns the current entry, the previous phrase's lock has lapsed
        // and the circle is full enough.
        if (npc.npcMeta.id == phrases[PhraseIndex].npcID && canTalkDelay && npcsInsideCircle >= ENOUGH_TO_TALK)
        {
            if (speechBubbleColor == SpeechBubble.red)
            {
                npc.anim.SetBool(HashIDs.Instance().NervousLook, true);
                
            }
            npc.Talk(phrases[PhraseIndex].phraseID, speechBubbleColor);
            // The lock reopens half a second after the phrase's reported length.
            float lastPhraseTime = npc.characterSound.lastPhraseTime + 0.5f;
            waitingPhraseDuration += (7 - lastPhraseTime);
            canTalkDelay = false;
            StartCoroutine(Actions.DelayCall(() => canTalkDelay = true, lastPhraseTime));

            PhraseIndex++;

        }
        else if (npc.IsAlive)
        {
            // Users not speaking show the phone only while too few users are inside.
            if (npcsInsideCircle < ENOUGH_TO_TALK)
            {
                npc.anim.SetBool(HashIDs.Instance().TextPhone, true);
                npc.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.phone].SetActive(true);
        
            }
            else
            {
                npc.anim.SetBool(HashIDs.Instance().TextPhone, false);
                npc.CurrentAppearance.handItems[(int)CharacterPrefabPreferences.HandItems.phone].SetActive(false);
            }
        
        }
    }
}

/// <summary>
/// One script entry: npcID is matched against npcMeta.id, and phraseID is passed to
/// NpcController.Talk.
/// </summary>
[Serializable]
public class TalkCirclePhrase
{
    public int npcID;
    public string phraseID;
}

/*
 * Level rule where the goal is talking to one NPC rather than killing it. Init finds the NPC whose
 * meta id equals targetID, makes it look embarrassed with heart particles, subscribes to its
 * talk-quest event and moves it to one of three random spots. Talking to it clears the embarrassed
 * animation and passes the level.
 */
using System;
using UnityEngine;

public class ConditionsControllerNightmare3 : ConditionsController {
    
    string title;
    bool isHidingBody;
    public int targetID;
    NpcController target;

    /// <summary>
    /// Positions and rotations are paired by index, so both arrays must keep the same length and
    /// order.
    /// </summary>
    Vector3[] targetPositions = {
        new Vector3(0.0f, 0.3f, 26f),
        new Vector3(14.6f, 0.3f, 25.3f),
        new Vector3(-25.4f, 35.67f, 25f)
        }; 

    Vector3[] targetRotations = {
        new Vector3(0f, -90f, 0f),
        new Vector3(0f, 90f, 0f),
        new Vector3(0f, 90f, 0f)
        }; 

    public override void Init(GameController gameController, string title, string info)
    {
        this.title = title;
        this.gameController = gameController;

        GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
        foreach(GameObject n in npcs)
        {
            NpcController nc = n.GetComponent<NpcController>();
            if(nc.npcMeta.id == targetID)
            {
                target = nc;
                nc.OnTalkQuest += Target_OnTalkQuest;
                nc.anim.SetBool(HashIDs.Instance().Embarrassed, true);
                nc.CurrentAppearance.heartsParticles.GetComponent<ParticleSystem>().enableEmission = true;
                // Random.Range with int arguments excludes the upper bound, so r is 0, 1 or 2
                // here.
                int r = UnityEngine.Random.Range(0, targetPositions.Length);
                target.transform.position = targetPositions[r];
                target.transform.rotation = Quaternion.Euler(targetRotations[r]);
            }
        }

        HUD.Instance().SetupTargetNpc(I18n.GetString(title), info);
    }

    /// <summary>
    /// Any talk-quest raised by the target passes the level immediately; the passed NpcController
    /// argument is not used.
    /// </summary>
    void Target_OnTalkQuest(NpcController npcController)
    {
        target.anim.SetBool(HashIDs.Instance().Embarrassed, false);

        gameController.LevelPassed(5);
    }

    void Start()
    {
        StartCoroutine(
            Actions.DelayCall(() => {
              HUD.Instance().AddTaskBubble(I18n.GetString(title), GameObject.FindWithTag("Player"), SpeechBubbleWithTask.Icon.kill);
              GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase(title, 12);
          }, 1));
    }
}

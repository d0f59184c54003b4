/*
 * Level rule where killing the Target passes the level while the other female NPCs are dressed
 * alike as decoys. Init subscribes to NPC deaths; Start shows the delayed kill task, gives each
 * female NPC tagged NPC the same uniform and look plus a kill icon, and moves the target to a
 * random spot. When a decoy dies its appearance from the level meta is restored, and the death of
 * the NPC whose id equals targetID passes the level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConditionsControllerNightmare4 : ConditionsController {
    
    string title;
    bool isHidingBody;
    public int targetID = 19;
    NpcController target;

    Vector3[] randomPositions = {
        new Vector3(-8f, 12.13f, 52.8f),
        new Vector3(-78f, .19f, 11.5f)
    };

    Vector3[] randomRotations = {
        new Vector3(0f, 153f, 0f),
        new Vector3(0f, 90f, 0f)
    };    

    public override void Init(GameController gameController, string title, string info)
    {
        this.title = title;
        this.gameController = gameController;
        gameController.OnNpcDied += OnNpcDied;
        target = GameObject.FindWithTag("Target").GetComponent<NpcController>();
        HUD.Instance().SetupTargetNpc(I18n.GetString(title), info);
    }

    void Start()
    {
        StartCoroutine(
            Actions.DelayCall(() => {
                HUD.Instance().AddTaskBubble(I18n.GetString(title), GameObject.FindWithTag("Player"), SpeechBubbleWithTask.Icon.kill);
                GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase(title, 0);
                GameObject target = GameObject.FindGameObjectWithTag("Target");
                GameObject[] TargetsArray = GameObject.FindGameObjectsWithTag("Target");
                foreach(var t in TargetsArray)
                    HUD.Instance().AddTaskIcon(t, t.GetComponent<CapsuleCollider>().height, 
                        SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.kill));
            }, 1));

        MakeGirlsLookLikeBride();
        PlaceTarget();
    }

    void MakeGirlsLookLikeBride()
    {
        List<GameObject> npcs = new List<GameObject>();
        npcs.AddRange(GameObject.FindGameObjectsWithTag("NPC"));
        foreach(GameObject n in npcs)
        {
            NpcController nc = n.GetComponent<NpcController>();
            // Only female NPCs whose meta tag is NPC get the shared look and a kill icon.
            if(!nc.npcMeta.isMale && nc.npcMeta.tag == "NPC")
            {
                // The shared look comes from a new NpcMeta built from the NPC's own, with hair,
                // face, legs and wear overridden before it is applied.
                NpcMeta meta = new NpcMeta(nc.npcMeta);
                meta.hair = 18;
                meta.face = 10;
                meta.legs = 4;
                meta.wear = 5;
                nc.ChangeWear(CharacterPrefabPreferences.WearTypes.girl_school_uniform_01);
                nc.CurrentAppearance.ApplyAppearance(meta);
                HUD.Instance().AddTaskIcon(n, n.GetComponent<CapsuleCollider>().height, 
                    SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.kill));
                
            }
        }
    }

    void PlaceTarget()
    {
        GameObject target = GameObject.FindGameObjectWithTag("Target");
        int index = UnityEngine.Random.Range(0, randomPositions.Length);
        // The navigation agent is off while the transform is set directly, so it cannot override
        // the teleport, and it is turned back on after a delay of 1.
        target.GetComponent<NavMeshAgent>().enabled = false;
        target.transform.position = randomPositions[index];
        target.transform.rotation = Quaternion.Euler(randomRotations[index]);
        StartCoroutine(
            Actions.DelayCall(() => {
                target.GetComponent<NavMeshAgent>().enabled = true;
            }, 1));

        // Reports a murder at the target's own position to its AI events detector.
        target.GetComponent<NpcController>().GetAiEventsDetector().OnMurder(target.transform);
    }

    void OnNpcDied(NpcController npcController)
    {
        if (npcController.npcMeta.id == targetID)
           gameController.LevelPassed(5);
        
        if(!npcController.npcMeta.isMale && npcController.npcMeta.tag == "NPC")
        {
            // The original look is found by matching the dead NPC's id against the level meta list
            // and reapplied with the standard school wear.
            foreach (NpcMeta m in gameController.levelMeta.npcs)
            {
                if (m.id == npcController.npcMeta.id)
                {
                    npcController.ChangeWear(CharacterPrefabPreferences.WearTypes.girlSchool);
                    npcController.CurrentAppearance.ApplyAppearance(m);
                }
            }
        }


    }
}

/*
 * Offers a kiss to every non-male NPC or teacher and stages what follows. Start hooks OnKissQuest
 * to each one's OnTalkQuest event and marks it with a confess icon. The first talk locks the
 * quest, freezes input and plays the kiss on both sides. Kissing anyone other than the NPC with
 * AKARI_ID brings that NPC behind the player with a kitchen knife, and then
 * GameController.CaughtByTeacher is called.
 */
using UnityEngine;

public class QuestKiss : Quest
{
    NpcController targetNpc;
    /// <summary>
    /// Set by the first OnKissQuest call and never cleared in this class, so only one kiss can
    /// start per component.
    /// </summary>
    bool IsInProgress;
    PlayerController player;
    int AKARI_ID;

    void Start() //Coloca el icono en cada NPC. Comunica con Npccontroller que deberia ocurrir al hablar
    {
        GameObject[] npcArray = GameObject.FindGameObjectsWithTag("NPC");
        GameObject[] teacherArray = GameObject.FindGameObjectsWithTag("Teacher");
        GameObject[] npc_and_teacher_array = new GameObject[npcArray.Length + teacherArray.Length];
        npcArray.CopyTo(npc_and_teacher_array, 0);
        teacherArray.CopyTo(npc_and_teacher_array, npcArray.Length);

        foreach (GameObject go in npc_and_teacher_array)
        {
            NpcController npc = go.GetComponent<NpcController>();
            // Male characters are skipped, so they get neither the kiss handler nor the confess
            // icon.
            if (npc.npcMeta.isMale) continue;
            npc.OnTalkQuest += OnKissQuest;
            HUD.Instance().AddTaskIcon(npc.gameObject, npc.GetComponent<CapsuleCollider>().height, SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.confess));
        }
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
    }

    void OnKissQuest(NpcController n)
    {
        if (IsInProgress)   return;
        IsInProgress = true;
        n.anim.SetBool(HashIDs.Instance().Talk, false);
        n.anim.SetBool(HashIDs.Instance().NurseSit1, false);
        n.anim.SetBool(HashIDs.Instance().SitRead, false);
        n.anim.SetBool(HashIDs.Instance().SitComputer, false);
        StartCoroutine(Actions.DelayCall(() =>
        {
            player.IsInputEnabled = false;
            CapsuleCollider collider = n.GetComponent<CapsuleCollider>();
            // The exit is reported while the collider is still enabled, and only then is the
            // collider switched off.
            player.OnTriggerExit(collider);
            collider.enabled = false;
            if (player.GetComponent<NavMeshObstacle>() != null)
                Destroy(player.GetComponent<NavMeshObstacle>());
            // Captured before the teleport below, because the knife sequence places both the
            // player and the other NPC relative to it.
            Vector3 playerStartPos = player.transform.position;
            n.anim.SetBool(HashIDs.Instance().Kiss, true);
            n.anim.Play(HashIDs.Instance().Kiss);
            player.anim.SetBool(HashIDs.Instance().Kiss, true);
            player.anim.Play(HashIDs.Instance().Kiss);
            // Places the player 0.43 units along the NPC's forward direction. LookAt uses the
            // player's own height, so the turn stays horizontal.
            player.cachedTransform.position = n.transform.position + n.transform.forward * 0.43f;
            player.cachedTransform.LookAt(new Vector3(n.transform.position.x, player.cachedTransform.position.y, n.transform.position.z));
            StartCoroutine(Actions.SetBool(n.anim, HashIDs.Instance().Kiss, false, 3f));
            StartCoroutine(Actions.SetBool(player.anim, HashIDs.Instance().Kiss, false, 3f));
            if (n.npcMeta.id != AKARI_ID)
            {
                NpcController akari = Quest.FindNpcById(AKARI_ID);
                akari.anim.SetBool(HashIDs.Instance().Embarrassed, false);
                akari.CurrentAppearance.weapons[(int)Weapon.WeaponType.kitchenKnife].SetActive(true);
                // This delay and the one below are started inside the 0.25 delay, so their 4 and 5
                // count from that point, not from the talk.
                StartCoroutine(Actions.DelayCall(() =>
                {
                    // After LookAt the player faces the kissed NPC. Subtracting forward puts the
                    // player one unit back from the start position and the knife holder two units
                    // back, directly behind.
                    player.cachedTransform.position = playerStartPos - player.cachedTransform.forward;
                    // The agent is off during the position write so the NavMeshAgent does not hold
                    // the NPC at its old spot. It is switched back on right after.
                    akari.navMeshAgent.enabled = false;
                    akari.cachedTransform.position = playerStartPos - player.cachedTransform.forward*2;
                    akari.navMeshAgent.enabled = true;
                    Weapon.KillWithKnife(akari, akari.anim, player.transform, HashIDs.Instance());
                    // The camera sits 4 units up, 2 behind and 1 to the right of the knife holder,
                    // aimed at a point 2 units above the player.
                    Vector3 camOrigin = akari.cachedTransform.position + Vector3.up * 4f + akari.cachedTransform.forward * -2f + akari.cachedTransform.right;
                    TouchCamera.Instance().SetCameraForDialog(true, camOrigin, Quaternion.LookRotation(player.cachedTransform.position + Vector3.up*2 - camOrigin));
                    akari.IsAlive = false;
                }, 4));
                StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CaughtByTeacher(); }, 5));
            }
        }, 0.25f));
    }
}

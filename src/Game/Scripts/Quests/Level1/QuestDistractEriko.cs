/*
 * Runs a two-step quest through NPC talk events. Start listens for the president's OnTalkQuest.
 * That first talk unsubscribes itself, starts listening to Eriko and plays a cutscene. Eriko's
 * talk then unsubscribes itself, points usable-object slot 6 on Eriko and slot 8 on the president
 * at TARGET_USABLE_OBJ, and plays a second cutscene. Because each handler removes itself, each
 * step runs at most once.
 */
using UnityEngine;

public class QuestDistractEriko : Quest
{
    const int ERIKO_ID = 3;
    const int PRESIDENT_ID = 5;
    const string TARGET_USABLE_OBJ = "Talk-Circle_principal_id2";

    void Start()
    {
        NpcController president = Quest.FindNpcById(PRESIDENT_ID);
        president.OnTalkQuest += OnTalkQuest_President;
    }

    void OnTalkQuest_President(NpcController n)
    {
        n.OnTalkQuest -= OnTalkQuest_President;
        NpcController eriko = Quest.FindNpcById(ERIKO_ID);
        eriko.OnTalkQuest +=  OnTalkQuest_Eriko;
        CutScene1(n);
    }

    void OnTalkQuest_Eriko(NpcController n)
    {
        n.OnTalkQuest -= OnTalkQuest_Eriko;
        int EMPLEADO_1 = 6;
        n.usableObjectsByNPC[EMPLEADO_1].usableObject = TARGET_USABLE_OBJ;
        // The new target is applied straight away only when the edited slot is the one the NPC is
        // using now. The same check follows for the president.
        if(n.CurrenUsableObjectIndex == EMPLEADO_1)    n.SetUsableObject();
        int SECRETARIO_3 = 8;
        NpcController president = Quest.FindNpcById(PRESIDENT_ID);
        president.usableObjectsByNPC[SECRETARIO_3].usableObject = TARGET_USABLE_OBJ;
        if (president.CurrenUsableObjectIndex == SECRETARIO_3) president.SetUsableObject();
        CutScene2(n);
    }

    void CutScene1(NpcController n)
    {
        int time = 10;
        NpcController targetForDialog = n;
        var player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        player.PrepareToDialog(targetForDialog, true);
        // The dialog lock lasts 10 s, which covers the second line spoken at 5 s.
        StartCoroutine(Actions.DelayCall(() => { player.PrepareToDialog(targetForDialog, false); }, time));
        targetForDialog.Talk("ui.quest.1.1");
        StartCoroutine(Actions.DelayCall(() => { targetForDialog.Talk("ui.quest.1.2"); }, 5));
    }
    void CutScene2(NpcController n)
    {
        int time = 10;
        NpcController targetForDialog = n;
        var player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        player.PrepareToDialog(targetForDialog, true);
        StartCoroutine(Actions.DelayCall(() => { player.PrepareToDialog(targetForDialog, false); }, time));
        // Unlike CutScene1, the opening line goes to the player through HearedTalk, and Eriko
        // answers 5 s later.
        player.HearedTalk("ui.quest.1.3", player.gameObject);
        StartCoroutine(Actions.DelayCall(() => { targetForDialog.Talk("ui.quest.1.4"); }, 5));
    }
}

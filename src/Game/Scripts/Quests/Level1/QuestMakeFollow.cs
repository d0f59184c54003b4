/*
 * Runs a quest for the NPC with id 16. Start subscribes to its talk event, adds UsableFollowPlayer
 * to the player and listens for day-schedule changes. The first talk plays a three-line cutscene.
 * Ten seconds after a talk, the NPC's usable-object slots 0 and 1 are pointed at the player and
 * the talk handler is removed. Schedule changes add comments while following, and at afterLessons
 * they stop the quest from being started by talk.
 */
using UnityEngine;

public class QuestMakeFollow : Quest
{
    const int ANGELINA_ID = 16;
    NpcController targetNpc;
    bool hasShownScene1;
    bool isFollowing;

    void Start()
    {
        targetNpc = Quest.FindNpcById(ANGELINA_ID);
        targetNpc.OnTalkQuest += OnTalkQuest;
        GameObject.FindWithTag("Player").AddComponent(typeof(UsableFollowPlayer));
        GameController.Instance().OnDayScheduleChanged += QuestMakeFollow_OnDayScheduleChanged;
    }

    private void QuestMakeFollow_OnDayScheduleChanged(GameController.DaySchedule obj)
    {
        // Nothing below runs while the NPC is outside its normal AI state, including the
        // unsubscription at afterLessons.
        if (!targetNpc.GetAiEventsDetector().IsInNormaAiState()) return;

        if (isFollowing && obj == GameController.DaySchedule.lessons)
            targetNpc.Talk("ui.quest.2.comment.1");
        if (obj == GameController.DaySchedule.afterLessons)
        {
            targetNpc.OnTalkQuest -= OnTalkQuest;
            if (isFollowing)
                targetNpc.Talk("ui.quest.2.comment.2");
        }
    }

    void OnTalkQuest(NpcController n)
    {
        if (!hasShownScene1)
        {
            hasShownScene1 = true;
            CutScene1(n);
        }
        // Every talk schedules this check. With talks at 0 s and 3 s, calls run at 10 s and 13 s.
        // The first starts following, and the second sees isFollowing true and skips.
        StartCoroutine(Actions.DelayCall(() =>
        {
            if (!isFollowing)
                StartFollow();
            targetNpc.OnTalkQuest -= OnTalkQuest;
        }, 10));
    }

    void StartFollow()
    {
        // StartFollow is reached only when isFollowing is false, so this toggle always sets it to
        // true.
        isFollowing = !isFollowing;
        var PLAYER = 0;
        var PLAYER_FOLLOWING = 1;
        NpcController n = targetNpc;
        // Both slots take the player's GameObject name, and each is reapplied only if it is the
        // NPC's current slot.
        n.usableObjectsByNPC[PLAYER_FOLLOWING].usableObject = GameObject.FindWithTag("Player").name;
        if (n.CurrenUsableObjectIndex == PLAYER_FOLLOWING) n.SetUsableObject();
        targetNpc.usableObjectsByNPC[PLAYER].usableObject = GameObject.FindWithTag("Player").name;
        if (n.CurrenUsableObjectIndex == PLAYER) n.SetUsableObject();
    }
    void CutScene1(NpcController n)
    {
        int time = 10;
        NpcController targetForDialog = n;
        var player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
        player.PrepareToDialog(targetForDialog, true);
        StartCoroutine(Actions.DelayCall(() => { player.PrepareToDialog(targetForDialog, false); }, time));
        targetForDialog.Talk("ui.quest.2.1");
        StartCoroutine(Actions.DelayCall(() => { targetForDialog.Talk("ui.quest.2.2"); }, 5));
        // The lines start at 0, 5 and 10 s, so the 10 s dialog lock ends just as the last line
        // begins.
        StartCoroutine(Actions.DelayCall(() => { targetForDialog.Talk("ui.quest.2.3"); }, 10));
    }
}

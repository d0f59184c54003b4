/*
 * Nightmare level rule that passes the level when the NPC whose meta id equals targetID dies. Init
 * subscribes to NPC deaths, and Start, after a delay of 1, shows the kill task, plays the title
 * phrase and puts a kill icon over every Target-tagged object.
 */
using UnityEngine;

public class ConditionsControllerNightmare1 : ConditionsController {
    
    string title;
    bool isHidingBody;
    public int targetID = 8;
    NpcController target;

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
                // The phrase argument is 14 when GameController.LevelIndex is 4 and 0 otherwise.
                GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase(title, GameController.LevelIndex == 4 ? 14 : 0);
                GameObject[] TargetsArray = GameObject.FindGameObjectsWithTag("Target");
                foreach(var t in TargetsArray)
                    HUD.Instance().AddTaskIcon(t, t.GetComponent<CapsuleCollider>().height, 
                        SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.kill));
            }, 1));
    }

    void OnNpcDied(NpcController npcController)
    {
        // The match is by meta id rather than tag, so only the NPC with that id passes the level;
        // every other death is ignored here.
        if (npcController.npcMeta.id == targetID)
           gameController.LevelPassed(5);
    }
}

/*
 * Runs a level whose goal is to kill the objects tagged Target, then hide all bodies and confess.
 * Init subscribes to the game controller's NPC-death and body-count events, and Start, after a
 * delay of 1, shows the kill task and puts a kill icon over each target. OnNpcDied counts target
 * deaths and sets IsTargetDead when the count reaches targetsCount, or flags the first innocent
 * kill and shows a game-over bubble. OnBodyCountChanged then moves the HUD pointers between graves
 * and Senpai through EnablePointerOnGraves, with isHidingBody remembering which phase is active.
 */
using UnityEngine;

public class ConditionsControllerKillTarget : ConditionsController 
{
    /// <summary>
    /// Number of Target deaths needed; it is compared with ==, so deadTargetsCount must reach
    /// exactly this value for the target to count as dead.
    /// </summary>
    public int targetsCount = 1;
    
    string title;
    /// <summary>
    /// True between the hide-body prompt and the moment every body is hidden; it keeps each prompt
    /// from repeating on later body-count events.
    /// </summary>
    bool isHidingBody;
    int deadTargetsCount = 0;
    GameObject senpaiPointer;
    GameObject[] gravesPointers;
    GameObject[] targetsPointers;

    public override void Init(GameController gameController, string title, string info)
    {
        this.title = title;
        this.gameController = gameController;
        // These two handlers drive all win and lose state in this component, so events raised
        // before Init runs are not seen.
        gameController.OnNpcDied += OnNpcDied;
        gameController.OnBodyCountChanged += OnBodyCountChanged;
        HUD.Instance().SetupTargetNpc(I18n.GetString(title), info);
    }

    void Start()
    {
        // When the cut-scene screen closes, the music switches back to the gameplay theme.
        GameObject.FindWithTag("CutSceneScreen").GetComponent<CutSceneScreen>().OnCloseScreen += () => 
            {
                SoundController.Instance.SetMood(SoundController.SoundMood.gameplayTheme, true);
            };
        // The schedule coroutines run on the game controller and HUD objects, so their lifetime is
        // tied to those objects rather than to this component.
        GameController.Instance().StartCoroutine(GameController.Instance().UpdateSchedule());
        HUD.Instance().StartCoroutine(HUD.Instance().UpdateScheduleLabel());
        StartCoroutine(
            Actions.DelayCall(() => { 
                HUD.Instance().AddTaskBubble(I18n.GetString(title), GameObject.FindWithTag("Player"), SpeechBubbleWithTask.Icon.kill);        
                GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase(title, 0);
                GameObject[] targetsArray = GameObject.FindGameObjectsWithTag("Target");
                // targetsPointers only exists once this delayed block has run, which is why
                // EnablePointerOnGraves checks it for null in its true branch.
                targetsPointers = new GameObject[targetsArray.Length];
                for (int i = 0; i < targetsArray.Length; i++)
                    targetsPointers[i] = 
                        HUD.Instance().AddTaskIcon(targetsArray[i], 
                            targetsArray[i].GetComponent<CapsuleCollider>().height, 
                            SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.kill));
            }, 1));
    }

    void OnNpcDied(NpcController npcController)
    {
        // Any death, target or not, switches to the tense theme.
        SoundController.Instance.SetMood(SoundController.SoundMood.gameplayBadTheme, true);

        if (npcController.tag == "Target") 
        {
            deadTargetsCount++;
            // With targetsCount 2, the first target death gives 1 and nothing happens; the second
            // gives 2 and marks the target dead in both the flag and the HUD.
            if (deadTargetsCount == targetsCount) 
            {
                IsTargetDead = true;
                HUD.Instance().TargetDead();
            }
        }
        else if(!HasKilledInnocent)
        {
            // Only the first innocent death sets the flag and schedules, 2 later, the game-over
            // bubble, phrase and icon over the player; later innocent deaths are ignored.
            HasKilledInnocent = true;
        StartCoroutine(
            Actions.DelayCall(() => {
                
                HUD.Instance().AddTaskBubble(I18n.GetString("ui.hud.game_over_killed_innocent"), GameObject.FindWithTag("Player"), SpeechBubbleWithTask.Icon.gameOver);
                GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase("ui.hud.game_over_killed_innocent", 0);
                var player = GameObject.FindGameObjectWithTag("Player");
                HUD.Instance().AddTaskIcon(player, 
                    player.GetComponent<CapsuleCollider>().height, 
                    SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.gameOver));
            }, 2));
        }
    }

    void OnBodyCountChanged(int HiddenBodies, int DeadNpcCount)
    {
        // With no dead NPCs, or after an innocent was killed, body hiding no longer matters and
        // the event is ignored.
        if (DeadNpcCount == 0 || HasKilledInnocent)
            return;
       
        // All bodies hidden and all targets dead, e.g. HiddenBodies 2, DeadNpcCount 2 and
        // deadTargetsCount 1 of 1, enters here; the confess step then fires only if the hide-body
        // phase had been started.
        if (HiddenBodies == DeadNpcCount && deadTargetsCount == targetsCount) 
        {
            if (isHidingBody) 
            {
                EnablePointerOnGraves(false);
            StartCoroutine(Actions.DelayCall(() =>
                {
                    HUD.Instance().AddTaskBubble(I18n.GetString("ui.hud.confess_now"), GameObject.FindWithTag("Player"), SpeechBubbleWithTask.Icon.confess);
                    GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase("ui.hud.confess_now", 0);
                }, 2));
                // Clearing the flag stops this block from repeating on later events with the same
                // counts.
                isHidingBody = false;
                GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayBodyHiddenTheme();
                SoundController.Instance.SetMood(SoundController.SoundMood.gameplayTheme, true);
                SoundController.Instance.Stop();

            }
        } 
        else if (IsTargetDead && !isHidingBody) 
        {
            // Reached when a target is dead but some body is still visible, e.g. 1 hidden of 2
            // dead; setting isHidingBody below makes the grave pointers and prompt appear only
            // once per phase.
            EnablePointerOnGraves(true);
            StartCoroutine(Actions.DelayCall(() =>
                {
                    HUD.Instance().AddTaskBubble(I18n.GetString("ui.hud.hide_body"), GameObject.FindWithTag("Player"), SpeechBubbleWithTask.Icon.dig);
                    GameObject.FindWithTag("Player").GetComponent<PlayerController>().characterSound.PlayPhrase("ui.hud.hide_body", 0);
                }, 2));
            isHidingBody = true;
        }
    }

    /// <summary>
    /// With false, the Senpai confess pointer is shown, created on first use, and grave and target
    /// pointers are hidden; with true, the reverse, with grave pointers created on first use at a
    /// fixed height of 2.
    /// </summary>
    void EnablePointerOnGraves(bool value)
    {
        if (!value)
        {
            if (senpaiPointer != null)
                senpaiPointer.SetActive(true);
            else
            {
                var senpai = GameObject.FindWithTag("Senpai");
                senpaiPointer = HUD.Instance().AddTaskIcon(senpai, 
                    senpai.GetComponent<CapsuleCollider>().height, 
                    SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.confess));
            }
            // In the normal flow the confess step follows the hide phase, so an earlier call with
            // true has already created the grave pointers.
            foreach(GameObject graveP in gravesPointers)
                    graveP.SetActive(false); 
            foreach(GameObject targetP in targetsPointers)
                    targetP.SetActive(false); 
        } 
        else 
        {      
            if (senpaiPointer != null)
                senpaiPointer.SetActive(false);            
            if (targetsPointers != null)
                foreach(GameObject targetP in targetsPointers)
                    targetP.SetActive(true);     
            if (gravesPointers != null)
                foreach(GameObject graveP in gravesPointers)
                    graveP.SetActive(true);         
            else
            {
                GameObject[] gravesArray = GameObject.FindGameObjectsWithTag("Grave");
                gravesPointers = new GameObject[gravesArray.Length];
                for (int i = 0; i < gravesArray.Length; i++)
                    gravesPointers[i] = 
                        HUD.Instance().AddTaskIcon(gravesArray[i], 2f, SpeechBubbleWithTask.GetIconName(SpeechBubbleWithTask.Icon.grave));
            }
        }
    }
}

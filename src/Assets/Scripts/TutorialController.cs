/*
 * Shows tutorial hints by tracking progress through a small state machine: get a weapon, search
 * for the target, hide the bodies, find senpai, or game over. Events from the player and the game
 * controller move the state. Each assignment to CurrentState restarts the hint coroutine, so the
 * first hint comes DELAY seconds after entering a state and repeats on that interval. A hint is a
 * random entry matching the current state and the time of day, shown as a thought bubble over the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialController : MonoBehaviour {
    public enum TutorialState { needWeapon, searchTarget, needDig, findSenpai, gameOver }

    public TutorialHintAndTime[] hints;
    public float DELAY = 60;
    private int targetsCount;
    private int deadTargetsCount;
    private GameController gameController;
    private PlayerController player;
    private NpcController target;
    private TutorialState currentState;
    TutorialState CurrentState {
        get {
            return currentState;
        }
        set {
            currentState = value;
            // Restarting here resets the hint timer on every state change, including a change that
            // sets the same state again.
            StopAllCoroutines();
            StartCoroutine(UpdateShowHint());
        }
    }

    private void Start() {
        player = GameObject.FindWithTag(Tags.Player).GetComponent<PlayerController>();
        target = GameObject.FindWithTag(Tags.Target).GetComponent<NpcController>();
        // Counts every target-tagged object; the tutorial moves on to hiding bodies only after all
        // of them have died.
        targetsCount = GameObject.FindGameObjectsWithTag(Tags.Target).Length;
        player.OnWeaponEquiped += OnWeaponEquiped;
        gameController = GameController.Instance();
        gameController.OnNpcDied += OnNpcDied;
        gameController.OnBodyCountChanged += OnBodyCountChanged;
        StartCoroutine(UpdateShowHint());
        CurrentState = player.HasWeaponInInventory() ? TutorialState.searchTarget : TutorialState.needWeapon;
    }

    private void OnBodyCountChanged(int hiddenBodies, int deadNpcCount) {
        if (CurrentState == TutorialState.needDig) {
            // Moves on only when every dead NPC is hidden: with 2 dead and 2 hidden it advances,
            // and a later third death (3 versus 2) sends it back to needDig.
            if (hiddenBodies == deadNpcCount)
                CurrentState = TutorialState.findSenpai;
        }
        else if (CurrentState == TutorialState.findSenpai) {
            if (hiddenBodies != deadNpcCount)
                CurrentState = TutorialState.needDig;
        }
    }

    void OnNpcDied(NpcController obj) {
        // Any non-target death ends the tutorial in gameOver, whatever the current state.
        if (obj.tag == Tags.Target) {
            deadTargetsCount++;
            if (deadTargetsCount == targetsCount) {
                // A target dying while digging or looking for senpai leaves the state alone, so
                // progress is never undone here.
                if (CurrentState == TutorialState.searchTarget || CurrentState == TutorialState.needWeapon)
                    CurrentState = TutorialState.needDig;
            }
        }
        else
            CurrentState = TutorialState.gameOver;
    }

    void OnWeaponEquiped(Weapon.WeaponType obj) {
        if (CurrentState == TutorialState.needWeapon && player.HasWeaponInInventory())
            CurrentState = TutorialState.searchTarget;
    }

    IEnumerator UpdateShowHint() {
        while (true) {
            yield return new WaitForSeconds(DELAY);
            ShowHint();
        }
    }

    private void ShowHint() {
        if (!Account.IsHintEnabled || !player.IsInputEnabled || IsTargetNear())
            return;
        List<TutorialHintAndTime> fittingHints = new List<TutorialHintAndTime>();
        foreach (var item in hints) {
            // Both time bounds are exclusive: an entry with timeSince 10 and timeTo 20 fits only
            // while the day time is strictly between 10 and 20.
            if (item.state == CurrentState && item.timeSince < gameController.timeSinceDayStart && item.timeTo > gameController.timeSinceDayStart)
                fittingHints.Add(item);
        }
        if (fittingHints.Count > 0)
            player.HearedTalk(fittingHints[Random.Range(0, fittingHints.Count)].hintId, player.gameObject, SpeechBubble.white, SpeechBubble.BubbleType.thought, false);
    }

    private bool IsTargetNear() {
        // Within 12 world units of the target during the search, hints are held back.
        return CurrentState == TutorialState.searchTarget && Vector3.Distance(player.cachedTransform.position, target.cachedTransform.position) < 12;
    }
}

/// <summary>
/// One hint entry: the state it applies to, the exclusive day-time window in which it can appear,
/// and the id passed to HearedTalk.
/// </summary>
[System.Serializable]
public class TutorialHintAndTime {
    public TutorialController.TutorialState state;
    public int timeSince;
    public int timeTo;
    public string hintId;
}

using UnityEngine;

// Base of the NPC AI states (behaviours of the AI animator's states on the NPC's "AI" child).
// OnStateEnter finds the NPC the state drives.
public class BaseState : StateMachineBehaviour
{
    protected AiEventsDetector aiEventsDetector;
    protected Animator anim;
    protected NpcController npcController;
    protected Transform transform;
    protected NavMeshAgent nav;
    protected Transform corpse;
    protected Vector3 lastCorpsePosition;

    private bool isInDialog;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        aiEventsDetector = animator.GetComponent<AiEventsDetector>();
        npcController = animator.transform.parent.GetComponent<NpcController>();
        anim = npcController != null ? npcController.anim : animator.GetComponentInParent<BaseUnitController>().anim;
        transform = animator.transform.parent;
        nav = transform.GetComponent<NavMeshAgent>();
    }

    // Leaving a state ends a dialog the state had paused the NPC for.
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (isInDialog) {
            OnPlayerStartedDialog(false);
        }
    }

    // The player starts (true) or ends (false) a dialog with this NPC: it stops, pauses what it
    // was using and looks at her; afterwards it goes on.
    protected void OnPlayerStartedDialog(bool value) {
        if (npcController == null) {
            return;
        }
        isInDialog = value;
        if (nav != null && nav.isActiveAndEnabled) {
            if (value) {
                nav.Stop();
            } else {
                nav.Resume();
            }
        }
        UsableObjectByNPC usable = npcController.currenUsableObjectByNPC;
        if (usable != null && usable.IsStartedForNPC(npcController)) {
            usable.PauseUsing(npcController, value);
        }
        npcController.canLookAtPlayer = value && npcController.IsAlive;
        if (value) {
            GameObject player = GameObject.FindWithTag(Tags.Player);
            if (player != null && transform != null && nav != null && nav.isActiveAndEnabled) {
                Vector3 playerPosition = player.transform.position;
                transform.LookAt(new Vector3(playerPosition.x, transform.position.y, playerPosition.z));
            }
        }
    }

    // Length of the agent's way to a point (straight when it has no agent).
    protected float CalculatePathLength(Vector3 targetPosition) {
        if (nav == null || !nav.isActiveAndEnabled) {
            return Vector3.Distance(transform.position, targetPosition);
        }
        NavMeshPath path = new NavMeshPath();
        nav.CalculatePath(targetPosition, path);
        Vector3 previous = transform.position;
        float length = 0;
        foreach (Vector3 corner in path.corners) {
            length += Vector3.Distance(previous, corner);
            previous = corner;
        }
        return length + Vector3.Distance(previous, targetPosition);
    }

    // A witness near a teacher sends her to check the corpse (teacher's AI goes to CorpseTeacherState).
    protected void CallTeacherToSeeCorpse(NpcController teacher, Transform corpse, Vector3 corpsePosition, float radius) {
        if (teacher == null || !teacher.IsAlive || corpse == null || npcController == null || !npcController.IsAlive) {
            return;
        }
        if (Vector3.Distance(transform.position, teacher.cachedTransform.position) > radius) {
            return;
        }
        Vector3 teacherPosition = teacher.cachedTransform.position;
        transform.LookAt(new Vector3(teacherPosition.x, transform.position.y, teacherPosition.z));
        npcController.TalkTerrified();
        teacher.CallToSeeCorpse(corpse, corpsePosition);
    }

    // Students who see this terrified NPC get terrified too and run.
    public void TellEveryoneToRun() {
        if (aiEventsDetector == null) {
            return;
        }
        Transform notifier = corpse != null ? corpse : transform;
        foreach (Collider agent in aiEventsDetector.collidersInFieldOfView.ToArray()) {
            if (agent == null) {
                continue;
            }
            NpcController rival = agent.GetComponent<NpcController>();
            if (rival != null && rival != npcController && rival.IsAlive && rival.tag == Tags.NPC &&
                rival.GetAiEventsDetector() != null && rival.GetAiEventsDetector().IsInNormaAiState()) {
                rival.GetAiEventsDetector().OnMurder(notifier);
            }
        }
    }
}

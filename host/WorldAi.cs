// The NPC AI animator graphs (on the NPC's "AI" child, beside AiEventsDetector, which sets "OnMurder" and
// "OnCorpse"; NpcController.Die sets "OnDied"): students run from a murder and fetch a teacher when they
// find a body; teachers come to check the body and catch the player.
// They are the wears' aiController: CharacterPrefabPreferences.ApplyAppearance gives the active wear's
// graph to the NPC's AI animator (the teacher wear the teacher graph), InitLevel5 swaps one in at night.
using UnityEngine;

public static partial class World
{
    static class Ai
    {
        public static readonly RuntimeAnimatorController Student = Graph("AI Student", false);
        public static readonly RuntimeAnimatorController Teacher = Graph("AI Teacher", true);

        static RuntimeAnimatorController Graph(string name, bool teacher)
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = name };
            string murder = teacher ? "Murder Teacher State" : "Murder State";
            string corpse = teacher ? "Corpse Teacher State" : "Corpse State";
            c.AddState("Normal State", ScriptableObject.CreateInstance<NormalState>());
            c.AddState(murder, teacher ? (StateMachineBehaviour)ScriptableObject.CreateInstance<MurderTeacherState>() : ScriptableObject.CreateInstance<MurderState>());
            c.AddState(corpse, teacher ? (StateMachineBehaviour)ScriptableObject.CreateInstance<CorpseTeacherState>() : ScriptableObject.CreateInstance<CorpseState>());
            c.AddState("Dead State");
            c.AddTransition("Normal State", murder, "OnMurder");
            c.AddTransition(corpse, murder, "OnMurder");
            c.AddTransition("Normal State", corpse, "OnCorpse");
            c.AddTransition(null, "Dead State", "OnDied");
            return c;
        }
    }

    // The player's body animations, as far as the scripts look at them: PlayerController only turns her in
    // the idle and walking states, so the one-off clips it plays (sitting, kissing, carrying, pushing) go
    // back to "Idle" when they are over (and their bool, if any, is off).
    // An NPC's body has only its talk layer (1): NpcController.Talk sets "Talk", the talk state picks one of
    // the talk animations (TalkRandomizer) and lasts while the bool is on; UsableTalkCircle looks at it.
    internal static class Body
    {
        public static readonly RuntimeAnimatorController Player = Graph("PlayerBody");
        public static readonly RuntimeAnimatorController Npc = NpcGraph();

        static RuntimeAnimatorController NpcGraph()
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = "NpcBody" };
            c.AddState(1, "Idle");
            c.AddState(1, "Talk", ScriptableObject.CreateInstance<TalkRandomizer>(), Clip(0, "Talk"));
            c.AddTransition("Idle", "Talk", "Talk");
            return c;
        }

        public static RuntimeAnimatorController Graph(string name)
        {
            RuntimeAnimatorController c = new RuntimeAnimatorController { name = name };
            c.AddState("Idle");
            c.AddState("Sit", Clip(1, "SitDrink", "SitRead", "Sit"));
            c.AddState("SitDesk", Clip(1, "SitDesk"));
            c.AddState("Kiss", Clip(3, "Kiss"));
            c.AddState("StartCarry", Clip(4.8f));
            c.AddState("StopCarry", Clip(2));
            c.AddState("PushOffRoof", Clip(4));
            c.AddState("Idle Tiger", Clip(0.5f, "IsTigerIdle"));
            return c;
        }

        static WorldBodyClip Clip(float seconds, params string[] holdWhile)
        {
            WorldBodyClip b = ScriptableObject.CreateInstance<WorldBodyClip>();
            b.seconds = seconds;
            b.holdWhile = holdWhile;
            return b;
        }
    }
}

// A one-off body clip: plays for its time (real seconds), stays while one of its bools is on, then
// the body goes back to "Idle" (of the clip's layer).
public class WorldBodyClip : StateMachineBehaviour
{
    public float seconds = 1;
    public string[] holdWhile = new string[0];
    float elapsed;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        elapsed = 0;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        elapsed += Time.deltaTime;
        if (elapsed < seconds) return;
        foreach (string b in holdWhile) if (animator.GetBool(b)) return;
        animator.Play("Idle", layerIndex);
    }
}

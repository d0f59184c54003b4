// The NPC AI animator graphs (see the comment at the top of AiEventsDetector): students run from a murder
// and fetch a teacher when they find a body; teachers come to check the body and catch the player.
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
}

// Stand-in for the Unity engine (UnityEngine): Animator with parameters, layers of states, transitions, state
// machine behaviours and plain root motion; NavMeshAgent moving straight to its destination.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics }
    public enum AvatarIKGoal { LeftHand = 2, RightHand }

    public class Avatar : Object { }
    class AnimState { public string name; public int hash, layer; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }
    class AnimTransition { public string from, to; public int param; }

    public class RuntimeAnimatorController : Object
    {
        internal List<AnimState> states = new List<AnimState>();
        internal List<AnimTransition> transitions = new List<AnimTransition>();
        // not Unity API: the host fills a controller with states (a layer's first = its entry) and transitions (in
        // the layer of the state they lead to); every Animator given this controller gets its own copies of the behaviours
        public void AddState(string name, params StateMachineBehaviour[] behaviours)
        {
            AddState(0, name, behaviours);
        }
        public void AddState(int layer, string name, params StateMachineBehaviour[] behaviours)
        {
            AnimState s = new AnimState { name = name, hash = Animator.StringToHash(name), layer = layer };
            s.behaviours.AddRange(behaviours);
            states.Add(s);
        }
        public void AddTransition(string from, string to, string parameterName)
        {
            transitions.Add(new AnimTransition { from = from, to = to, param = Animator.StringToHash(parameterName) });
        }
    }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public int shortNameHash { get { return hash; } }
        public float normalizedTime { get { return time; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                if (ReferenceEquals(controller, value)) return;
                controller = value;
                states = new List<AnimState>();
                transitions = new List<AnimTransition>();
                int layers = 1;
                if (value != null) foreach (AnimState s in value.states) layers = Math.Max(layers, s.layer + 1);
                current = new AnimState[layers];
                time = new float[layers];
                if (value == null) return;
                foreach (AnimState s in value.states)
                {
                    AnimState n = new AnimState { name = s.name, hash = s.hash, layer = s.layer };
                    foreach (StateMachineBehaviour b in s.behaviours)
                    {
                        StateMachineBehaviour nb = (StateMachineBehaviour)EngineLoop.ShallowCopy(b);
                        EngineLoop.CopyFields(b, nb, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                        n.behaviours.Add(nb);
                    }
                    states.Add(n);
                }
                transitions.AddRange(value.transitions);
            }
        }
        public Avatar avatar;
        public AnimatorUpdateMode updateMode;
        public bool applyRootMotion = true;
        public float speed = 1f;
        Dictionary<int, float> floats = new Dictionary<int, float>();
        Dictionary<int, int> ints = new Dictionary<int, int>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        HashSet<int> triggers = new HashSet<int>();
        List<AnimState> states = new List<AnimState>();
        List<AnimTransition> transitions = new List<AnimTransition>();
        AnimState[] current = new AnimState[1];   // by layer
        float[] time = new float[1];
        static readonly int SpeedHash = StringToHash("Speed");

        /// <summary>
        /// Unity computes its own hash of the name; this character hash need not give the same
        /// values, so hashes taken from Unity do not match here.
        /// </summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        // ---- parameters ----
        public void SetFloat(int id, float v) { floats[id] = v; }
        public void SetFloat(int id, float v, float dampTime, float deltaTime)
        {
            float cur = GetFloat(id);
            floats[id] = dampTime <= 0f ? v : cur + (v - cur) * Mathf.Clamp01(deltaTime / dampTime);
        }
        float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetInteger(int id, int v) { ints[id] = v; }
        public void SetBool(int id, bool v) { bools[id] = v; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
        public void SetTrigger(int id) { triggers.Add(id); }
        public void ResetTrigger(int id) { triggers.Remove(id); }

        // ---- states ----
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Play(StringToHash(stateName), layer, normalizedTime, stateName); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { Play(stateNameHash, layer, normalizedTime, null); }
        void Play(int hash, int layer, float t, string name)
        {
            // An unknown hash creates an empty state and enters it, running the old state's exit
            // behaviours; Unity instead warns that the state could not be found.
            AnimState s = states.Find(x => x.hash == hash && (layer < 0 || x.layer == layer))
                ?? new AnimState { name = name, hash = hash, layer = Math.Max(layer, 0) };
            Enter(s);
            time[s.layer] = float.IsNegativeInfinity(t) ? 0f : t;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(layerIndex); }
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (AnimState s in states) foreach (StateMachineBehaviour b in s.behaviours) if (b is T) return (T)b;
            return null;
        }
        AnimatorStateInfo Info(int layer)
        {
            if (layer >= current.Length) return new AnimatorStateInfo();
            return new AnimatorStateInfo { hash = current[layer] == null ? 0 : current[layer].hash, time = time[layer] };
        }

        void Enter(AnimState s)
        {
            if (current[s.layer] != null) Call(current[s.layer], 2);
            current[s.layer] = s;
            time[s.layer] = 0f;
            Call(s, 0);
        }

        void Call(AnimState s, int what)
        {
            AnimatorStateInfo info = Info(s.layer);
            foreach (StateMachineBehaviour b in s.behaviours.ToArray())
            {
                try
                {
                    if (what == 0) b.OnStateEnter(this, info, s.layer);
                    else if (what == 1) b.OnStateUpdate(this, info, s.layer);
                    else b.OnStateExit(this, info, s.layer);
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Tick(float dt)
        {
            dt *= speed;
            foreach (AnimState s in states) if (current[s.layer] == null) Enter(s);
            int moved = 0;   // layers that took a transition this frame
            foreach (AnimTransition t in transitions)
            {
                AnimState target = states.Find(x => x.name == t.to);
                int l = target == null ? 0 : target.layer;
                if ((moved & 1 << l) != 0) continue;
                AnimState cur = current[l];
                if (t.from != null && (cur == null || t.from != cur.name)) continue;
                if (cur != null && t.to == cur.name) continue;
                // A set trigger or a true bool switches state at once, with no blend duration,
                // exit time or further conditions as Unity transitions have; a trigger is consumed
                // by the first transition that reaches this check.
                bool fire = triggers.Remove(t.param) || GetBool(t.param);
                if (!fire) continue;
                if (target != null) { Enter(target); moved |= 1 << l; }
            }
            for (int l = 0; l < current.Length; l++)
            {
                // Adds scaled seconds, so normalizedTime reads elapsed seconds here, unlike Unity,
                // where 1 marks one full play of the clip.
                time[l] += dt;
                if (current[l] != null) Call(current[l], 1);
            }
            if (destroyed || !isActiveAndEnabled) return;

            // applyRootMotion is ignored and no clip motion exists: the transform moves forward by
            // the Speed float times the scaled delta unless an enabled NavMeshAgent on this object
            // or a parent has a path. Example: Speed 2 and dt 0.5 move it 1 unit.
            float sp = GetFloat(SpeedHash);
            NavMeshAgent agent = go.GetComponentInParent<NavMeshAgent>();
            if (sp > 0f && !(agent != null && agent.isActiveAndEnabled && agent.hasPath))
                transform.position += transform.forward * sp * dt;

            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour m = c as MonoBehaviour;
                if (m != null && m.started && m.isActiveAndEnabled && EngineLoop.Find(m.GetType(), "OnAnimatorIK") != null)
                    EngineLoop.Invoke(m, "OnAnimatorIK", 0, false);
            }
        }

        internal override void AfterClone(Component source, Dictionary<object, object> map)
        {
            current = new AnimState[current.Length];
            time = new float[time.Length];
            foreach (AnimState s in states)
                for (int i = 0; i < s.behaviours.Count; i++)
                {
                    StateMachineBehaviour b = s.behaviours[i];
                    object done;
                    if (map.TryGetValue(b, out done)) { s.behaviours[i] = (StateMachineBehaviour)done; continue; }
                    StateMachineBehaviour nb = (StateMachineBehaviour)EngineLoop.ShallowCopy(b);
                    map[b] = nb;
                    EngineLoop.CopyFields(b, nb, map);
                    s.behaviours[i] = nb;
                }
        }

        // ---- look-at and IK: there is no skeleton to bend ----
        public void SetLookAtPosition(Vector3 p) { }
        /// <summary>
        /// These bodies are empty, unlike in Unity, so look-at and IK weights and targets set from
        /// OnAnimatorIK change nothing.
        /// </summary>
        public void SetLookAtWeight(float w) { }
        public void SetIKPosition(AvatarIKGoal g, Vector3 p) { }
        public void SetIKRotation(AvatarIKGoal g, Quaternion q) { }
        public void SetIKPositionWeight(AvatarIKGoal g, float w) { }
        public void SetIKRotationWeight(AvatarIKGoal g, float w) { }
    }

    public class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public Vector3[] corners { get { return points; } }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance, radius = 0.5f, height = 2f;
        Vector3 target;
        bool has, isStopped;

        public Vector3 destination { get { return has ? target : transform.position; } set { SetDestination(value); } }
        public bool SetDestination(Vector3 p) { target = p; has = true; return true; }
        public bool hasPath { get { return has; } }
        public float remainingDistance { get { return has ? Vector3.Distance(transform.position, target) : 0f; } }
        public Vector3 desiredVelocity { get { return has && !isStopped && remainingDistance > stoppingDistance ? (target - transform.position).normalized * speed : Vector3.zero; } }
        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }
        public void ResetPath() { has = false; }
        /// <summary>
        /// Always succeeds with a straight two-point path from the current position; Unity searches
        /// the NavMesh and can return false or more corners.
        /// </summary>
        public bool CalculatePath(Vector3 p, NavMeshPath path) { path.points = new[] { transform.position, p }; return true; }

        internal void Tick(float dt)
        {
            if (!has || isStopped || dt <= 0f) return;
            Vector3 to = target - transform.position;
            float dist = to.magnitude, step = Math.Min(speed * dt, dist - stoppingDistance);
            if (dist < 1e-4f || step <= 0f) return;
            Vector3 dir = to / dist;
            transform.position += dir * step;
            Vector3 flat = new Vector3(dir.x, 0, dir.z);
            if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour { }
}

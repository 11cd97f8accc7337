// Stand-in for the engine's animation system (Animator, AnimatorStateInfo, AnimatorClipInfo,
// RuntimeAnimatorController, AnimatorOverrideController, AnimationClip, StateMachineBehaviour):
// an Animator keeps its parameters and its current state; clips do not run. A trigger that the
// controller's table leads to a state (as the host lays it out) moves the animator into it, and the
// state's behaviours are told it was entered.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        public virtual AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        /// <summary>The state an animator starts in.</summary>
        public virtual string defaultState { get; set; } = "Idle";
        /// <summary>Trigger name to the state it leads to, from any state.</summary>
        public virtual Dictionary<string, string> transitions { get; set; } = new Dictionary<string, string>();
        /// <summary>State name to its tag.</summary>
        public virtual Dictionary<string, string> tags { get; set; } = new Dictionary<string, string>();
        /// <summary>State name to the behaviours told when the animator enters it.</summary>
        public virtual Dictionary<string, StateMachineBehaviour[]> behaviours { get; set; } = new Dictionary<string, StateMachineBehaviour[]>();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get { return overrides.TryGetValue(name, out var c) ? c : null; } set { overrides[name] = value; } }
        public override AnimationClip[] animationClips
        {
            get { return (runtimeAnimatorController?.animationClips ?? new AnimationClip[0]).Select(c => this[c.name] ?? c).ToArray(); }
        }
        public override string defaultState { get { return runtimeAnimatorController?.defaultState; } }
        public override Dictionary<string, string> transitions { get { return runtimeAnimatorController?.transitions ?? new Dictionary<string, string>(); } }
        public override Dictionary<string, string> tags { get { return runtimeAnimatorController?.tags ?? new Dictionary<string, string>(); } }
        public override Dictionary<string, StateMachineBehaviour[]> behaviours { get { return runtimeAnimatorController?.behaviours ?? new Dictionary<string, StateMachineBehaviour[]>(); } }
    }

    public struct AnimatorStateInfo
    {
        internal string state, tag;
        internal float clipLength;
        public int shortNameHash { get { return Animator.StringToHash(state); } }
        public bool IsTag(string t) { return t == tag; }
        public float length { get { return clipLength; } }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        RuntimeAnimatorController controller;
        string state = "";

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; Play(value?.defaultState ?? ""); }
        }

        /// <summary>A stable hash of a name, as the engine uses for states and parameters.</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            unchecked
            {
                var h = (int)2166136261;
                foreach (var ch in name) h = (h ^ ch) * 16777619;
                return h;
            }
        }

        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        /// <summary>Sets the trigger; when the controller leads it to a state, the animator takes that transition and the trigger is used up.</summary>
        public void SetTrigger(string name)
        {
            if (controller != null && controller.transitions.TryGetValue(name, out var to)) Play(to);
            else parameters[StringToHash(name)] = true;
        }

        public void Play(string stateName)
        {
            state = stateName ?? "";
            if (controller != null && controller.behaviours.TryGetValue(state, out var entered))
                foreach (var b in entered) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        AnimationClip Clip { get { return controller?.animationClips.FirstOrDefault(c => c != null && c.name == state); } }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var tag = controller != null && controller.tags.TryGetValue(state, out var t) ? t : "";
            return new AnimatorStateInfo { state = state, tag = tag, clipLength = Clip?.length ?? 1f };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = Clip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }
        /// <summary>Transitions are instant here, so there is never a next state.</summary>
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
    }
}

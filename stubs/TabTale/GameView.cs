// Stand-in for the publisher framework's GameView: the base of the game's views, injected from the
// game's context when it wakes, with the engine's messages as virtual methods.
using strange.extensions.injector.api;
using UnityEngine;

namespace TabTale
{
    public class GameView : MonoBehaviour
    {
        /// <summary>The binder of the running context; the context sets it when it starts.</summary>
        public static IInjectionBinder Binder { get; set; }

        bool injected;

        protected virtual void Awake() { Inject(); }
        protected virtual void Start() { Inject(); AddListeners(); }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { RemoveListeners(); }
        protected virtual void AddListeners() { }
        protected virtual void RemoveListeners() { }

        void Inject()
        {
            if (injected || Binder == null) return;
            injected = true;
            Binder.injector.Inject(this);
        }
    }
}

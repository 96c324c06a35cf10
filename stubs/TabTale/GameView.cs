// Stand-in for the publisher framework's GameView (the framework is not available): a strange view
// that is injected from the first (root) context and registered (OnRegister, AddListeners) as soon
// as it is added, and unregistered (RemoveListeners, OnUnRegister) when destroyed.
using strange.extensions.context.impl;
using UnityEngine;

namespace TabTale
{
    public class GameView : MonoBehaviour
    {
        private bool m_Registered;

        protected virtual void Awake()
        {
            if (Context.firstContext != null) Context.firstContext.injectionBinder.Inject(this);
            m_Registered = true;
            OnRegister();
        }

        protected virtual void Start() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        protected virtual void OnDestroy()
        {
            if (!m_Registered) return;
            m_Registered = false;
            OnUnRegister();
        }

        protected virtual void OnRegister() { AddListeners(); }
        protected virtual void OnUnRegister() { RemoveListeners(); }
        protected virtual void AddListeners() { }
        protected virtual void RemoveListeners() { }
    }
}

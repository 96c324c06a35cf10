// Stand-in for the publisher framework's modality (popup) manager (the framework is not available): Add
// instantiates the popup prefab from its Resources path at once under a holder object, keeps the
// stack of open popups, and closes them with their CloseCompleteEvent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum IModalMaskType { Masked, NonMasked }

    public interface IModalHandle
    {
        string Path { get; }
        IModalMaskType MaskType { get; }
        GameObject Parent { get; }
        event Action<IModalHandle> CloseCompleteEvent;
        void Close();
    }

    public class AppModalHandle : IModalHandle
    {
        internal ModalityManager m_Manager;

        public AppModalHandle(string path, IModalMaskType maskType)
        {
            Path = path;
            MaskType = maskType;
        }

        public string Path { get; private set; }
        public IModalMaskType MaskType { get; private set; }
        public GameObject Parent { get; internal set; }
        public event Action<IModalHandle> CloseCompleteEvent;

        public void Close()
        {
            if (m_Manager != null) m_Manager.Close(this);
        }

        internal void RaiseClosed() { CloseCompleteEvent?.Invoke(this); }
    }

    // Put on the root of every open popup; Close closes the popup that holds it.
    public class AppModalView : MonoBehaviour
    {
        public IModalHandle Handle { get; internal set; }

        public void Close()
        {
            if (Handle != null) Handle.Close();
        }
    }

    public interface IModalityManager
    {
        IModalHandle Add(IModalHandle handle);
        IModalHandle Add(IModalHandle handle, bool overlay, bool closeable);
        IModalHandle Top { get; }
        int Count { get; }
        void Close(IModalHandle handle);
        void CloseAllModals();
    }

    public class ModalityManager : IModalityManager
    {
        private readonly List<AppModalHandle> m_Stack = new List<AppModalHandle>();
        private readonly Func<Transform> m_Root;

        // root gives the transform that holds the popups (the UI canvas).
        public ModalityManager(Func<Transform> root) { m_Root = root; }

        public IModalHandle Top { get { return m_Stack.Count == 0 ? null : m_Stack[m_Stack.Count - 1]; } }
        public int Count { get { return m_Stack.Count; } }

        public IModalHandle Add(IModalHandle handle) { return Add(handle, false, false); }

        public IModalHandle Add(IModalHandle handle, bool overlay, bool closeable)
        {
            var h = (AppModalHandle)handle;
            h.m_Manager = this;
            var holder = new GameObject("Modal:" + h.Path, typeof(RectTransform));
            holder.transform.SetParent(m_Root == null ? null : m_Root(), false);
            h.Parent = holder;
            m_Stack.Add(h);
            var prefab = Resources.Load<GameObject>(h.Path);
            if (prefab == null)
            {
                Debug.LogError("Popup prefab not found: " + h.Path);
                return h;
            }
            var instance = (GameObject)UnityEngine.Object.Instantiate(prefab, holder.transform, false);
            var view = instance.GetComponent<AppModalView>() ?? instance.AddComponent<AppModalView>();
            view.Handle = h;
            return h;
        }

        public void Close(IModalHandle handle)
        {
            var h = handle as AppModalHandle;
            if (h == null || !m_Stack.Remove(h)) return;
            if (h.Parent != null) UnityEngine.Object.Destroy(h.Parent);
            h.RaiseClosed();
        }

        public void CloseAllModals()
        {
            while (m_Stack.Count > 0) Close(m_Stack[m_Stack.Count - 1]);
        }
    }
}

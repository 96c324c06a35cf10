using System;
using System.Collections.Generic;
using Game;
using strange.extensions.context.impl;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZenmeNia
{
    /// <summary>
    /// The start of the game: one object that survives scene loads. It creates the root context that
    /// TallenorRoot reads, binds the framework's global values and signals, owns the modules, the
    /// finger control, the popup manager and the UI camera, and switches scenes.
    /// </summary>
    public class TallenorMainController : MonoBehaviour
    {
        /// <summary>
        /// The scene module added for each scene id when the scene is entered.
        /// </summary>
        private static readonly Dictionary<TallenorSceneID, Type> s_SceneModuleTypes = new Dictionary<TallenorSceneID, Type>();

        public static TallenorMainController Instance { get; private set; }
        public static Camera UICamera { get; private set; }
        public static TallenorFingerControl FingerControl { get; private set; }

        public IModalityManager popManager { get; private set; }
        public bool TouchEnable { get; set; }

        private readonly Dictionary<Type, TallenorModuleBase> m_Modules = new Dictionary<Type, TallenorModuleBase>();
        private TallenorSceneModuleBase m_SceneModule;
        private Transform m_UIRoot;
        private float m_TimeScaleBeforePause = 1f;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            TouchEnable = true;
            var context = new Context();

            m_UIRoot = new GameObject("UIRoot", typeof(RectTransform)).transform;
            m_UIRoot.SetParent(transform, false);
            var cameraObject = new GameObject("UICamera");
            cameraObject.transform.SetParent(m_UIRoot, false);
            cameraObject.transform.localPosition = new Vector3(0f, 0f, -10f);
            UICamera = cameraObject.AddComponent<Camera>();
            UICamera.orthographic = true;
            UICamera.depth = 10f;
            popManager = new ModalityManager(() => m_UIRoot);

            var binder = context.injectionBinder;
            binder.Bind<TallenorMainController>().ToValue(this);
            binder.Bind<IModalityManager>().ToValue(popManager);
            binder.Bind<DownEventSignal>().ToSingleton();
            binder.Bind<UpEventSignal>().ToSingleton();
            binder.Bind<TapGestureSignal>().ToSingleton();
            binder.Bind<DragGestureSignal>().ToSingleton();
            binder.Bind<PinchGestureSignal>().ToSingleton();

            FingerControl = gameObject.AddComponent<TallenorFingerControl>();
        }

        public T AddModule<T>() where T : TallenorModuleBase
        {
            TallenorModuleBase module;
            if (!m_Modules.TryGetValue(typeof(T), out module))
            {
                module = CreateModule(typeof(T));
                m_Modules.Add(typeof(T), module);
                module.Init();
            }
            return (T)module;
        }

        public void RemoveModule<T>() where T : TallenorModuleBase
        {
            TallenorModuleBase module;
            if (m_Modules.TryGetValue(typeof(T), out module))
            {
                m_Modules.Remove(typeof(T));
                DestroyModule(module);
            }
        }

        private TallenorModuleBase CreateModule(Type type)
        {
            var moduleObject = new GameObject(type.Name);
            moduleObject.transform.SetParent(transform, false);
            return (TallenorModuleBase)moduleObject.AddComponent(type);
        }

        private static void DestroyModule(TallenorModuleBase module)
        {
            module.Clean();
            Destroy(module.gameObject);
        }

        /// <summary>
        /// Cleans the current scene's module, adds the module of the new scene and loads its engine
        /// scene, which takes effect at the end of the frame.
        /// </summary>
        public static void EnterScene(TallenorSceneID id)
        {
            Instance.SwitchScene(id);
        }

        private void SwitchScene(TallenorSceneID id)
        {
            if (m_SceneModule != null)
            {
                DestroyModule(m_SceneModule);
                m_SceneModule = null;
            }
            Type moduleType;
            if (s_SceneModuleTypes.TryGetValue(id, out moduleType))
            {
                m_SceneModule = (TallenorSceneModuleBase)CreateModule(moduleType);
                m_SceneModule.Data.sceneId = id;
                m_SceneModule.Init();
            }
            SceneManager.LoadScene(id.ToString());
        }

        public void PauseGame()
        {
            if (Time.timeScale > 0f)
            {
                m_TimeScaleBeforePause = Time.timeScale;
            }
            Time.timeScale = 0f;
        }

        public void ResumeGame()
        {
            Time.timeScale = m_TimeScaleBeforePause;
        }
    }
}

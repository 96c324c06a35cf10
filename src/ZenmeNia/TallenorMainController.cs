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
        /// The scene module added for each scene id when the scene is entered; a scene not listed
        /// gets the plain scene module.
        /// </summary>
        private static readonly Dictionary<TallenorSceneID, Type> s_SceneModuleTypes = new Dictionary<TallenorSceneID, Type>
        {
            { TallenorSceneID.Contest, typeof(ContestSceneModule) },
            { TallenorSceneID.DressupDivine, typeof(GameDressUpSceneModule) },
            { TallenorSceneID.DressupMove, typeof(GameDressUpSceneModule) },
            { TallenorSceneID.DressupParty, typeof(GameDressUpSceneModule) },
            { TallenorSceneID.DressupPetal, typeof(GameDressUpSceneModule) },
            { TallenorSceneID.DressupSwagger, typeof(GameDressUpSceneModule) },
            { TallenorSceneID.DressupUrban, typeof(GameDressUpSceneModule) },
            { TallenorSceneID.Hairsalon, typeof(HairsalonSceneModule) },
            { TallenorSceneID.Makeup, typeof(GameMakeupSceneModule) },
            { TallenorSceneID.Map, typeof(GameMapSceneModule) },
            { TallenorSceneID.PersonalStylist, typeof(GamePersonalStylistSceneModule) },
        };

        /// <summary>
        /// The scene entered first.
        /// </summary>
        private const TallenorSceneID FirstSceneID = TallenorSceneID.Map;

        public static TallenorMainController Instance { get; private set; }
        public static Camera UICamera { get; private set; }
        public static TallenorFingerControl FingerControl { get; private set; }
        public static TallenorAdsControl AdsControl { get; private set; }
        public static TallenorPluginManager PluginManager { get; private set; }

        private static AsyncOperation s_SceneLoad;

        /// <summary>
        /// The loading of the scene being entered; null when no switch is under way.
        /// </summary>
        public static AsyncOperation sceneSwitchControl
        {
            get { return s_SceneLoad != null && !s_SceneLoad.isDone ? s_SceneLoad : null; }
        }

        public IModalityManager popManager { get; private set; }
        public bool TouchEnable { get; set; }

        public const string SceneLockPopupKey = "SceneLockPopup";

        /// <summary>
        /// What the lock popup offers: the locked scene's product, and when it frees up
        /// (DateTime.MinValue for a scene that only a purchase unlocks).
        /// </summary>
        public TallenorStoreID SceneLockStoreID { get; private set; }
        public DateTime SceneUnlockTime { get; private set; }

        private GameGlobalData m_GlobalData;

        private readonly Dictionary<Type, TallenorModuleBase> m_Modules = new Dictionary<Type, TallenorModuleBase>();
        private TallenorSceneModuleBase m_SceneModule;
        private Transform m_UIRoot;
        private float m_TimeScaleBeforePause = 1f;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                enabled = false;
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
            // One UI unit is one screen pixel, with the origin at the centre of the screen.
            UICamera = cameraObject.AddComponent<Camera>();
            UICamera.orthographic = true;
            UICamera.orthographicSize = Screen.height * 0.5f;
            UICamera.depth = 10f;
            popManager = new ModalityManager(() => m_UIRoot);
            var rewardedVideoService = new RewardedVideoService();
            AdsControl = new TallenorAdsControl(rewardedVideoService);
            PluginManager = new TallenorPluginManager();

            var binder = context.injectionBinder;
            binder.Bind<TallenorMainController>().ToValue(this);
            binder.Bind<IModalityManager>().ToValue(popManager);
            binder.Bind<IRewardedVideoService>().ToValue(rewardedVideoService);
            binder.Bind<IBillingService>().ToValue(new BillingService());
            binder.Bind<ISocialService>().ToValue(new SocialService());
            binder.Bind<NetworkCheck>().ToValue(new NetworkCheck(popManager));
            binder.Bind<IRateUsService>().ToValue(new RateUsService());
            binder.Bind<SaveImageSignal>().ToSingleton();
            binder.Bind<TallenorStoreUpdateStateSignal>().ToSingleton();
            binder.Bind<LocalNotificationService>().ToSingleton();
            binder.Bind<LeaderboardConfigModel>().ToSingleton();
            binder.Bind<AchievementsConfigModel>().ToSingleton();
            binder.Bind<RequestShowLeaderboardSignal>().ToSingleton();
            binder.Bind<RequestShowAchievementsSignal>().ToSingleton();
            binder.Bind<DownEventSignal>().ToSingleton();
            binder.Bind<UpEventSignal>().ToSingleton();
            binder.Bind<TapGestureSignal>().ToSingleton();
            binder.Bind<DragGestureSignal>().ToSingleton();
            binder.Bind<PinchGestureSignal>().ToSingleton();
            binder.Bind<TallenorUIButtonClickSignal>().ToSingleton();
            binder.Bind<TallenorPopupClosedSignal>().ToSingleton();
            binder.Bind<TallenorUIButtonTriggerClickSignal>().ToSingleton();
            binder.Bind<TallenorRemovePopupSignal>().ToSingleton();
            binder.Bind<TallenorSceneInitFinishSignal>().ToSingleton();
            binder.GetInstance<TallenorRemovePopupSignal>().AddListener(RemoveTopPopup);
            binder.Bind<RequestGeneralLocalNotificationSignal>().ToSingleton();
            binder.Bind<TallenorGlobalRecordModel>().ToSingleton();
            binder.Bind<GameRecordStateModel>().ToSingleton();
            binder.Bind<TallenorDressStateModel>().ToSingleton();
            binder.Bind<TallenorStoreControl>().ToSingleton();
            binder.Bind<TallenorRoleControl>().ToSingleton();
            binder.Bind<TallenorAssetControl>().ToSingleton();

            FingerControl = gameObject.AddComponent<TallenorFingerControl>();

            AddModule<GameGLDModule>();
            AddModule<GameGoldModule>();
            AddModule<AsideMudule>();
            AddModule<RankPopupModule>();

            binder.Bind<GameGlobalData>().ToSingleton();
            m_GlobalData = binder.GetInstance<GameGlobalData>();
            binder.Bind<TallenorGlobalData>().ToValue(m_GlobalData);
            binder.GetInstance<TallenorGlobalRecordModel>().CountGameStart();
        }

        private void Start()
        {
            EnterScene(FirstSceneID);
            TallenorGcGpgsService.Instance.ShowAgeGatePopup();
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
            var sceneManager = FindObjectOfType<GameGenericSceneBase>();
            if (sceneManager != null)
            {
                sceneManager.EndScene();
            }
            m_GlobalData.BackToSceneID = m_GlobalData.CurSceneID;
            m_GlobalData.CurSceneID = id;
            m_GlobalData.ClearRvRelease();
            TouchEnable = true;
            if (m_SceneModule != null)
            {
                DestroyModule(m_SceneModule);
                m_SceneModule = null;
            }
            var moduleType = s_SceneModuleTypes.GetValue(id) ?? typeof(TallenorSceneModuleBase);
            m_SceneModule = (TallenorSceneModuleBase)CreateModule(moduleType);
            m_SceneModule.Data.sceneId = id;
            m_SceneModule.Init();
            s_SceneLoad = SceneManager.LoadSceneAsync(id.ToString());
        }

        /// <summary>
        /// Opens the lock popup of a scene not bought: it offers the store product and tells when a
        /// timed scene frees up.
        /// </summary>
        public static void ShowSceneLockPopup(TallenorStoreID storeId, DateTime unlockTime)
        {
            Instance.SceneLockStoreID = storeId;
            Instance.SceneUnlockTime = unlockTime;
            ShowPopup(SceneLockPopupKey, IModalMaskType.Masked);
        }

        /// <summary>
        /// The popup at the path, opened at once; its component T is returned before it starts.
        /// </summary>
        public static T ShowPopup<T>(string path, IModalMaskType maskType, TallenorAudioID sound) where T : Component
        {
            return ShowPopup(path, maskType, sound).Parent.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// Opens the main store, flying out of the world position (the button that opened it).
        /// </summary>
        public void ShowMainStorePopup(Vector3 fromWorldPos)
        {
            var store = ShowPopup<TallenorMainStorePopup>(TallenorMainStorePopup.PrefabPath, IModalMaskType.Masked, TallenorAudioID.None);
            if (store != null)
            {
                store.SetFromPos(fromWorldPos);
            }
        }

        /// <summary>
        /// Closes the popup on top, as its own close would.
        /// </summary>
        private void RemoveTopPopup()
        {
            var top = popManager.Top;
            if (top == null)
            {
                return;
            }
            var popup = top.Parent.GetComponentInChildren<TallenorGenericPopupBase>();
            if (popup != null)
            {
                popup.ClosePopup();
            }
            else
            {
                top.Close();
            }
        }

        /// <summary>
        /// The device's back key goes to the popup on top.
        /// </summary>
        private void Update()
        {
            var top = popManager.Top;
            if (Input.GetKeyDown(KeyCode.Escape) && top != null)
            {
                var popup = top.Parent.GetComponentInChildren<TallenorGenericPopupBase>();
                if (popup != null)
                {
                    popup.PressBackButton();
                }
            }
        }

        /// <summary>
        /// Opens the popup prefab at the path through the popup manager, with its sound.
        /// </summary>
        public static IModalHandle ShowPopup(string path, IModalMaskType maskType = IModalMaskType.NonMasked, TallenorAudioID sound = TallenorAudioID.None)
        {
            TallenorAudio.PlaySound(sound);
            return Instance.popManager.Add(new AppModalHandle(path, maskType));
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

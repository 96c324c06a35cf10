/*
 * Runs a personal-stylist dressing scene: the role walks in, the player picks outfits or
 * accessories, and the role tries them on behind a curtain before the player likes or rejects each
 * look. Every player request is gated by m_RoleStatus, so input is accepted only while the role is
 * Idle. The coroutines that play a sequence set a busy status first and return it to Idle at their
 * end. Scene objects (role, stylist, bag, curtain and each prop) are registered in
 * m_SceneElementDic, which PlayElementAnimCoroutine uses to find their animation data.
 * initCharacter must build these configs before PlayStart calls RoleEnterScene, and cleanCharacter
 * stops the running sequences before props are destroyed.
 */
using ZenmeNia;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
    public class GamePersonalStylistSceneManage : GameGenericSceneBase
    {
        /// <summary>
        /// Busy states used as an input gate: OnRequestAddDress, OnDressEvaluationLike,
        /// RoleMoveToFront and OnSceneDrag act only in Idle. The field starts as None, so nothing
        /// is accepted until the entry walk in RoleEnterScene finishes.
        /// </summary>
        private enum RoleStatus
        {
            None  = 0,
            Idle  = 1,
            SwitchDress = 2,
            EvaluateDress = 3,
            Move  = 4,
        }

        #region Injection

        /// <summary>
        /// Raised by the UI when an item is picked; handled by OnRequestAddDress while the
        /// listeners added in AddListeners are active.
        /// </summary>
        [Inject] public GamePersonalStylistRequestAddDressSignal requestAddDressSignal { get; set; }
        [Inject] public GamePersonalStylistUIShowDressPanelSignal uiShowDressPanelSignal { get; set; }    
        [Inject] public GamePersonalStylistUIShowEvaluationSignal uiShowEvaluationSignal { get; set; }
        [Inject] public GamePersonalStylistUIEvaluationLikeSignal uiEvaluationLikeSignal { get; set; }
        [Inject] public GamePersonalStylistUIShowDressLeverSignal uiShowDressLeverSignal { get; set; }

        #endregion
        #region Field

        /// <summary>
        /// Multi-touch setting captured in OnRegister so that OnUnRegister can put it back.
        /// </summary>
        private bool m_OriginMultiTouchEnabled;
        private bool m_HasRecordAchievement;
        /// <summary>
        /// Set to true only in RoleMoveToFront, once the role has reached the front position.
        /// </summary>
        private bool m_SceneIsCompleted;

        //===== Dress =====//
        private List<HashSet<string>> m_CategoryCollocteWays;
        /// <summary>
        /// Taken from the current role's asset control in InitDressConfigs; used to resolve item
        /// ids into item holders and their categories and cover layers.
        /// </summary>
        private TallenorAssetConfigHolder m_AssetConfigHolder;
        /// <summary>
        /// Ids of the outfit currently being tried on: the picked item first, then its companions.
        /// Hair ids are appended after the outfit is applied so that a dislike removes them too.
        /// </summary>
        private List<string> m_CurrDressItemIds;
        /// <summary>
        /// Hair chosen at random on each try-on. The previous choice is kept in m_LastHairData so a
        /// dislike can restore it; while that is null, a dislike reloads the saved hair instead.
        /// </summary>
        private Pair<int, int> m_CurrHairData;
        private Pair<int, int> m_LastHairData;

        //===== Prop =====//
        [Inject] public GamePersonalStylistUISwitchPropPanelSignal uiSwitchPropPanelSignal { get; set; }
        /// <summary>
        /// Prop entities keyed by prop id, one per prop. Each is attached to the current role and
        /// also registered in m_SceneElementDic with its prop data.
        /// </summary>
        private Dictionary<string, TallenorRoleEntity> m_Props;
        /// <summary>
        /// Prop whose attach animation is still running, with the coroutine driving it. Both are
        /// non-null only between AddPropItem and the end callback of that animation, so a new prop
        /// can finish the old attach early.
        /// </summary>
        private TallenorRoleEntity m_LastProp;
        private Coroutine m_LastPropCoroutine;
        /// <summary>
        /// Role dress ids taken off because they clashed with a prop's cover layer;
        /// CleanPropConfigs puts them back on the role when the scene is cleaned.
        /// </summary>
        private HashSet<string> m_ConflictedRoleDressIds;

        //===== Scene =====//
        [Inject] public GamePersonalStylistConfigData configData { get; set; }
        [Inject] public GoldUpdateSignal goldSignal { get; set; }
        /// <summary>
        /// Written by every sequence coroutine and by RoleMoveToPos; read by each input handler to
        /// drop requests while a sequence runs.
        /// </summary>
        private RoleStatus m_RoleStatus;

        [SerializeField] private Transform m_StylistParent;
        private TallenorRoleEntity m_Stylist;
        [SerializeField] private Animation m_BagAnim;
        [SerializeField] private Animation m_CurtainAnim;
        private ParticleSystem m_CurtainEffect;
        /// <summary>
        /// Maps each scene behaviour to its element data. Props are stored with
        /// GamePersonalStylistPropData values and cast back to that type in AddPropItem. An element
        /// that is not in this map plays no animation.
        /// </summary>
        private Dictionary<Behaviour, GamePersonalStylistSceneElementData> m_SceneElementDic;
        /// <summary>
        /// Makes sure the gold reward is tried at most once per scene, on the first liked outfit.
        /// </summary>
        private bool m_IsStylistRewardTried = false;

        [Header("Element")]
        [SerializeField] private Vector3 m_RoleInitPos = new Vector3(2f, 0f, 0.5f);
        /// <summary>
        /// Where Next walks the role, and where the camera moves in step, for the accessory stage.
        /// </summary>
        private Vector3 m_RoleFrontPos = new Vector3(0f, 0f, 0.42f);
        /// <summary>
        /// Walk speed in local units per second; RoleMoveToPos divides distance by it to get the
        /// tween time.
        /// </summary>
        private float m_RoleWalkSpeed = 0.6f;
        private Vector3 m_CameraFrontPos = new Vector3(-0.25f, 1.74f, 5f);
        /// <summary>
        /// Local offset inside the bag's transform that the picked icon flies to.
        /// </summary>
        private Vector3 m_BagIconFlyPointPos = new Vector3(0f, 0f, 0.165f);

        #endregion
        #region Button

        [Header("Button")]
        [SerializeField] private TallenorTweenShowOrHide m_ButtonGroupShowOrHide;

        /// <summary>
        /// Buttons of the bottom group; ShowButtonInGroup keeps at most the one matching id active.
        /// </summary>
        [SerializeField] private TallenorUINormalButton[] m_ButtonsInGroup;
        #endregion
        #region Protected

        /// <summary>
        /// Turns off multi-touch for the scene after storing the old setting, so that only one
        /// touch drives drags and buttons.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            /// 记录多点触摸的状态，设置多点触摸为不支持
            m_OriginMultiTouchEnabled = Input.multiTouchEnabled;
            Input.multiTouchEnabled = false;
        }

        /// <summary>
        /// Restores multi-touch, restarts the personal-stylist timer when it has reached its
        /// target, and logs the first-flow completion event.
        /// </summary>
        protected override void OnUnRegister()
        {
            /// 重置多点触摸的状态
            Input.multiTouchEnabled = m_OriginMultiTouchEnabled;

            /// 还原体力定时器状态
            if (gldControl.TimerUnit.GetTimerData(GameGLDTimerID.PersonalStylist).IsTargetReached)
            {
                gldControl.TimerUnit.StartTimer(GameGLDTimerID.PersonalStylist, true);
                TallenorFlurry.LogEvent("Main_Scene_Lock");
            }
            // Clearing the flag makes the completion event log once, and stops later visits from
            // being treated as part of the first flow.
            if (GamePersonalStylistConfigData.EnterFromFirstFlow)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_17_Complete_PersonalStylist");
                GamePersonalStylistConfigData.EnterFromFirstFlow = false;
            }

            base.OnUnRegister();
        }

        /// <summary>
        /// dragGestureSignal is injected further down, in the Drag Listener region.
        /// </summary>
        protected override void AddListeners()
        {
            base.AddListeners();

            requestAddDressSignal.AddListener(OnRequestAddDress);
            uiEvaluationLikeSignal.AddListener(OnDressEvaluationLike);
       
            dragGestureSignal.AddListener(OnSceneDrag);
        }

        protected override void RemoveListeners()
        {
            requestAddDressSignal.RemoveListener(OnRequestAddDress);
            uiEvaluationLikeSignal.RemoveListener(OnDressEvaluationLike);
      
            dragGestureSignal.RemoveListener(OnSceneDrag);

            base.RemoveListeners();
        }

        /// <summary>
        /// Order matters. InitDressConfigs and InitSceneElements need m_CurRole from the base call.
        /// InitSceneElements creates m_SceneElementDic, which AddPropItem later adds props to.
        /// </summary>
        protected override void initCharacter()
        {
            base.initCharacter();

            InitDressConfigs();
            InitPropConfigs();
            InitSceneElements();
            InitUIButtonGroup();
        }

        /// <summary>
        /// CleanSceneElements runs first to stop every coroutine, so no attach or try-on callback
        /// fires on props that CleanPropConfigs is about to destroy. The removed dresses are
        /// restored before the base class cleans the role.
        /// </summary>
        protected override void cleanCharacter()
        {
            CleanSceneElements();
            CleanPropConfigs();

            base.cleanCharacter();
        }

        protected override void PlayStart()
        {
            base.PlayStart();
            // Starts the visit with empty prop data; AddPropItem replaces it with the last prop
            // picked.
            gldControl.RoleProfileUnit.CurrPropData = new GameGLDRolePropData();
            // The entry walk ends by setting Idle, which opens the scene to input.
            RoleEnterScene();
        }

        #endregion
        #region Dress

        /// <summary>
        /// Defines the two outfit patterns an item can be completed into: a one-piece dress with
        /// shoes, or top, bottom and shoes. Shoes belong to both, so a picked shoe can lead to
        /// either pattern.
        /// </summary>
        private void InitDressConfigs()
        {
            m_AssetConfigHolder = m_CurRole.assetControl.ConfigHolder;
            m_CategoryCollocteWays = new List<HashSet<string>>(2);
            m_CategoryCollocteWays.Add(new HashSet<string>()
            {
                "dress",
                "shoes",
            });
            m_CategoryCollocteWays.Add(new HashSet<string>()
            {
                "top",
                "bottom",
                "shoes",
            });
        }

        /// <summary>
        /// Requests arriving outside Idle are dropped, not queued. Prop items are a subtype of
        /// dress items and go to the accessory path; all others go to the outfit try-on.
        /// </summary>
        private void OnRequestAddDress(GamePersonalStylistUIDressItem uiDressItem)
        {
            if (uiDressItem == null || m_RoleStatus != RoleStatus.Idle)
            {
                return;
            }
            if (uiDressItem is GamePersonalStylistUIPropItem)
            {
                AddPropItem((GamePersonalStylistUIPropItem)uiDressItem);
            }
            else
            {
                AddDressItem(uiDressItem);
            }
        }

        private void AddDressItem(GamePersonalStylistUIDressItem uiDressItem)
        {
            // Returns null or an empty list when the item or its category is unknown, or when no
            // scene holder contains it. In that case nothing is flown or tried on.
            List<string> collocatedItemIds = CollocateDressesForItem(m_CurRole.Dress.DressHolder, uiDressItem.ButtonKey);
            if (collocatedItemIds == null || collocatedItemIds.Count <= 0)
            {
                return;
            }

            // Kept for RoleSwitchDressInRoom, which applies or removes exactly these ids.
            m_CurrDressItemIds = collocatedItemIds;

            /// 复制 Icon 播放飞行动画
            Image flyIcon = TallenorLoad.Instantiate<Image>(uiDressItem.IconImage.gameObject, uiDressItem.IconImage.transform.parent);
            // The copy is moved to the canvas root so its movement in RoleSwitchDress is not tied
            // to the item's own parent layout.
            flyIcon.transform.SetParent(flyIcon.canvas.transform);

            StartCoroutine(RoleSwitchDress(flyIcon));
        }

        /// <summary>
        /// Builds a full outfit around one item. It picks at random one pattern containing the
        /// item's category, and one of the role's scene holders containing the item. Then it adds
        /// one random item from that holder for each other category of the pattern. Example: a
        /// "top" item matches only {top, bottom, shoes}, so the result is [top, a bottom, a shoes]
        /// when both exist and neither clashes with the top.
        /// </summary>
        private List<string> CollocateDressesForItem(TallenorRoleDressHolder roleDressHolder, string itemId)
        {
            TallenorDressItemHolder mainItemHolder = m_AssetConfigHolder.GetItemHolder(itemId);
            if (mainItemHolder == null)
            {
                return null;
            }

            string mainCategoryId = mainItemHolder.ParentHolder.id;

            // A category outside both patterns yields no match, and the pick is refused.
            List<HashSet<string>> categoryWays = m_CategoryCollocteWays.FindAll(way => way.Contains(mainCategoryId));
            if (categoryWays == null || categoryWays.Count <= 0)
            {
                return null;
            }

            // Random.Range with int arguments excludes the upper bound, so the index is always
            // within the list.
            HashSet<string> selectedCategoryWay = categoryWays[UnityEngine.Random.Range(0, categoryWays.Count)];
            List<TallenorRoleDressSceneHolder> sceneHolders = roleDressHolder.GetSceneHoldersContainItem(mainCategoryId, itemId);
            if (sceneHolders == null || sceneHolders.Count <= 0)
            {
                return null;
            }

            TallenorRoleDressSceneHolder selectedRoleSceneHolder = sceneHolders[UnityEngine.Random.Range(0, sceneHolders.Count)];
            // The picked item is always element 0; RoleSwitchDressInRoom relies on that to put the
            // sparkle effect on it.
            List<string> randomItemIds = new List<string>(selectedCategoryWay.Count) { itemId };

            selectedCategoryWay.ForEach(categoryId =>
            {
                if (categoryId == mainCategoryId)
                {
                    return;
                }

                // A category the chosen scene holder has no items for is simply left out of the
                // outfit.
                List<TallenorRoleDressItemHolder> roleItemHolders = selectedRoleSceneHolder.GetItemHolders(categoryId);
                if (roleItemHolders == null || roleItemHolders.Count <= 0)
                {
                    return;
                }

                var randomIndex = UnityEngine.Random.Range(0, roleItemHolders.Count);
                TallenorDressItemHolder companionItemHolder = roleItemHolders[randomIndex].LinkedDressItemHolder;
                // A companion whose cover layer clashes with the main item is dropped rather than
                // replaced, so the result can hold fewer items than the pattern has categories.
                if (companionItemHolder.IsCoverLayerConflicted(mainItemHolder))
                {
                    return;
                }

                randomItemIds.Add(companionItemHolder.id);
            });

            return randomItemIds;
        }

        /// <summary>
        /// Ignored unless Idle; starts the like or dislike sequence, and each of them sets its own
        /// busy status first.
        /// </summary>
        private void OnDressEvaluationLike(bool like)
        {
            if (m_RoleStatus != RoleStatus.Idle)
            {
                return;
            }
            IEnumerator co = like ? RoleLikeDress() : RoleDislikeDress();
            StartCoroutine(co);
        }

        #endregion
        #region Prop

        /// <summary>
        /// Fresh, empty stores for each scene setup.
        /// </summary>
        private void InitPropConfigs()
        {
            m_Props = new Dictionary<string, TallenorRoleEntity>();
            m_ConflictedRoleDressIds = new HashSet<string>();
        }

        /// <summary>
        /// Destroys every spawned prop and puts back on the role any dress that props had forced
        /// off.
        /// </summary>
        private void CleanPropConfigs()
        {
            m_Props.ForEach(prop => UnityEngine.Object.Destroy(prop.gameObject));
            if (m_ConflictedRoleDressIds.Count > 0)
            {
                m_CurRole.Dress.AddDressItem(new List<string>(m_ConflictedRoleDressIds));
            }
        }

        /// <summary>
        /// Attaches an accessory. It finishes any unfinished attach and spawns the prop or reuses
        /// an existing one. Props and role dresses whose cover layer clashes with the new item are
        /// removed. Then the role's prop animation plays, and BindPropInRole runs when the attach
        /// animation ends.
        /// </summary>
        private void AddPropItem(GamePersonalStylistUIPropItem propItem)
        {
            if (GamePersonalStylistConfigData.EnterFromFirstFlow)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_20_Accessory_Selected");
            }
            string buttonKey = propItem.ButtonKey;
            // The item is looked up by the button key, while the prop entity is looked up by
            // propId; both must resolve or nothing changes.
            TallenorDressItemHolder itemHolder = m_AssetConfigHolder.GetItemHolder(buttonKey);
            if (itemHolder == null)
            {
                return;
            }

            // 修改 Data
            string propId = propItem.propId;
            GamePersonalStylistPropData propData = configData.PropData.GetPropData(propId);
            if (propData == null)
            {
                return;
            }

            // 若之前播放动画没有结束，终止之前播放动画
            if (m_LastProp != null)
            {
                // Stopping the previous attach coroutine skips its end callback. The bind step it
                // would have done is therefore done here directly, so the earlier prop is not left
                // half attached.
                StopCoroutine(m_LastPropCoroutine);
                GamePersonalStylistPropData lastData = (GamePersonalStylistPropData)m_SceneElementDic[m_LastProp];
                configData.PropData.BindPropInRole(m_LastProp, lastData, m_CurRole);

                m_LastPropCoroutine = null;
                m_LastProp = null;
            }

            TallenorRoleEntity prop = null;
            // Each prop id gets one entity. A later pick of the same prop reuses it, puts it back
            // under the role, and changes only the item it wears.
            if (!m_Props.ContainsKey(propItem.propId))
            {
                prop = configData.PropData.AddPropToRole(propId, m_CurRole);
                m_Props.Add(propId, prop);
                m_SceneElementDic.Add(prop, propData);
            }
            else
            {
                prop = m_Props[propId];
                prop.SetParent(m_CurRole.transform);
            }
            prop.Dress.AddDressItem(buttonKey);
            propData.ItemHolder = itemHolder;
            gldControl.RoleProfileUnit.CurrPropData = new GameGLDRolePropData(propId, buttonKey);
            // Plays the scale effect on the Complete button to draw attention to it after an
            // accessory is chosen.
            ShowButtonCompleteEffect(TallenorUIButtonID.Common_Complete);

            List<TallenorRoleEntity> conflictedProps = new List<TallenorRoleEntity>();
            // Other props whose item clashes with the new item's cover layer are collected first
            // and removed in a second pass, instead of changing m_Props while it is being
            // iterated.
            m_Props.ForEach(otherProp =>
            {
                if (otherProp == prop)
                {
                    return;
                }
                GamePersonalStylistPropData otherPropData = (GamePersonalStylistPropData)m_SceneElementDic[otherProp];
                if (propData.ItemHolder.IsCoverLayerConflicted(otherPropData.ItemHolder))
                {
                    conflictedProps.Add(otherProp);
                    otherPropData.ItemHolder = null;
                }
            });
            conflictedProps.ForEach(conflictedProp =>
            {
                // The key removed is the prop's dress holder id, which must equal the prop id it
                // was added under for the entry to leave m_Props.
                m_Props.Remove(conflictedProp.Dress.DressHolder.id);
                m_SceneElementDic.Remove(conflictedProp);
                UnityEngine.Object.Destroy(conflictedProp.gameObject);
            });

            // 找出 coverLayer 和当前添加的 prop 冲突的 dress
            TallenorDressCoverLayer coverLayer = m_AssetConfigHolder.GetItemHolder(buttonKey).CoverLayer;
            List<TallenorDressItemModelSet> dressItems = m_CurRole.Dress.GetAllDressItems();
            List<string> conflictedRoleDressIds = new List<string>();
            // Ids already removed by an earlier prop are skipped; the others are tested against
            // the new item's cover layer.
            dressItems.ForEach(modelSet =>
            {
                if (m_ConflictedRoleDressIds.Contains(modelSet.ItemHolder.id))
                {
                    return;
                }
                if (modelSet.ItemHolder.IsCoverLayerConflicted(coverLayer))
                {
                    conflictedRoleDressIds.Add(modelSet.ItemHolder.id);
                }
            });
            // Each clashing dress is taken off the role and remembered, so CleanPropConfigs can
            // restore it later.
            conflictedRoleDressIds.ForEach(conflictedItemId =>
            {
                m_CurRole.Dress.RemoveDressItem(conflictedItemId);
                m_ConflictedRoleDressIds.Add(conflictedItemId);
            });

            // 播放动画
            ResetRoleRotation();
            // Crossfade and automatic switching are turned off so the prop animation is not
            // replaced while it plays; the end callback turns them back on.
            m_CurRole.Animation.SetCrossEnable(false);
            m_CurRole.Animation.SetAutoSwithEnable(false);
            m_CurRole.Animation.Stop();
            m_CurRole.Animation.Play(propData.RoleAnimData);

            m_LastProp = prop;
            // The returned coroutine is stored so that a quicker next pick can stop it at the
            // start of AddPropItem.
            m_LastPropCoroutine = PlayElementAnim(prop, GamePersonalStylistElementAnimID.Prop_Attach, () =>
            {
                configData.PropData.BindPropInRole(prop, propData, m_CurRole);

                m_LastPropCoroutine = null;
                m_LastProp = null;

                m_CurRole.Animation.SetCrossEnable(true);
                m_CurRole.Animation.SetAutoSwithEnable(true);
                m_CurRole.Animation.SwitchAnimation();
            });
        }

        #endregion
        #region Scene

        /// <summary>
        /// Finds the first particle system under this object, inactive ones included, on first use
        /// and keeps it.
        /// </summary>
        private ParticleSystem CurtainEffect
        {
            get
            {
                if (m_CurtainEffect == null)
                {
                    m_CurtainEffect = GetComponentInChildren<ParticleSystem>(true);
                }
                return m_CurtainEffect;
            }
        }

        /// <summary>
        /// Puts the role at m_RoleInitPos with the main animator. It creates the stylist as a
        /// temporary role under m_StylistParent and registers role, stylist, bag and curtain with
        /// their element data.
        /// </summary>
        private void InitSceneElements()
        {
            m_SceneElementDic = new Dictionary<Behaviour, GamePersonalStylistSceneElementData>();
            GamePersonalStylistSceneElementData data = null;

            data = configData.GetElementData(GamePersonalStylistSceneElementID.Tallenor);
            m_CurRole.gameObject.SetActive(true);
            m_CurRole.transform.localPosition = m_RoleInitPos;
            m_CurRole.Animation.SetCrossEnable(true);
            m_CurRole.Animation.SetAnimationData(data);
            m_CurRole.Animation.SetAnimatorController("personal_main_animator");
            m_SceneElementDic.Add(m_CurRole, data);

            data = configData.GetElementData(GamePersonalStylistSceneElementID.Stylist);
            m_Stylist = roleControl.CreateTempRole(GlobalData.GetRoleConfigID(GameRoleID.Stylist), "Stylist");
            m_Stylist.SetParent(m_StylistParent);
            m_Stylist.Animation.SetCrossEnable(true);

            m_Stylist.Animation.SetAnimationData(data);
            m_Stylist.Animation.SetAnimatorController("personal_stylist_animator");
            m_Stylist.Animation.SwitchAnimation();
            m_SceneElementDic.Add(m_Stylist, data);

            data = configData.GetElementData(GamePersonalStylistSceneElementID.Bag);
            m_SceneElementDic.Add(m_BagAnim, data);

            data = configData.GetElementData(GamePersonalStylistSceneElementID.Curtain);
            m_SceneElementDic.Add(m_CurtainAnim, data);
        }

        /// <summary>
        /// Stops every coroutine started by this component and cancels tweens on the role object,
        /// so no sequence step runs after cleanup.
        /// </summary>
        private void CleanSceneElements()
        {
            StopAllCoroutines();
            LeanTween.cancel(m_CurRole.gameObject);
        }

        /// <summary>
        /// Entry sequence. The rotation resets first. The stylist looks over after one second while
        /// the role walks to the origin. On arrival the stylist poses, the dress panel opens, and
        /// the status becomes Idle.
        /// </summary>
        private void RoleEnterScene()
        {
            ResetRoleRotation(() =>
            {
                m_Stylist.Animation.SetCrossEnable(false);
                m_Stylist.Animation.SetAutoSwithEnable(false);
                StartCoroutine(TallenorWait.WaitForTime(1.0f, () =>
                {
                    PlayElementAnim(m_Stylist, GamePersonalStylistElementAnimID.Stylist_Look);
                }));
                // The camera target is its current local position, so the camera stays put during
                // the entry walk.
                RoleMoveToPos(Vector3.zero, Camera.main.transform.localPosition, () =>
                {
                    m_CurRole.Animation.SwitchAnimation();
                    PlayElementAnim(m_Stylist, GamePersonalStylistElementAnimID.Stylist_Pose);
                    m_Stylist.Animation.SetCrossEnable(true);
                    m_Stylist.Animation.SetAutoSwithEnable(true);

                    uiShowDressPanelSignal.Dispatch(true);
                    m_RoleStatus = RoleStatus.Idle;
                });
            });
        }

        /// <summary>
        /// Try-on sequence. The icon flies to the bag, the bag and stylist play their hand-over,
        /// the role changes behind the curtain, then the evaluation UI appears. The status stays
        /// SwitchDress until the very end.
        /// </summary>
        private IEnumerator RoleSwitchDress(Image iconImage)
        {
            // 播放动画
            m_RoleStatus = RoleStatus.SwitchDress;
            if (GamePersonalStylistConfigData.EnterFromFirstFlow)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_17_Outfit_Selected");
            }
            yield return ResetRoleRotationAsync();
            m_CurRole.Animation.SetAutoSwithEnable(false);
            uiShowDressPanelSignal.Dispatch(false);
            uiShowDressLeverSignal.Dispatch(false);
            m_ButtonGroupShowOrHide.Hide();

            m_BagAnim.Sample(0f, null, false);
            // The fly target is converted from world to screen space with the main camera, then
            // back to world space with the UI canvas camera, so the UI icon lands over the 3D bag.
            Vector3 flyPos = m_BagAnim.transform.TransformPoint(m_BagIconFlyPointPos);
            flyPos = Camera.main.WorldToScreenPoint(flyPos);
            flyPos = iconImage.canvas.worldCamera.ScreenToWorldPoint(flyPos);

            float flyTime = 0.5f;
            LeanTween.move(iconImage.gameObject, flyPos, flyTime);
            // The wait matches the tween time, so the icon is destroyed just as it arrives.
            yield return new WaitForSeconds(flyTime);
            UnityEngine.Object.Destroy(iconImage.gameObject);
            m_BagAnim.gameObject.SetActive(true);

            PlayElementAnim(m_BagAnim, GamePersonalStylistElementAnimID.Bag_Give);
            PlayElementAnim(m_Stylist, GamePersonalStylistElementAnimID.Stylist_Give);

            // Each exit animation is chosen with equal chance.
            GamePersonalStylistElementAnimID exitAnimId = UnityEngine.Random.value < 0.5f ?
                                                          GamePersonalStylistElementAnimID.Tallenor_TryingBye1 :
                                                          GamePersonalStylistElementAnimID.Tallenor_TryingBye2;
            yield return RoleSwitchDressInRoom(true, GamePersonalStylistElementAnimID.Tallenor_TryingIn, exitAnimId);
            uiShowEvaluationSignal.Dispatch(true);
            m_CurRole.Animation.Stop();
            m_CurRole.Animation.SetAutoSwithEnable(true);
            PlayElementAnim(m_CurRole, GamePersonalStylistElementAnimID.Tallenor_Think);

            m_RoleStatus = RoleStatus.Idle;
        }

        /// <summary>
        /// Shared changing-room step for both try-on and undo. The role enters, the outfit is added
        /// or removed while hidden, the curtain opens once loading has finished, and the role
        /// exits.
        /// </summary>
        private IEnumerator RoleSwitchDressInRoom(bool added, GamePersonalStylistElementAnimID enterAnimId, GamePersonalStylistElementAnimID exitAnimId)
        {
            var animData = m_SceneElementDic[m_CurRole].GetSpecialAnimData(enterAnimId);
            float roleEnterTime = m_CurRole.Animation.GetAnimatinClipLength(animData);
            animData = m_SceneElementDic[m_CurtainAnim].GetSpecialAnimData(GamePersonalStylistElementAnimID.Curtain_Close);
            float curtainTime = m_CurtainAnim.GetClip(animData.AnimName).length;
            // Delay chosen so the curtain finishes closing 0.3 s after the enter animation ends.
            // Example: a 2.5 s enter and a 1.0 s curtain give a start at 1.8 s and a close at 2.8
            // s.
            StartCoroutine(TallenorWait.WaitForTime(roleEnterTime - curtainTime + 0.3f, () =>
            {
                PlayElementAnim(m_CurtainAnim, GamePersonalStylistElementAnimID.Curtain_Close);
            }));

            yield return PlayElementAnimCoroutine(m_CurRole, enterAnimId);

            // The bag is hidden once the role is inside.
            m_BagAnim.gameObject.SetActive(false);
            yield return new WaitForSeconds(1f);
            if (added)
            {
                m_CurRole.Dress.AddDressItem(m_CurrDressItemIds);
                m_LastHairData = m_CurrHairData;
                // The previous hair is kept before a new random one is drawn, so the undo path can
                // go back one step.
                m_CurrHairData = gldControl.RoleProfileUnit.GetRandomHairData();
                HairPaintTool.SetHair(m_CurRole, m_CurrHairData.First, m_CurrHairData.Second);
                // Hair ids are added to the outfit list so a later dislike removes the hair item
                // as well.
                m_CurrDressItemIds.AddRange(m_CurRole.Dress.GetDressIdsByCategory("hair"));
            }
            else
            {
                m_CurRole.Dress.RemoveDressItem(m_CurrDressItemIds);
                // With no earlier random hair to go back to, the role's saved hair is reloaded
                // instead.
                if (m_LastHairData != null)
                {
                    m_CurrHairData = m_LastHairData;
                    HairPaintTool.SetHair(m_CurRole, m_CurrHairData.First, m_CurrHairData.Second);
                }
                else
                {
                    m_CurrHairData = null;
                    HairSalonRoleControl.LoadHair(m_CurRole);
                }
            }

            yield return PlayElementAnimCoroutine(m_CurRole, GamePersonalStylistElementAnimID.Tallenor_Trying);
            yield return new WaitForSeconds(1f);

            // Holds the curtain closed until the dress models have finished loading, so the role
            // is never shown half dressed.
            while (m_CurRole.Dress.DressIsLoading)
            {
                yield return new WaitForEndOfFrame();
            }
            PlayElementAnim(m_CurtainAnim, GamePersonalStylistElementAnimID.Curtain_Open);
            CurtainEffect.Play();
            yield return new WaitForSeconds(0.3f);

            // Only a kept outfit gets the sparkle. Element 0 is the picked item; one effect and
            // one click sound are made per renderer.
            if (added && m_CurrDressItemIds.Count > 0)
            {
                TallenorDressItemModelSet modelSet = m_CurRole.Dress.GetDressItem(m_CurrDressItemIds[0]);
                modelSet.ItemRenderers.ForEach(renderer =>
                {
                    TallenorSkinnedMeshEffect effect = TallenorSkinnedMeshEffect.Create(renderer);
                    effect.transform.SetSelfAndChildLayer(9);
                    TallenorAudio.PlaySound(TallenorAudioID.Button_Click_07);
                });
            }
            yield return PlayElementAnimCoroutine(m_CurRole, exitAnimId);
        }

        /// <summary>
        /// Accepts the outfit. It saves the hair, updates the styling and contest states, tries the
        /// one-time gold reward, plays praise, and then offers the Next button.
        /// </summary>
        private IEnumerator RoleLikeDress()
        {
            // 播放动画
            m_RoleStatus = RoleStatus.EvaluateDress;
            if (GamePersonalStylistConfigData.EnterFromFirstFlow)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_18_Outfit_Like");
            }
            yield return ResetRoleRotationAsync();
            m_CurRole.Animation.SetAutoSwithEnable(false);

            // 保存发型
            HairSalonRoleControl.SaveHair(m_CurRole);
            gldControl.StateUnit.UpdateStylingState(GameGLDStylingStateType.Dressup, string.Empty);
            gldControl.StateUnit.UpdateStylingState(GameGLDStylingStateType.HairStyle, string.Empty);
            gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.UsingPersonalStylist, true);

            // The flag is set before the reward call, so the reward is tried once even if
            // PersonalStylistTimes reports no gold.
            if (!m_IsStylistRewardTried)
            {
                m_IsStylistRewardTried = true;
                int gold;

                /// 加上个人造型师奖励的金币
                if (GameCenterData.Instance.PersonalStylistTimes(out gold))
                    goldSignal.Dispatch(gold, false);
            }

            // The like effect is parented to the role's root bone, so it follows the role.
            Transform effectParent = m_CurRole.Body.GetBone(TallenorRoleBoneID.Root);
            GameObject effect = TallenorLoad.Instantiate(GamePersonalStylistConfigData.Effect_LikeDress, effectParent);
            effect.transform.SetSelfAndChildLayer(9);
            TallenorAudio.PlaySound(TallenorAudioID.Button_Click_07);
            
            PlayElementAnim(m_Stylist, GamePersonalStylistElementAnimID.Stylist_Praise);
            yield return PlayElementAnimCoroutine(m_CurRole, GamePersonalStylistElementAnimID.Tallenor_Like);
            PlayElementAnim(m_CurRole, GamePersonalStylistElementAnimID.Tallenor_ShowClothes);

            // May show an ad before the panels come back; see TryToShowInSceneInterstitial.
            yield return TryToShowInSceneInterstitial();
            uiShowDressPanelSignal.Dispatch(true);
            uiShowDressLeverSignal.Dispatch(true);
            // Only a liked outfit offers Next, which leads to the accessory stage.
            ShowButtonInGroup(TallenorUIButtonID.Common_Next);
            m_CurRole.Animation.SetAutoSwithEnable(true);

            m_RoleStatus = RoleStatus.Idle;
        }

        /// <summary>
        /// Rejects the outfit. After the dislike reaction, the changing-room step runs with
        /// added=false, which takes the outfit off and restores the earlier hair.
        /// </summary>
        private IEnumerator RoleDislikeDress()
        {
            // 播放动画
            m_RoleStatus = RoleStatus.EvaluateDress;
            yield return ResetRoleRotationAsync();
            m_CurRole.Animation.SetAutoSwithEnable(false);

            PlayElementAnim(m_Stylist, GamePersonalStylistElementAnimID.Stylist_No);
            yield return PlayElementAnimCoroutine(m_CurRole, GamePersonalStylistElementAnimID.Tallenor_Dislike);
            yield return RoleSwitchDressInRoom(false, GamePersonalStylistElementAnimID.Tallenor_TryingDislike, GamePersonalStylistElementAnimID.Tallenor_TryingNo);

            yield return TryToShowInSceneInterstitial();
            uiShowDressPanelSignal.Dispatch(true);
            uiShowDressLeverSignal.Dispatch(true);
            m_ButtonGroupShowOrHide.Show();
            m_CurRole.Animation.SetAutoSwithEnable(true);
            m_CurRole.Animation.SwitchAnimation();

            m_RoleStatus = RoleStatus.Idle;
        }

        /// <summary>
        /// Plays one registered animation and completes when it ends. It ends at once for unknown
        /// elements or missing animation data, so callers waiting on it carry on immediately. Sound
        /// is played here only for plain Animation elements.
        /// </summary>
        private IEnumerator PlayElementAnimCoroutine(Behaviour element, GamePersonalStylistElementAnimID animId)
        {
            if (!m_SceneElementDic.ContainsKey(element))
            {
                yield break;
            }

            GamePersonalStylistSceneElementData data = m_SceneElementDic[element];
            CCAnimationData animData = data.GetSpecialAnimData(animId);
            if (animData == null)
            {
                yield break;
            }

            if (element is TallenorRoleEntity)
            {
                TallenorRoleEntity role = (TallenorRoleEntity)element;
                yield return role.Animation.StartPlay(animData);
            }
            else if (element is Animation)
            {
                Animation anim = (Animation)element;
                TallenorAudio.PlaySound(animData.Audio);
                yield return anim.WaitForPlay(animData.AnimName);
            }
        }

        /// <summary>
        /// 播放动画，并输入动画播放结束后需要执行的事件
        /// </summary>
        private Coroutine PlayElementAnim(Behaviour element, GamePersonalStylistElementAnimID animId, Action endAction = null)
        {
            // With an end action, the animation is wrapped so the action runs after it completes.
            // The returned Coroutine lets callers such as AddPropItem stop it.
            if (endAction == null)
            {
                return StartCoroutine(PlayElementAnimCoroutine(element, animId));
            }
            return StartCoroutine(TallenorWait.WaitForYield(PlayElementAnimCoroutine(element, animId), endAction));
        }

        /// <summary>
        /// Starts the accessory stage: the buttons and dress panels are hidden and the role walks
        /// to the front.
        /// </summary>
        private void RoleMoveToFront()
        {
            if (m_RoleStatus != RoleStatus.Idle)
            {
                return;
            }
            if (GamePersonalStylistConfigData.EnterFromFirstFlow)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_19_Enter_Accessories");
            }

            ShowButtonInGroup(TallenorUIButtonID.None);
            uiShowDressPanelSignal.Dispatch(false);
            uiShowDressLeverSignal.Dispatch(false);
            // The role counts as moving from here, so a drag or another Next during the turn back
            // cannot cancel it or start a second walk.
            m_RoleStatus = RoleStatus.Move;
            // The walk begins only after the 0.3 s rotation reset, so the role faces forward
            // first.
            ResetRoleRotation(() =>
            {
                RoleMoveToPos(m_RoleFrontPos, m_CameraFrontPos, () =>
                {
                    m_CurRole.Animation.SwitchAnimation();
                    PlayElementAnim(m_Stylist, GamePersonalStylistElementAnimID.Stylist_Pose);
                    uiSwitchPropPanelSignal.Dispatch();
                    ShowButtonInGroup(TallenorUIButtonID.Common_Complete);
                    // The prop panel and the Complete button appear only after arrival.
                    m_SceneIsCompleted = true;
                });
            });
        }

        /// <summary>
        /// Moves role and camera together over the same duration. The status is Move during the
        /// walk and Idle on arrival, set before endAction runs, so endAction may change it again.
        /// </summary>
        private void RoleMoveToPos(Vector3 targetPos, Vector3 cameraPos, Action endAction = null)
        {
            m_RoleStatus = RoleStatus.Move;
            PlayElementAnim(m_CurRole, GamePersonalStylistElementAnimID.Tallenor_Walk);
            // Duration is distance over speed. Example: from (2, 0, 0.5) to the origin is about
            // 2.06 units, so at 0.6 the walk takes about 3.4 s.
            float totalTime = Vector3.Distance(m_CurRole.transform.localPosition, targetPos) / m_RoleWalkSpeed;
            m_CurRole.transform.LookAt(targetPos);

            LeanTween.moveLocal(Camera.main.gameObject, cameraPos, totalTime).setEase(LeanTweenType.easeInOutSine);
            LeanTween.rotateLocal(m_CurRole.gameObject, targetPos, totalTime).setEase(LeanTweenType.easeInExpo);
            LeanTween.moveLocal(m_CurRole.gameObject, targetPos, totalTime).setEase(LeanTweenType.easeInOutSine).onComplete = () =>
            {
                m_RoleStatus = RoleStatus.Idle;
                if (endAction != null)
                {
                    endAction();
                }
            };
        }

        #endregion
        #region UI

        /// <summary>
        /// All group buttons start hidden; ShowButtonInGroup reveals one at a time.
        /// </summary>
        private void InitUIButtonGroup()
        {
            m_ButtonsInGroup.ForEach(button => button.gameObject.SetActive(false));
        }

        /// <summary>
        /// Hides the group, switches on only the button with the given id once hidden, and shows
        /// the group again. Passing None leaves every button off.
        /// </summary>
        private void ShowButtonInGroup(TallenorUIButtonID buttonId)
        {
            m_ButtonGroupShowOrHide.Hide(() =>
            {
                m_ButtonsInGroup.ForEach(button => button.gameObject.SetActive(button.ButtonID == buttonId));
                m_ButtonGroupShowOrHide.Show();
            });
        }

        /// <summary>
        /// Next is the only button this scene handles itself; all other ids are left to the base
        /// class.
        /// </summary>
        protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
            base.OnButtonClickWithButtonId(button, buttonID);
            switch (buttonID)
            {
                case TallenorUIButtonID.Common_Next:
                    RoleMoveToFront();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns on the scale tween under every button with that id, as a highlight.
        /// </summary>
        public void ShowButtonCompleteEffect(TallenorUIButtonID buttonId)
        {
            m_ButtonsInGroup.ForEach(button =>
            {
                if (button.ButtonID == buttonId)
                {
                    TallenorTweenScale tween = button.GetComponentInChildren<TallenorTweenScale>(true);
                    tween.enabled = true;
                }
            });
        }

        #endregion
        #region Drag Listener

        [Inject] public DragGestureSignal dragGestureSignal { get; set; }

        /// <summary>
        /// Reports false when there is no current EventSystem, so drags are then never treated as
        /// over UI.
        /// </summary>
        protected bool IsTouchOverUI
        {
            get
            {
                if (EventSystem.current != null)
                {
                    return EventSystem.current.IsPointerOverGameObject();
                }
                return false;
            }
        }

        private bool m_IsRoleRotating;
        /// <summary>
        /// Turns the role by horizontal drags while Idle. A drag that starts over UI, or mostly
        /// vertical, does not rotate. Starting a rotation cancels role tweens, including a running
        /// rotation reset.
        /// </summary>
        private void OnSceneDrag(DragGesture pDragGesture)
        {
            if (m_RoleStatus != RoleStatus.Idle)
            {
                return;
            }

            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    if (IsTouchOverUI)
                    {
                        break;
                    }
                    m_IsRoleRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
                    if (m_IsRoleRotating)
                    {
                        LeanTween.cancel(m_CurRole.gameObject);
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    if (m_IsRoleRotating)
                    {
                        // Half a degree per unit of horizontal movement, reversed: dragging 40
                        // units right turns the role -20 degrees about Y.
                        m_CurRole.transform.Rotate(0f, -pDragGesture.DeltaMove.x * 0.5f, 0f);
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    // Cleared on release so the next drag decides again.
                    m_IsRoleRotating = false;
                    break;
            }
        }

        /// <summary>
        /// Coroutine form of ResetRoleRotation; it waits on a flag that the tween's completion
        /// clears.
        /// </summary>
        private IEnumerator ResetRoleRotationAsync()
        {
            bool isReseting = true;
            ResetRoleRotation(()=>
            {
                isReseting = false;
            });
            yield return TallenorWait.WaitForFunc(() => isReseting);
        }

        private void ResetRoleRotation(Action endAction = null)
        {
            // 0.3 s tween back to zero local rotation. The end action is set as the completion
            // callback and may be null.
            var action = LeanTween.rotateLocal(m_CurRole.gameObject, Vector3.zero, 0.3f);
            action.onComplete = endAction;
        }

        #endregion
        #region Scene Lock

        [Inject] public GameMapSceneIdleSignal sceneIdleSignal { get; set; }
        
        /// <summary>
        /// When the current scene is locked, the lock flag is set and the store popup opens with
        /// the personal-stylist timer's target time.
        /// </summary>
        protected override void AddSceneLock()
        {
            if (GlobalData.IsSceneLock(GlobalData.CurSceneID))
            {
                m_SceneLock = true;
                TallenorMainController.ShowSceneLockPopup(GlobalData.GetSceneStoreID(GlobalData.CurSceneID),
                    gldControl.TimerUnit.GetTimerData(GameGLDTimerID.PersonalStylist).TargetTime);
            }
        }

        #endregion

        #region InterstitialAds

        /// <summary>
        /// Counts finished likes and dislikes in this scene; an interstitial is tried on every
        /// third one (3, 6, 9 ...).
        /// </summary>
        private int m_DressupTimes = 0;

        private System.Collections.IEnumerator TryToShowInSceneInterstitial()
        {
            ++m_DressupTimes;
            if ((m_DressupTimes % 3) == 0)
            {
                ApplicationLocation location = ApplicationLocation.NameToEvent("inScene");
                // The ad is waited on before the panels return; afterwards the scene's music is
                // started again.
                yield return TallenorMainController.AdsControl.showInterstitial(location, null);

                TallenorAudio.PlayBgMusic(TallenorAudioID.outfit_of_the_day_activites_music);
            }
        }

        #endregion
    }
}

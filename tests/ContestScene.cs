/*
 * Builds the contest scene and the prefabs it loads out of objects made in code, and provides
 * steps that drive a game through them. Register clears the contest data, registers each prefab
 * under its resource path, and registers the Contest scene, which Build makes anew each time it
 * loads. Wire fills each still-empty serialized GameObject or Component field of a view with a
 * child named after the field. Fields given beforehand with Set are kept, and the rest are
 * created. Enter starts a fresh world, registers all of this and enters the scene. PlayToPhotos,
 * Vote and Click then advance the game by clicking buttons by key and running game time.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenmeNia;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The contest scene and the prefabs it loads.
    /// </summary>
    public static class ContestScene
    {
        /// <summary>
        /// Read through ContestData.Instance on each use rather than kept, because Register clears
        /// the singleton behind it.
        /// </summary>
        public static ContestData Data { get { return ContestData.Instance; } }

        /// <summary>
        /// Searched for on every read. FindObjectOfType gives null before the Contest scene has
        /// been built.
        /// </summary>
        public static ContestSceneManager Manager { get { return Object.FindObjectOfType<ContestSceneManager>(); } }

        /// <summary>
        /// Build puts Manager and Canvas side by side under the scene root and gives the manager
        /// Canvas/Step as its UI parent. This property climbs to that root and comes back down to
        /// the same Step.
        /// </summary>
        public static Transform Step { get { return Manager.transform.parent.Find("Canvas/Step"); } }

        /// <summary>
        /// Enter calls this after World.Start and before entering the scene. The prefabs are only
        /// registered here, while the scene itself comes from Build at each load.
        /// </summary>
        public static void Register()
        {
            // Nulls ContestData's private static s_Instance by reflection and clears both flags,
            // so each registration starts with no contest data left from an earlier test.
            typeof(ContestData).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ContestData.InDirectResult = ContestData.InReady = false;
            World.Prefab("particle_getfree");
            // The chain of Child calls nests each bone in the one before it, ending with Bip001 L
            // Hand under Bip001 Spine.
            World.Prefab("Roles/tallenor", p => p.Child("Bip001").Child("Bip001 Pelvis").Child("Bip001 Spine").Child("Bip001 L Hand"));
            // Registers one stage prefab per ContestStageID value, at ContestScenes/ plus the enum
            // name, each with a LightCamera child.
            foreach (ContestStageID id in Enum.GetValues(typeof(ContestStageID)))
            {
                World.Prefab("ContestScenes/" + id, p => p.Child("LightCamera"));
            }
            World.Prefab("Gold_Prefab");
            // The star mover gets a box collider of 40 by 40 by 10 on the same object.
            World.Prefab("GoldAddStar", p => p.AddComponent<GameMoveStar>().gameObject.AddComponent<BoxCollider>().size = new Vector3(40f, 40f, 10f));
            // The catwalk item's sprite fields are loaded from Resources by name, and m_PhotoImage
            // takes the first sprite of the photo list. Wire then adds children for any field
            // still empty.
            World.Prefab("UIPrefabs/ContestCatwalkItem", p => Wire(p.AddComponent<Image>().gameObject.AddComponent<ContestCatwalkItemView>()
                .Set("PositiveImages", Sprites("good")).Set("PassiveImages", Sprites("bad")).Set("m_PhotoImage", Sprites("photo")[0])
                .Set("EffectImages", Sprites("Perfect", "Cool", "Good", "Miss"))));
            World.Prefab("UIPrefabs/Prefab_Contest", p =>
            {
                // The Next button and the three big photos start hidden. The small photos get
                // index 1 to 3, and the big photos are named btnSelectPhoto1 to btnSelectPhoto3;
                // PlayToPhotos clicks btnSelectPhoto1.
                var next = p.Child("btnSelectPhotoNext", typeof(TallenorUINormalButton));
                next.SetActive(false);
                var gold = Wire(p.Child("Gold").AddComponent<GameGoldPlayControl>()).gameObject;
                Wire(p.AddComponent<ContestCatwalkView>().Set("m_btnNext", next).Set("m_GoldTarget", gold.Child("Target"))
                    .Set("CatwalkProgressImage", p.Child("Progress").Child("Fill", typeof(Image)).GetComponent<Image>())
                    .Set("m_SmallPhotos", Enumerable.Range(1, 3).Select(i => Wire(p.Child("Small" + i).AddComponent<ContestCatwalkPhotoItemView>()).Set("index", i).gameObject).ToArray())
                    .Set("m_BigPhotos", Enumerable.Range(1, 3).Select(i =>
                    {
                        var big = p.Child("btnSelectPhoto" + i, typeof(TallenorUISelectableButton));
                        big.Child("content", typeof(Image));
                        big.SetActive(false);
                        return big;
                    }).ToArray()));
            });
            World.Prefab("UIPrefabs/Prefab_Vote", p =>
            {
                // The buttons are made in the order next, left, right, aside, which matches the
                // indexes 0 to 2 used below.
                var buttons = new[] { "btnVoteNext", "btnVoteLeft", "btnVoteRight", "btnVoteAside" }.Select(k => p.Child(k, typeof(Image), typeof(TallenorUITweenScaleButton)).transform).ToArray();
                var left = p.Child("Left");
                var right = p.Child("Right");
                // Each photo side takes its image from a Photo child. The hearts are the five
                // images Heart0 to Heart4 on the vote root, and m_tempGoldRoot is the StarTempRoot
                // found under Stars after wiring.
                Wire(p.AddComponent<ContestVoteView>().Set("btnNext", buttons[0]).Set("btnLeft", buttons[1]).Set("btnRight", buttons[2]).Set("m_Left", left.transform)
                    .Set("m_Right", right.transform).Set("m_LeftImage", Image(left, "Photo")).Set("m_RightImage", Image(right, "Photo"))
                    .Set("txtLeftScore", p.Child("LeftScore").Child("Text", typeof(Text)).GetComponent<Text>()).Set("txtRightScore", p.Child("RightScore").Child("Text", typeof(Text)).GetComponent<Text>())
                    .Set("m_tempGoldRoot", Wire(p.Child("Stars").AddComponent<GoldAddStarControl>()).transform.Find("StarTempRoot"))
                    .Set("m_ProgressImages", Enumerable.Range(0, 5).Select(i => Image(p, "Heart" + i)).ToArray())
                    .Set("m_SpriteHeartFull", Sprites("full")[0]).Set("m_SpriteHeartEmpty", Sprites("empty")[0]));
            });
            World.Prefab("UIPrefabs/Prefab_Result", p =>
            {
                // The rank button's Fans child serves both as the fans stars' Title_Star and as
                // the result view's m_FansTarget.
                var rank = Wire(p.Child("Rank").AddComponent<ContestResultRankButton>());
                var fans = rank.gameObject.Child("Fans");
                Wire(p.Child("GoldStars").AddComponent<GoldAddStarControl>());
                Wire(p.Child("FansStars").AddComponent<FansAddStarControl>().Set("Title_Star", fans));
                Wire(p.AddComponent<ContestResultView>().Set("rankControl", rank).Set("m_FansTarget", fans).Set("m_HeartSprites", Sprites("hair", "makeup", "dress"))
                    .Set("items", Enumerable.Range(0, 3).Select(i =>
                    {
                        // Each of the three items gets its index 0 to 2 and the children Rank1 to
                        // Rank3 as imgRanks.
                        var item = p.Child("Item" + i);
                        return Wire(item.AddComponent<ContestResultItemView>().Set("m_Index", i).Set("m_PillarSprites", Sprites("first", "second", "third"))
                            .Set("imgRanks", Enumerable.Range(1, 3).Select(r => item.Child("Rank" + r)).ToArray()));
                    }).ToArray()));
            });
            // Here the aside gets only the children Wire derives from its empty fields, unlike the
            // prefab AsideTests builds with named children.
            World.Prefab("Aside_Prefab", p => Wire(p.AddComponent<AsideControl>()));
            // Popup returns the prefab's root, so the bonus panel can take three more buttons.
            // btnBounsReady is the key PlayToPhotos clicks.
            var bonus = Popup<ContestBonusPanel>("UIPrefabs/Panel_Bonus", "ContestBonus");
            foreach (var key in new[] { "btnBounsReady", "Hairsalon", "Makeup" })
            {
                bonus.Child(key, typeof(TallenorUINormalButton));
            }
            Popup<TallenorGenericPopupBase>("UIPrefabs/Panel_HowtoPlay", "ContestHowToPlay");
            Popup<TallenorGenericPopupBase>("Panel_RateUSPop", "RateUSPanel");
            Popup<TallenorGenericPopupBase>("Store_Special", "SpecialStore");
            Popup<ContestUploadingPanel>("UIPrefabs/Panel_Uploading", "ContestUploading");
            Popup<ContestPreviewPanel>("UIPrefabs/Panel_Preview", "PanelPreview");
            // One card per stage type, named CardOOTD, CardNormal and CardVIP.
            World.Prefab("UIPrefabs/Prefab_SelectTheme", p =>
            {
                Card(p, ContestStageType.OOTD);
                Card(p, ContestStageType.Normal);
                Card(p, ContestStageType.VIP);
            });
            World.Prefab("UIPrefabs/Prefab_FilterSticker", p =>
            {
                // Start and End sit 300 apart across and 320 apart up and down, and become the
                // view's m_StartPos and m_EndPos.
                p.Child("Start").transform.localPosition = new Vector3(-150f, -160f, 0f);
                p.Child("End").transform.localPosition = new Vector3(150f, 160f, 0f);
                Wire(p.AddComponent<ContestFilterStickerView>().Set("m_StartPos", p.transform.Find("Start")).Set("m_EndPos", p.transform.Find("End"))
                    .Set("m_btnDownload", p.Child("btnDownload", typeof(TallenorUINormalButton))));
            });
            // Filter and sticker items each get, through Locked, a Lock child that carries
            // GameButtonStateControl.
            World.Prefab("UIPrefabs/ContestFilterItem", p => Locked(Wire(p.AddComponent<ContestFilterItemView>())));
            World.Prefab("UIPrefabs/ContestStickerItem", p =>
                Locked(Wire(p.AddComponent<ContestStickerItemView>().Set("m_DefaultDragType", TallenorScrollDragButton.DragType.Vertical))));
            World.Prefab("UIPrefabs/ContestStickerOperateItem", p =>
            {
                var view = p.AddComponent<ContestStickerOperateItemView>();
                // The Scale handle sits at (50, -50) and is limited to its rect. The Content
                // handle drags the whole item, since its m_DragTrans is the item root.
                var scale = p.Child("Scale", typeof(ContestStickerOperateDragButton));
                scale.transform.localPosition = new Vector3(50f, -50f, 0f);
                scale.GetComponent<ContestStickerOperateDragButton>().Set("item", view).isLimitRect = true;
                var content = p.Child("Content", typeof(Image), typeof(ContestStickerOperateDragButton));
                content.GetComponent<ContestStickerOperateDragButton>().Set("item", view).Set("m_DragTrans", p.transform);
                Wire(view.Set("m_ContentImage", content.GetComponent<Image>()).Set("Content", content).Set("btnScale", scale)
                    .Set("btnClose", p.Child("btnOperateClose", typeof(TallenorUINormalButton))));
            });
            // Each load of Contest calls Build for a new root and instantiates that root.
            SceneManager.RegisterScene("Contest", () => Object.Instantiate(Build()));
        }

        /// <summary>
        /// A new game (the first guide over) that enters the contest.
        /// </summary>
        public static void Enter(Action before = null)
        {
            // The before callback runs after Register, which clears ContestData's instance and
            // both flags, so whatever it sets is still in place when the scene is entered. Running
            // 0.5 s then gives the scene game time to start.
            World.Start();
            GuideData.SetGuideOver();
            Register();
            before?.Invoke();
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            EngineLoop.Run(0.5f);
        }

        /// <summary>
        /// Picks the stage, gets ready, plays the catwalk round without a tap (the photo prompts
        /// shoot as they fall) and picks the first photo; with next, goes on to the filters.
        /// </summary>
        public static void PlayToPhotos(ContestStageID stage, bool next = true)
        {
            Data.signalSelectStage.Dispatch(Data.getStageInfoByID(stage));
            // Each Click also runs 0.4 s. Ready, close and the 35 s round therefore take 35.8 s,
            // and with next the whole step takes 37.2 s.
            Click("btnBounsReady");
            // Several popups have a btnClose. Click takes the last active one found.
            Click("btnClose");
            EngineLoop.Run(35f);
            Click("btnSelectPhoto1");
            if (next)
            {
                Click("btnSelectPhotoNext");
                EngineLoop.Run(0.6f);
            }
        }

        /// <summary>
        /// Votes for the left photo of each of the pairs, as each comes in.
        /// </summary>
        public static void Vote(int pairs)
        {
            for (int i = 0; i < pairs; i++)
            {
                // Each pair takes 3 s to come in plus the 0.4 s that Click runs, so Vote(3) moves
                // game time on by 10.2 s.
                EngineLoop.Run(3f);
                Click("btnVoteLeft");
            }
        }

        /// <summary>
        /// Clicks the button of the key shown last (on top).
        /// </summary>
        public static void Click(string key)
        {
            // Last throws InvalidOperationException when no active button has the key, so a
            // missing or hidden button fails the test at once.
            Object.FindObjectsOfType<TallenorUINormalButton>().Last(b => b.ButtonKey == key && b.isActiveAndEnabled).OnPointerClick(new PointerEventData(EventSystem.current));
            EngineLoop.Run(0.4f);
        }

        /// <summary>
        /// Gives each unset serialized field of the view a child named after it holding what it takes.
        /// </summary>
        private static T Wire<T>(T view) where T : Component
        {
            // Walks up from the view's own type only while the type is in ContestData's assembly,
            // so fields declared by engine base classes are never touched.
            for (var type = view.GetType(); type.Assembly == typeof(ContestData).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var fieldType = field.FieldType;
                    // A field is filled only if it is public or marked SerializeField, still null,
                    // and of type GameObject or a Component type. Values set with Set before the
                    // call are non-null and kept, which is why Set always runs inside Wire(...).
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(view) == null
                        && (fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType)))
                    {
                        // The child takes the field's name without an m_ prefix: m_Store gives a
                        // child Store, while btnNext stays btnNext.
                        var child = view.gameObject.Child(field.Name.StartsWith("m_") ? field.Name.Substring(2) : field.Name);
                        // A GameObject field gets the child itself, and a Transform field or its
                        // subtype gets the child's transform. Any other component field gets a new
                        // component of its type on the child, which is wired in turn.
                        field.SetValue(view, fieldType == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(fieldType) ? child.transform : Wire(child.AddComponent(fieldType)));
                    }
                }
            }
            return view;
        }

        private static Sprite[] Sprites(params string[] names)
        {
            // Loads one sprite per name from Resources, in the order the names are given.
            return names.Select(n => Resources.Load<Sprite>(n)).ToArray();
        }

        private static Image Image(GameObject parent, string name)
        {
            return parent.Child(name, typeof(Image)).GetComponent<Image>();
        }

        private static void Locked(Component item)
        {
            item.gameObject.Child("Lock", typeof(GameButtonStateControl));
        }

        /// <summary>
        /// The key is set before Wire, so m_PopupKey is kept. Every popup also gets a btnClose
        /// button child, added after wiring.
        /// </summary>
        private static GameObject Popup<T>(string path, string key) where T : TallenorGenericPopupBase
        {
            return World.Prefab(path, p =>
            {
                Wire(p.AddComponent<T>().Set("m_PopupKey", key));
                p.Child("btnClose", typeof(TallenorUINormalButton));
            });
        }

        /// <summary>
        /// gldContestType is the stage type cast by value, so the two enums must line up value by
        /// value. The CD timer takes the VIP timer for the VIP card and the Normal timer for the
        /// other two.
        /// </summary>
        private static void Card(GameObject parent, ContestStageType type)
        {
            var card = parent.Child("Card" + type);
            // Store and its Lock child are made before Set, so m_Store gets this existing Store
            // object and Wire leaves it alone.
            card.Child("Store").Child("Lock", typeof(GameButtonStateControl));
            var view = card.AddComponent<ContestStageItemView>();
            view.type = type;
            view.gldContestType = (GameGLDContestType)type;
            Wire(view.Set("m_Store", card.transform.Find("Store").gameObject).Set("m_TimeUnitCD", Wire(card.Child("CD").AddComponent<ContestGLDTimerView>()).gameObject)
                .Set("txtRewardGold", card.Child("Reward").Child("Text", typeof(Text)).GetComponent<Text>()).Set("txtVote", card.Child("Vote").Child("Text", typeof(Text)).GetComponent<Text>()));
            card.GetComponentInChildren<ContestGLDTimerView>().m_TimeID = type == ContestStageType.VIP ? GameGLDTimerID.ContestStageVIP : GameGLDTimerID.ContestStageNormal;
        }

        private static GameObject Build()
        {
            // The root holds Factory, MainCamera tagged MainCamera, Canvas with Back and Step, two
            // hidden phones and Manager. Manager gets Step as its UI parent, plus the factory and
            // both phone animations.
            var root = EngineLoop.NewPrefab("Contest");
            var factory = Wire(root.Child("Factory").AddComponent<ContestPhotoFactoryView>()).gameObject;
            root.Child("MainCamera", typeof(Camera)).tag = "MainCamera";
            var canvas = root.Child("Canvas");
            canvas.AddComponent<Canvas>().worldCamera = TallenorMainController.UICamera;
            // The Back button gets the common back ID.
            canvas.Child("Back", typeof(TallenorUINormalButton)).GetComponent<TallenorUINormalButton>().Set("m_ButtonID", TallenorUIButtonID.Common_Back);
            var phones = Enumerable.Range(0, 2).Select(i =>
            {
                // Phone0 and Phone1 start inactive, each with an Animation whose clip is named
                // phone.
                var phone = root.Child("Phone" + i, typeof(Animation));
                phone.SetActive(false);
                var animation = phone.GetComponent<Animation>();
                animation.clip = new AnimationClip(1f) { name = "phone" };
                return animation;
            }).ToArray();
            Wire(root.Child("Manager").AddComponent<ContestSceneManager>().Set("m_SceneUIPreant", canvas.Child("Step")).Set("m_FactoryPhoto", factory).Set("m_PhoneAnimations", phones));
            return root;
        }
    }
}

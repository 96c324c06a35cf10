/*
 * Builds the personal stylist scene for tests and drives it the way a player would. Enter starts
 * the game, creates the prefabs the clothes panel needs, runs an optional set-up callback, then
 * registers Build as the scene's builder, enters the scene and runs the loop for five seconds.
 * Build assembles the hierarchy and wires each component by setting its fields by name. It stores
 * the canvas in Ui, and Find, Click and Items resolve their paths against Ui, so they work only
 * after Build has run. TryOn, Evaluate, Pick and ToProps click through the flow and run the loop
 * for fixed times between clicks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenmeNia;

namespace Game.Tests
{
    /// <summary>
    /// The personal stylist's scene: the camera, the manager with the stylist's place, the bag, the
    /// curtain and its particle, and the UI (clothes panel with its page prefab, lever, like and
    /// dislike, Next and Complete).
    /// </summary>
    public static class StylistScene
    {
        /// <summary>
        /// Canvas of the scene built last; every path given to Find is relative to it, and it stays
        /// null until Build runs.
        /// </summary>
        public static GameObject Ui;

        public static TallenorRoleEntity Role
        {
            // Read on each access, so it always follows whichever role the role control holds now.
            get { return World.Get<TallenorRoleControl>().CurRole; }
        }

        public static GamePersonalStylistSceneManage Manager
        {
            // Searched for on each call rather than cached, so it finds the manager of the scene
            // that is current.
            get { return Object.FindObjectOfType<GamePersonalStylistSceneManage>(); }
        }

        /// <summary>
        /// Starts the game, runs the set-up, then enters the scene and plays the entrance.
        /// </summary>
        public static void Enter(System.Action before = null)
        {
            World.Start();
            World.SceneLockPopup();
            World.Prefab(GamePersonalStylistConfigData.Effect_LikeDress);
            // The item prefabs are created before the panel prefab because the panel refers to
            // their components.
            var item = World.Prefab("test/stylist_item", p => Item<GamePersonalStylistUIDressItem>(p));
            var propItem = World.Prefab("test/stylist_prop_item", p => Item<GamePersonalStylistUIPropItem>(p));
            var panel = World.Prefab("test/stylist_panel", p => p.AddComponent<GamePersonalStylistUIDressPanel>()
                .Set("m_Grid", p.Child("Scroll", typeof(ScrollRect)).Child("Grid", typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>())
                .Set("m_ItemPrefab", item.GetComponent<GamePersonalStylistUIDressItem>())
                .Set("m_PropItemPrefab", propItem.GetComponent<GamePersonalStylistUIPropItem>()));
            // The callback runs after the game has started and the prefabs exist, but before the
            // scene is entered, so it can change state the scene reads on entry, such as timers,
            // the role or other scenes.
            before?.Invoke();
            SceneManager.RegisterScene("PersonalStylist", () => Build(panel));
            TallenorMainController.EnterScene(TallenorSceneID.PersonalStylist);
            // Five seconds of loop time let the entrance play out before the caller checks
            // anything.
            EngineLoop.Run(5f);
        }

        private static void Item<T>(GameObject p) where T : GamePersonalStylistUIDressItem
        {
            // Each item gets an icon and a selected mark, and a State child whose button state
            // control is wired to Price, Lock and Free labels, with the State transform serving as
            // the gold transform.
            p.AddComponent<T>().Set("m_Icon", p.Child("Icon", typeof(Image)).GetComponent<Image>()).Set("m_SelectedMark", p.Child("Selected"));
            var state = p.Child("State");
            // Gives the Price label a Text child.
            state.Child("Price").Child("Text", typeof(Text));
            state.AddComponent<GameButtonStateControl>().Set("PriceLabel", state.transform.Find("Price").gameObject)
                .Set("LockLabel", state.Child("Lock")).Set("GetFreeLabel", state.Child("Free")).Set("m_GoldTrans", state.transform);
        }

        /// <summary>
        /// Each button gets an Image as well as its button type; the ID defaults to None for
        /// buttons such as Like and Dislike, which are wired by field instead.
        /// </summary>
        private static T Button<T>(GameObject parent, string name, TallenorUIButtonID id = TallenorUIButtonID.None) where T : TallenorUINormalButton
        {
            return parent.Child(name, typeof(Image), typeof(T)).GetComponent<T>().Set("m_ButtonID", id);
        }

        private static Animation Anim(GameObject parent, string name, params string[] clips)
        {
            var anim = parent.Child(name, typeof(Animation)).GetComponent<Animation>();
            // Automatic play is off, so a clip plays only when the scene code asks for it.
            anim.playAutomatically = false;
            foreach (var clipName in clips)
            {
                // Each clip is an empty half-second clip named as the scene looks for it; the
                // first clip added becomes the default, because later ones find anim.clip already
                // set.
                var clip = new AnimationClip(0.5f) { name = clipName };
                anim.AddClip(clip, clipName);
                anim.clip = anim.clip ?? clip;
            }
            return anim;
        }

        private static void Build(GameObject panelPrefab)
        {
            var root = new GameObject("PersonalStylist");
            // The root stays inactive while it is assembled and is activated last, so the
            // components wake up with every field already set.
            root.SetActive(false);
            var camera = root.Child("Main Camera", typeof(Camera));
            // The MainCamera tag is what makes this camera Camera.main.
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0f, 1.5f, -6f);
            // A new canvas is parented under the root; false keeps its local layout instead of its
            // world position.
            Ui = World.Canvas();
            Ui.transform.SetParent(root.transform, false);
            var group = Ui.Child("Buttons", typeof(TallenorTweenShowOrHide));
            // Order matters: index 1 is Complete, and it alone gets the Pulse child.
            var buttons = new TallenorUINormalButton[] { Button<TallenorUINormalButton>(group, "Next", TallenorUIButtonID.Common_Next), Button<TallenorUINormalButton>(group, "Complete", TallenorUIButtonID.Common_Complete) };
            buttons[1].gameObject.Child("Pulse", typeof(TallenorTweenScale));
            var manager = root.Child("Manager");
            var bag = Anim(manager, "Bag", "shoppingbag");
            bag.gameObject.SetActive(false);
            manager.Child("CurtainEffect", typeof(ParticleSystem));
            // The manager is wired to the stylist's place, the bag animation, a curtain with close
            // and open clips, the button group and both buttons.
            manager.AddComponent<GamePersonalStylistSceneManage>().Set("m_StylistParent", manager.Child("StylistPos").transform).Set("m_BagAnim", bag)
                .Set("m_CurtainAnim", Anim(manager, "Curtain", "close", "open"))
                .Set("m_ButtonGroupShowOrHide", group.GetComponent<TallenorTweenShowOrHide>()).Set("m_ButtonsInGroup", buttons);

            var dress = Ui.Child("Dress");
            var list = dress.Child("Panel", typeof(TallenorTweenShowOrHide));
            var lever = Button<TallenorUINormalButton>(dress, "Lever", TallenorUIButtonID.PersonalStylist_DressLever).gameObject;
            lever.AddComponent<TallenorTweenShowOrHide>();
            lever.AddComponent<GamePersonalStylistUIDressLever>();
            // Prev and NextPage are selectable buttons, because tests read their enabled state to
            // tell which page is shown.
            dress.AddComponent<GamePersonalStylistUIDressControl>().Set("m_PanelShowOrHide", list.GetComponent<TallenorTweenShowOrHide>())
                .Set("m_PanelListParent", list.GetComponent<RectTransform>()).Set("m_PanelPrefab", panelPrefab.GetComponent<GamePersonalStylistUIDressPanel>())
                .Set("m_PanelPrevButton", Button<TallenorUISelectableButton>(list, "Prev", TallenorUIButtonID.PersonalStylist_DressPrev))
                .Set("m_PanelNextButton", Button<TallenorUISelectableButton>(list, "NextPage", TallenorUIButtonID.PersonalStylist_DressNext));

            var evaluation = Ui.Child("Evaluation");
            var verdict = evaluation.Child("Verdict", typeof(TallenorTweenShowOrHide));
            evaluation.AddComponent<GamePersonalStylistUIEvaluationView>().Set("m_ShowOrHide", verdict.GetComponent<TallenorTweenShowOrHide>())
                .Set("m_LikeButton", Button<TallenorUINormalButton>(verdict, "Like")).Set("m_DislikeButton", Button<TallenorUINormalButton>(verdict, "Dislike"));
            // The verdict starts hidden and is expected to show only after a try-on.
            verdict.SetActive(false);
            root.SetActive(true);
        }

        public static Transform Find(string path)
        {
            return Ui.transform.Find(path);
        }

        public static void Click(Component button)
        {
            // The click goes straight to the button's pointer handler with an event that has no
            // event system.
            button.GetComponent<TallenorUINormalButton>().OnPointerClick(new PointerEventData(null));
        }

        public static void Click(string path)
        {
            Click(Find(path));
        }

        /// <summary>
        /// The item buttons of the page shown.
        /// </summary>
        public static GamePersonalStylistUIDressItem[] Items
        {
            // Only items under the panel are returned, so a scene with no pages, such as a locked
            // one, gives an empty array.
            get { return Find("Dress/Panel").GetComponentsInChildren<GamePersonalStylistUIDressItem>(); }
        }

        public static string[] Worn
        {
            // IDs of every dress item on the current role, in the order the dress lists them.
            get { return Role.Dress.GetAllDressItems().Select(m => m.ItemHolder.id).ToArray(); }
        }

        public static void Evaluate(bool like)
        {
            Click(like ? "Evaluation/Verdict/Like" : "Evaluation/Verdict/Dislike");
            // A dislike is given eight seconds of loop time, a like three.
            EngineLoop.Run(like ? 3f : 8f);
        }

        /// <summary>
        /// Tries an outfit on, likes it and goes on to the props.
        /// </summary>
        public static void ToProps()
        {
            TryOn();
            Evaluate(true);
            Click("Buttons/Next");
            EngineLoop.Run(3f);
        }

        public static void Pick(string itemId)
        {
            // Items are matched by object name, so an item's object is named by its item ID; First
            // throws when the page lacks that ID.
            Click(Items.First(item => item.name == itemId));
            EngineLoop.Run(2f);
        }

        /// <summary>
        /// Picks the first free item (of the category when given; the lever deals pages until one
        /// shows) and plays the try-on.
        /// </summary>
        public static string TryOn(string category = null)
        {
            GamePersonalStylistUIDressItem item;
            // A category such as "top" is matched as "_top_" inside the name; the loop pulls the
            // lever until an unlocked match appears on the page.
            while ((item = Items.FirstOrDefault(i => !i.IsLocked && (category == null || i.name.Contains("_" + category + "_")))) == null)
            {
                Click("Dress/Lever");
                EngineLoop.Run(1.5f);
            }
            Click(item);
            // Seven seconds let the try-on play before the caller checks what is worn.
            EngineLoop.Run(7f);
            return item.name;
        }
    }
}

/*
 * Builds the map scene as a prefab in code and registers it under "Map", so that entering the map
 * instantiates it; it also gives tests helpers to find, click and tap in that scene. Enter starts
 * the world, registers the enter-effect prefabs, optionally marks the guide over, and runs the
 * caller's before hook ahead of scene entry. It then steps twice and, unless told not to, runs 4.2
 * seconds of intro flight. Find resolves paths against the scene manager's transform, which is
 * looked up anew on each call. Build hands each component, through Set, the children it creates,
 * and ends by handing the scene manager its camera control, UI, role control, contest door and
 * guide panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenmeNia;

namespace Game.Tests
{
    /// <summary>
    /// What the map scene holds, built as a prefab and instantiated when the scene loads: the
    /// camera rig, the scene manager with its story, the role place, the contest door, the UI with
    /// the styling panels and buttons, and the idle hint under the UI camera.
    /// </summary>
    public static class MapScene
    {
        /// <summary>
        /// These are the four styling panels that Build creates, in creation order; tests also loop
        /// over this array to check that every panel is shown.
        /// </summary>
        public static readonly GameGLDStylingSceneType[] Panels =
        {
            GameGLDStylingSceneType.Makeup, GameGLDStylingSceneType.Hair, GameGLDStylingSceneType.Stylist, GameGLDStylingSceneType.Dressup,
        };

        /// <summary>
        /// Starts the game, sets up the guide (over unless the steps from the story on are
        /// wanted), enters the map (with what the build adds to it) and plays the intro flight.
        /// </summary>
        public static GameMapSceneManager Enter(bool guideOver = true, bool flight = true, Action before = null, Action<GameObject> build = null)
        {
            World.Start();
            World.Prefab("map_entereffect");
            World.Prefab("contest_entereffect");
            if (guideOver)
            {
                GuideData.SetGuideOver();
            }
            // The before hook runs after the world starts and the guide is set, but before the map
            // is entered, so the prefabs and state it sets are in place when the scene loads.
            before?.Invoke();
            // The builder runs when Map loads, and the build callback lets a test change the
            // prefab before it is instantiated.
            SceneManager.RegisterScene("Map", () =>
            {
                var scene = Build();
                build?.Invoke(scene);
                UnityEngine.Object.Instantiate(scene);
            });
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            // Two engine steps run before any flight time; tests that pass flight false check the
            // scene at this point, for example that touch is still off.
            EngineLoop.Step();
            EngineLoop.Step();
            if (flight)
            {
                // 4.2 seconds is the intro flight, after which IntroFlightEndsInPlay expects the
                // rig in place and touch enabled.
                EngineLoop.Run(4.2f);
            }
            return Manager;
        }

        public static GameMapSceneManager Manager
        {
            // The manager is looked up on each access rather than stored.
            get { return UnityEngine.Object.FindObjectOfType<GameMapSceneManager>(); }
        }

        public static Transform Find(string path)
        {
            // Paths are relative to the manager's root, for example "Canvas/UI/Top".
            // Transform.Find returns null for a missing path, which the tests use to assert that a
            // GuideManager is absent.
            return Manager.transform.Find(path);
        }

        public static T Find<T>(string path)
        {
            return Find(path).GetComponent<T>();
        }

        public static void Click(string path)
        {
            // The click goes straight to the button's pointer handler with an event for the
            // current event system; no raycast takes place.
            Find<TallenorUINormalButton>(path).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// A tap on the screen where the main camera shows the world position.
        /// </summary>
        public static void TapWorld(Vector3 world)
        {
            // The main camera (the rig's MainCamera, through its tag) turns the world point into a
            // screen point. The tap then hits whatever collider lies under it, such as the door
            // box or the role.
            World.Tap(Camera.main.WorldToScreenPoint(world));
        }

        private static GameObject Build()
        {
            var root = EngineLoop.NewPrefab("Map");
            var rig = root.Child("CameraRig");
            // The rig starts at (0, 2.07, 8.29), turned 180 degrees, and the intro test expects it
            // to end within 0.05 of (0, 1.41, 3.57).
            rig.transform.position = new Vector3(0f, 2.07f, 8.29f);
            rig.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var follow = rig.AddComponent<TallenorSceneObjectFollow>();
            var camera = rig.Child("MainCamera", typeof(Camera));
            // The MainCamera tag is what makes this camera Camera.main, which TapWorld and the
            // idle hint conversion rely on.
            camera.tag = "MainCamera";
            var cameraTarget = root.Child("CameraTarget");
            cameraTarget.transform.position = new Vector3(0f, 1f, 0f);
            var cameraControl = root.Child("CameraControl").AddComponent<GameMapCameraControl>()
                .Set("m_CameraFollow", follow)
                .Set("m_FollowTarget", cameraTarget.transform);

            var roleParent = root.Child("RoleParent");
            // The background mask gets a Standard material so that its colour alpha can be read;
            // the role test expects it active at alpha 0.75 while the role is in front.
            var mask = root.Child("BgMask", typeof(MeshRenderer), typeof(BoxCollider));
            mask.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var door = root.Child("ContestDoor");
            // With the door at x 1.2 and its collider raised by 1 and sized 0.6 by 1.6 by 0.2, the
            // box spans x 0.9 to 1.5 and y 0.2 to 1.8, which covers taps at (1.2, 1, 0).
            door.transform.position = new Vector3(1.2f, 0f, 0f);
            var doorCollider = door.Child("DoorCollider", typeof(BoxCollider));
            doorCollider.transform.localPosition = new Vector3(0f, 1f, 0f);
            doorCollider.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1.6f, 0.2f);
            var doorAnim = door.AddComponent<Animation>();
            // The intro test expects this door Animation to be playing once the flight has ended.
            doorAnim.clip = new AnimationClip(1f) { name = "door_open" };
            var contestButton = door.AddComponent<GameMapSceneContestButton>()
                .Set("m_TouchCollider", doorCollider.GetComponent<BoxCollider>())
                .Set("m_BreatheEffect", door.Child("Breathe").AddComponent<TallenorTweenScale>())
                .Set("m_HighlightEffectGo", door.Child("Highlight"));

            var canvas = root.Child("Canvas");
            canvas.AddComponent<Canvas>().worldCamera = TallenorMainController.UICamera;
            var ui = canvas.Child("UI");
            var manager = root.AddComponent<GameMapSceneManager>();
            // The UI control gets the StylingClose button and one transform for each edge group
            // (Top, Bottom, Right and Scale), which it moves in and out.
            var uiControl = ui.AddComponent<GameMapUIControl>()
                .Set("m_StylingCloseButtonShowOrHide", Button(ui, "StylingClose", TallenorUIButtonID.Map_StylingClose).AddComponent<TallenorTweenShowOrHide>())
                .Set("m_SceneManager", manager)
                .Set("m_TopTrans", new[] { ui.Child("Top").transform })
                .Set("m_BottomTrans", new[] { ui.Child("Bottom").transform })
                .Set("m_RightTrans", new[] { ui.Child("Right").transform })
                .Set("m_ScaleTrans", new[] { ui.Child("Scale").transform });
            // StylingClose starts inactive, and the role test expects it active once the role is
            // in front.
            ui.transform.Find("StylingClose").gameObject.SetActive(false);
            Button(ui, "Store", TallenorUIButtonID.Map_Store);
            Button(ui, "Ranking", TallenorUIButtonID.Map_Ranking);
            Button(ui, "HeartBar", TallenorUIButtonID.Map_HeartBar);
            var daily = ui.Child("DailyBonus", typeof(Image));
            daily.AddComponent<GameMapUIDailyBonusButton>().Set("m_ButtonID", TallenorUIButtonID.Map_DailyBonus).Set("m_BodyGo", daily.Child("Body"));
            var rank = ui.Child("Rank", typeof(Image));
            // Rank shares the Map_Ranking button id with the Ranking button.
            rank.AddComponent<GameMapUIRoleRankButton>().Set("m_ButtonID", TallenorUIButtonID.Map_Ranking)
                .Set("m_RankText", rank.Child("RankText", typeof(Text)).GetComponent<Text>())
                .Set("m_RankIndicatorImage", rank.Child("Indicator", typeof(Image)).GetComponent<Image>());
            var avatar = ui.Child("Avatar", typeof(RawImage));
            var bar = ui.Child("HeartBarBonus");
            // heart_fly is made as a separate prefab rather than under the scene root, and the
            // bonus bar is given it as the object it spawns for each flying heart.
            var heartFly = EngineLoop.NewPrefab("heart_fly");
            bar.AddComponent<GameMapUIStateBonusBar>()
                .Set("m_HeartImage", bar.Child("Heart", typeof(Image)).GetComponent<Image>())
                .Set("m_HeartText", bar.Child("HeartText", typeof(Text)).GetComponent<Text>())
                .Set("m_StateText", bar.Child("StateText", typeof(Text)).GetComponent<Text>())
                .Set("m_HeartFlyPrefab", heartFly)
                .Set("m_HeartExplosionEffect", bar.Child("Explosion").AddComponent<ParticleSystem>());
            foreach (var sceneType in Panels)
            {
                Panel(ui, sceneType);
            }

            var guidePanel = canvas.Child("GuidePanel");
            // The guide panel and both circles start inactive; the guide tests expect the dress or
            // contest circle active only at its own step.
            guidePanel.SetActive(false);
            var circleDress = guidePanel.Child("CircleDress");
            var circleContest = guidePanel.Child("CircleContest");
            circleDress.SetActive(false);
            circleContest.SetActive(false);

            // The Story child is created by the first Set argument, before the TalkItem calls
            // evaluate theirs, and it has to be: TalkItem finds Canvas/Story by path.
            var story = root.AddComponent<MapStoryControl>()
                .Set("m_StoryRoot", canvas.Child("Story").transform)
                .Set("m_RoleParent", root.Child("StoryRoleParent").transform)
                .Set("m_GuideTalkItem", TalkItem(canvas, "GuideTalk"))
                .Set("m_RoleTalkItem", TalkItem(canvas, "RoleTalk"));
            // Next has no button id, so it is told apart by the key map_story_next.
            Button(canvas.transform.Find("Story").gameObject, "Next", TallenorUIButtonID.None).GetComponent<TallenorUINormalButton>().Set("m_ButtonKey", "map_story_next");

            var idleCamera = root.Child("IdleCamera", typeof(Camera));
            idleCamera.GetComponent<Camera>().orthographic = true;
            // An orthographic size of half the screen height gives a view exactly Screen.height
            // units tall, so one world unit equals one pixel on this camera.
            idleCamera.GetComponent<Camera>().orthographicSize = Screen.height * 0.5f;
            idleCamera.transform.position = new Vector3(0f, 0f, -10f);
            // The single prompt position is the world point (0, 1, 0), which the idle test
            // converts from Camera.main to this camera to find where the hand should be.
            idleCamera.AddComponent<GameMapSceneIdleControl>()
                .Set("m_PromptPosDatas", new[] { new GameInCameraPosData(new Vector3(0f, 1f, 0f)) });

            // The manager is wired last, once every part it points at exists.
            manager.Set("m_CameraControl", cameraControl)
                .Set("m_UIControl", uiControl)
                .Set("m_RoleControl", roleParent.AddComponent<GameMapRoleControl>()
                    .Set("m_RoleParent", roleParent.transform)
                    .Set("m_AvatarImage", avatar.GetComponent<RawImage>())
                    .Set("m_BgMaskGo", mask))
                .Set("m_ContestButton", contestButton)
                .Set("m_ContestDoorAnim", doorAnim)
                .Set("m_GuidePanel", guidePanel)
                .Set("m_CloseButton", ui.transform.Find("StylingClose").gameObject)
                .Set("m_GuideCircleContest", circleContest)
                .Set("m_GuideCircleDress", circleDress);
            return root;
        }

        private static GameObject Button(GameObject parent, string name, TallenorUIButtonID id)
        {
            // Each button is an Image child carrying a normal button with its id.
            var button = parent.Child(name, typeof(Image));
            button.AddComponent<TallenorUINormalButton>().Set("m_ButtonID", id);
            return button;
        }

        /// <summary>
        /// A styling panel: its line, its icon (the scene button), title, message, highlight and
        /// lock, and under it the heart of each styling state the scene gives.
        /// </summary>
        private static void Panel(GameObject ui, GameGLDStylingSceneType sceneType)
        {
            // The panel name comes from the enum name, for example Panel_Makeup or Panel_Stylist,
            // and the tests build their paths the same way.
            var panel = ui.Child("Panel_" + sceneType);
            var icon = panel.Child("Icon", typeof(Image));
            icon.AddComponent<GameMapUIStylingSceneButton>();
            panel.AddComponent<GameMapUIStylingScenePanel>()
                .Set("m_SceneType", sceneType)
                .Set("m_LineGo", panel.Child("Line", typeof(Image)))
                .Set("m_IconGo", icon)
                .Set("m_TitleGo", panel.Child("Title", typeof(Image)))
                .Set("m_MessageGo", panel.Child("Message", typeof(Text)))
                .Set("m_HighlightGo", panel.Child("Highlight"))
                .Set("m_lockGo", panel.Child("Lock"));
            // Only Makeup, Hair and Dressup map to a styling state; Stylist falls to 0, returns
            // early and gets no heart.
            var state = sceneType == GameGLDStylingSceneType.Makeup ? GameGLDStylingStateType.Makeup
                : sceneType == GameGLDStylingSceneType.Hair ? GameGLDStylingStateType.HairStyle
                : sceneType == GameGLDStylingSceneType.Dressup ? GameGLDStylingStateType.Dressup : (GameGLDStylingStateType)0;
            if (state == 0)
            {
                return;
            }
            var heart = icon.Child("Heart");
            heart.AddComponent<GameMapUIStylingSceneButtonStateBonus>()
                .Set("m_StateType", state)
                .Set("m_HeartImage", heart.Child("HeartImage", typeof(Image)).GetComponent<Image>())
                .Set("m_HeartFullSprite", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero))
                .Set("m_StateText", heart.Child("Text", typeof(Text)).GetComponent<Text>())
                .Set("m_FlyPoint", heart.Child("FlyPoint").transform);
        }

        private static MapStoryItem TalkItem(GameObject canvas, string name)
        {
            // Canvas/Story must already exist. Each item gets a Text child for its line and a
            // TapHint child, which the story test expects active once the role has waited.
            var item = canvas.transform.Find("Story").gameObject.Child(name);
            return item.AddComponent<MapStoryItem>()
                .Set("m_Text", item.Child("Text", typeof(Text)).GetComponent<Text>())
                .Set("m_Guide", item.Child("TapHint"));
        }
    }
}

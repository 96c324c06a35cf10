/*
 * Builds a hair salon scene out of generated objects, registers it with the world, and gives
 * helpers that find its parts and drive it by signals, taps and drags. Enter starts the world,
 * blocks popups, calls Register, enters the salon and runs the loop. Register must come before
 * entering: it adds the prefabs and textures the salon loads and the scene factory, which
 * instantiates a fresh copy of Build's root on each load. Build wires each component by passing
 * field names to Set. The lookups use FindObjectOfType, so they return whichever live, active
 * instance the loaded scene holds.
 */
using System.Linq;
using System.Reflection;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenmeNia;

namespace Game.Tests
{
    /// <summary>
    /// The salon scene (a prefab instantiated on load) and the prefabs and textures it loads; hair
    /// models are 2x2 quads at the role, in front of the main camera.
    /// </summary>
    public static class HairScene
    {
        /// <summary>
        /// World.Start and the popup lock come before Register so the prefabs go into a running
        /// world. Register comes before EnterScene so the salon prefabs and scene factory exist
        /// when the scene loads. The 1.1 run after entering gives the scene's start-up time before
        /// a caller inspects it.
        /// </summary>
        public static void Enter(bool buy = true)
        {
            World.Start();
            World.SceneLockPopup();
            Register(buy);
            TallenorMainController.EnterScene(TallenorSceneID.Hairsalon);
            EngineLoop.Run(1.1f);
        }

        /// <summary>
        /// Registers the salon scene, bought unless told otherwise, and what it loads.
        /// </summary>
        public static void Register(bool buy = true)
        {
            // With buy false the HairSalon product is not marked purchased, so the salon keeps
            // whatever state the billing service reports.
            if (buy)
            {
                ((BillingService)World.Get<IBillingService>()).TestSetPurchased("HairSalon");
            }
            World.Prefab("hairParticle", p => p.AddComponent<ParticleSystem>());
            World.Prefab("hair/blow_hair", Blow);
            // The water prefab puts Blow's animation on a Water child rather than on the root,
            // then adds a hide control whose fields s16 to s25 each point at a skinned mesh of the
            // same name.
            World.Prefab("hair/blow_water", p =>
            {
                var water = p.Child("Water");
                Blow(water);
                var hide = water.AddComponent<HairSalonDyeWaterHideControl>();
                // The inclusive bounds give ten meshes, s16 through s25.
                for (int i = 16; i <= 25; i++)
                {
                    var mesh = water.Add<SkinnedMeshRenderer>("s" + i);
                    // Each mesh gets its own new Standard material rather than one shared
                    // instance.
                    mesh.sharedMaterial = new Material(Shader.Find("Standard"));
                    hide.Set("s" + i, mesh);
                }
            });
            World.Prefab("hair/drop_water", p =>
            {
                var img = p.Add<Image>("Drop");
                // The RectTransform lookup cannot come back empty, because a UI Image requires a
                // RectTransform on its object.
                p.AddComponent<HairSalonDropWaterControl>().Set("img", img).Set("imgRect", img.GetComponent<RectTransform>());
            });
            World.Prefab("hair_button_dress", p => p.AddComponent<TallenorUINormalButton>());
            World.Prefab("hair_button_color", p => p.AddComponent<TallenorUINormalButton>());
            // Each i from 1 to 8 registers a quad prefab named like Dress/girl_hair_003_001, a
            // 16x16 brown role texture and a 128x128 grey dress texture under matching names.
            for (int i = 1; i <= 8; i++)
            {
                World.Prefab("Dress/girl_hair_00" + i + "_001", Quad);
                Resources.Register("role/hair/common/textures/girl_hair_00" + i, Solid(new Color32(160, 100, 60, 255)));
                Resources.Register("Dress/Textures/girl_hair_00" + i + "_001", Solid(new Color32(128, 128, 128, 255), 128));
            }
            Resources.Register("test/hair_brush_01", Texture2D.whiteTexture);
            // The lambda calls Build on every load, so each entry gets a newly built and
            // instantiated hierarchy.
            SceneManager.RegisterScene("Hairsalon", () => Object.Instantiate(Build()));
        }

        /// <summary>
        /// Returns null when no active object of the type exists; inactive objects are never found.
        /// </summary>
        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static HairSalonRoleControl Role
        {
            get { return Find<HairSalonRoleControl>(); }
        }

        public static HairsalonWaterItem[] Items
        {
            get { return Object.FindObjectsOfType<HairsalonWaterItem>(); }
        }

        /// <summary>
        /// The path is relative to the object holding the scene manager, which is Manager in Build,
        /// so "Panel" or "AllItem/Shampoo" resolve. With no manager loaded, Find returns null and
        /// reading transform throws.
        /// </summary>
        public static Transform Get(string path)
        {
            return Find<GameHairSalonScenceManager>().transform.Find(path);
        }

        public static void Next(HairsalonCategory finished)
        {
            // Dispatches the signal that the given step is finished, then runs 1.1 so the scene
            // can move on to the next step.
            World.Get<HairSalonToNextStepSignal>().Dispatch(finished);
            EngineLoop.Run(1.1f);
        }

        /// <summary>
        /// Finishes Shampoo, Shower and Direr in that order, then looks up the UI control. That
        /// control sits on Panel, which Build leaves inactive, so the lookup returns null unless
        /// the three steps have activated the panel.
        /// </summary>
        public static HairSalonUIControl ShowPanel()
        {
            Next(HairsalonCategory.Shampoo);
            Next(HairsalonCategory.Shower);
            Next(HairsalonCategory.Direr);
            return Find<HairSalonUIControl>();
        }

        public static void Tap(Transform button)
        {
            // Calls the click handler directly with an event that has no event system, skipping
            // raycasts, then runs one step so the click's effects can run.
            button.GetComponent<TallenorUINormalButton>().OnPointerClick(new PointerEventData(null));
            EngineLoop.Step();
        }

        /// <summary>
        /// Drags the tool over each target in turn for the seconds, then lets go.
        /// </summary>
        public static void Drag(TallenorUIDragButton tool, float seconds, params Transform[] targets)
        {
            // Each target gets round(seconds * 30) drag events, each aimed at the target's screen
            // point and followed by one step. For example, 0.5 seconds over two targets gives 15 +
            // 15 = 30 steps. With no targets, the drag begins and ends with no movement.
            tool.OnBeginDrag(new PointerEventData(null));
            foreach (var target in targets)
            {
                for (int i = 0; i < Mathf.RoundToInt(seconds * 30f); i++)
                {
                    tool.OnDrag(new PointerEventData(null) { position = World.ScreenOf(target) });
                    EngineLoop.Step();
                }
            }
            tool.OnEndDrag(null);
        }

        public static object Read(this object target, string field)
        {
            // Finds public or non-public instance fields by name on the runtime type. A name that
            // matches no field gives a null FieldInfo, and the GetValue call then throws.
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static Texture2D Solid(Color32 color, int size = 16)
        {
            var texture = new Texture2D(size, size);
            // Fills all size * size pixels with one colour, for example 256 pixels at the default
            // size of 16.
            texture.SetPixels32(Enumerable.Repeat(color, size * size).ToArray());
            return texture;
        }

        private static void Quad(GameObject hair)
        {
            // The quad spans -1 to 1 in x and y at z 0, with UV (0,0) at the lower left. The two
            // triangles are wound clockwise as seen from negative z, which is Unity's front face,
            // so the quad faces the main camera that Build places at z -5.
            hair.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
                triangles = new[] { 0, 2, 1, 0, 3, 2 },
            };
        }

        private static void Blow(GameObject model)
        {
            // The Animation component is added with the blow_start, blow_loop and blow_end clips
            // before the move control is attached, so both already exist when the control is
            // added.
            var animation = model.AddComponent<Animation>();
            foreach (var clip in new[] { "blow_start", "blow_loop", "blow_end" })
            {
                animation.AddClip(new AnimationClip(0.5f), clip);
            }
            model.AddComponent<HairMoveAnimationControl>();
        }

        /// <summary>
        /// Sets the local position, not the world position, and returns the same object so calls
        /// can chain. z defaults to 0.
        /// </summary>
        private static GameObject At(this GameObject go, float x, float y, float z = 0f)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        private static T Add<T>(this GameObject parent, string name) where T : Component
        {
            // Creates a named child carrying a component of type T and returns that component
            // instead of the child object.
            return parent.Child(name, typeof(T)).GetComponent<T>();
        }

        private static TallenorUINormalButton Tab(GameObject panel, string name)
        {
            return panel.Child(name, typeof(Image), typeof(TallenorUINormalButton)).GetComponent<TallenorUINormalButton>();
        }

        private static T Tool<T>(GameObject parent, string name) where T : HairSalonBaseItem
        {
            // Every tool starts at local (300, -200). Its Trigger is its own RectTransform, which
            // is present because of the Image.
            var tool = parent.Child(name, typeof(Image)).At(300f, -200f).AddComponent<T>();
            tool.Trigger = tool.GetComponent<RectTransform>();
            return tool;
        }

        private static GameObject Build()
        {
            var root = EngineLoop.NewPrefab("Hairsalon");
            // The main camera sits at z -5, in front of the hair quads at z 0.
            root.Child("MainCamera", typeof(Camera)).At(0f, 0f, -5f).tag = "MainCamera";
            var ui = root.Add<Camera>("Camera_UI");
            ui.tag = "UICamera";
            ui.orthographic = true;
            // An orthographic size is half the view's height in world units, so half the screen
            // height gives one unit per pixel. For example, a 768-pixel screen gives a size of
            // 384.
            ui.orthographicSize = Screen.height * 0.5f;
            ui.gameObject.At(0f, 0f, -10f);

            var manager = root.Child("Manager");
            // The role control, paint control and scene manager share the Manager object. The role
            // control's m_HairRoot is a HairRoot child of Manager.
            var role = manager.AddComponent<HairSalonRoleControl>().Set("m_HairRoot", manager.Child("HairRoot").transform);
            var paint = manager.AddComponent<HairPaintColorControl>();
            var back = manager.Add<Image>("Back");
            manager.AddComponent<GameHairSalonScenceManager>().Set("m_MirCam", root.Add<Camera>("Mirror")).Set("m_MirImage", manager.Add<RawImage>("MirImage")).Set("m_BackButton", back);
            back.gameObject.AddComponent<TallenorUINormalButton>().Set("m_ButtonID", TallenorUIButtonID.Common_Back);
            manager.Add<TallenorUINormalButton>("Complete").Set("m_ButtonID", TallenorUIButtonID.Common_Complete);

            var water = manager.Add<HairsalonWaterControl>("Water");
            // Items 1 to 3 are placed at x = -300 + 150 * i, that is -150, 0 and 150, all at y
            // 200. Their index values are 1-based.
            for (int i = 1; i <= 3; i++)
            {
                var item = water.gameObject.Child("Item" + i).At(-300f + 150f * i, 200f).AddComponent<HairsalonWaterItem>();
                item.m_pao = item.gameObject.Add<Image>("Pao");
                item.m_water = item.gameObject.Add<Image>("Water");
                item.index = i;
            }
            // Only ShampooStart gets a position, (300, -100). The other three guide anchors stay
            // at Manager's origin.
            var guide = manager.Add<HairsalonGuideControl>("Guide").Set("m_Guide", manager.Add<CCGuideManager>("Hint"))
                .Set("ShampooStart", manager.Child("ShampooStart").At(300f, -100f).transform).Set("GuideEnd", manager.Child("GuideEnd").transform)
                .Set("ShowerStart", manager.Child("ShowerStart").transform).Set("DirerEnd", manager.Child("DirerEnd").transform);

            var panel = manager.Child("Panel");
            var hand = panel.Add<HairPaintGuide>("PaintGuide");
            // Four path points are created under the paint guide at x 0, 100, 200 and 300.
            var path = Enumerable.Range(0, 4).Select(i => hand.gameObject.Child("Path" + i).At(100f * i, 0f).transform).ToArray();
            hand.Set("m_MoveHand", hand.gameObject.Child("Hand")).Set("time", 0.5f).Set("m_PathTrans", path);
            var control = panel.AddComponent<HairSalonUIControl>().Set("m_RoleControl", role).Set("m_PaintControl", paint).Set("m_PaintGuide", hand)
                .Set("m_Grid", panel.Add<GridLayoutGroup>("Grid"))
                .Set("m_DressTab", Tab(panel, "DressTab")).Set("m_ColorTab", Tab(panel, "ColorTab"));
            // The panel starts hidden, which is why ShowPanel's lookup depends on the steps making
            // it active.
            panel.SetActive(false);

            var all = manager.Child("AllItem");
            var groups = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Groups 0 to 2 take the categories whose enum values are 1, 2 and 3, named by
                // their ToString, and only groups[0] starts active. The shampoo, shower and direr
                // tools below go into the groups in that order.
                groups[i] = all.Child(((HairsalonCategory)(i + 1)).ToString());
                groups[i].AddComponent<HairsalonCategoryTag>().category = (HairsalonCategory)(i + 1);
                groups[i].SetActive(i == 0);
            }
            var shampoo = Tool<HairSalonShampooView>(groups[0], "Tool").Set("m_WaterControl", water);
            shampoo.Set("m_MovePos", shampoo.gameObject.Child("MovePos").At(10f, 10f).transform).Set("m_MoveRoot", shampoo.gameObject.Child("Root").transform);
            var shower = Tool<HairSalonShowerView>(groups[1], "Tool").Set("m_WaterControl", water).Set("m_SplashPar", groups[1].Add<ParticleSystem>("Splash"));
            shower.Set("m_BaseImg", shower.GetComponent<Image>()).moveTarget = groups[1].Add<RectTransform>("Spray");
            var direr = Tool<HairSalonDirerView>(groups[2], "Tool").Set("m_WaterControl", water);
            direr.Set("baseImg", direr.GetComponent<Image>()).moveTarget = groups[2].Add<RectTransform>("Blower");
            // The comb's drag area is a box collider at (0, 200), 300 by 200 by 10, under Manager.
            // The comb itself hangs directly under AllItem, outside the three category groups.
            var area = manager.Add<BoxCollider>("CombArea");
            area.gameObject.At(0f, 200f);
            area.size = new Vector3(300f, 200f, 10f);
            Tool<HairSalonCombView>(all, "Comb").Set("m_Collider", area).Set("m_IconTrans", all.Child("Icon").transform)
                .Set("m_NormalStateTrans", all.Child("Normal").transform).Set("m_DragStateTrans", all.Child("DragState").At(5f, 5f).transform);
            // The all-item view links the mask, the role control, the guide control and the
            // right-hand UI control made above.
            all.AddComponent<HairSalonAllItemView>().Set("m_Mask", all.Child("Mask")).Set("m_RoleControl", role).Set("m_GuideControl", guide).m_RightUIControl = control;
            return root;
        }
    }
}

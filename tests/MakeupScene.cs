/*
 * Sets up a makeup scene for tests. The constructor starts the world, clears a static field on the
 * makeup role data, sets the test group, and registers brush and mask art, the category, item and
 * clear-button prefabs, and the scene builder. It then gives the role's head a UV-mapped quad,
 * hooks animation playback into Played and enters the scene. Build runs during that entry and
 * fills Categories, Items, Markers and Guide, so those fields are set only once the constructor
 * returns. Static helpers turn head UVs into world points, drag buttons over the face and read
 * head texels; instance helpers find and tap buttons and check guide hands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenmeNia;

namespace Game.Tests
{
    /// <summary>
    /// The makeup scene (manager, paint control, UI, canvas and guide on one object, the camera, a
    /// cheek clear area) and its prefabs; the role's head is a quad facing the camera, UV across it.
    /// </summary>
    public class MakeupScene
    {
        /// <summary>
        /// The colour Build fills the 128x128 head main texture with. Tests compare untouched and
        /// cleared texels against it.
        /// </summary>
        public static readonly Color32 Skin = new Color32(200, 150, 120, 255);
        public GameObject Categories, Items, Markers;
        public CCGuideManager Guide;
        /// <summary>
        /// Each animation name the role plays, in order, appended by the hook set in the
        /// constructor.
        /// </summary>
        public readonly List<string> Played = new List<string>();

        public static TallenorRoleEntity Role
        {
            get { return World.Get<TallenorRoleControl>().CurRole; }
        }

        /// <summary>
        /// Reading material rather than sharedMaterial gives the renderer's own material instance
        /// in Unity.
        /// </summary>
        public static Material Mat(TallenorRoleRendererID id)
        {
            return Role.Body.GetRenderer(id).material;
        }

        public static Texture2D Fill(int size, Color32 color)
        {
            var texture = new Texture2D(size, size);
            texture.SetPixels32(Enumerable.Repeat(color, size * size).ToArray());
            return texture;
        }

        public MakeupScene(GPType group = GPType.Normal)
        {
            World.Start();
            // Sets the private static _this field of MakeupRoleData to null, so data held there
            // from an earlier scene in the same process does not carry into this one.
            typeof(MakeupRoleData).GetField("_this", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            World.Get<TallenorGlobalRecordModel>().CurGPType = group;
            // The brush and the three masks all get the same 8x8 white texture.
            foreach (var art in new[] { "brush/brush", "mask/cheek_mask", "mask/Eyeshadow_mask", "mask/Eyeline_mask" })
            {
                Resources.Register(art, Fill(8, new Color32(255, 255, 255, 255)));
            }
            World.Prefab("prefabs/Makeup_Category", p => LockControl(p.AddComponent<MakeupCategoryButton>()
                .Set("m_CategoryIcon", p.Child("Icon", typeof(Image)).GetComponent<Image>())
                .Set("m_CategoryBG", p.Child("BG", typeof(Image)).GetComponent<Image>())));
            foreach (var item in new[] { "Cheek", "EyeShadow", "EyeLine", "Eyebrow" })
            {
                // Each item prefab gets a one-element icon array, a Select marker and a Tip as its
                // paint point. It uses its own transform as both the move and normal transform,
                // and it drags horizontally by default.
                World.Prefab("prefabs/Makeup_Item_" + item, p => LockControl(p.AddComponent<MakeupItemButton>()
                    .Set("m_Icons", new[] { p.Child("Icon", typeof(Image)).GetComponent<Image>() })
                    .Set("m_Selected", p.Child("Select")).Set("m_PaintTrans", p.Child("Tip").transform)
                    .Set("m_MoveTrans", p.transform).Set("m_NormalTrans", p.transform).Set("m_DragBrush", p.Child("Brush").transform)
                    .Set("m_DefaultDragType", TallenorScrollDragButton.DragType.Horizontal)));
            }
            World.Prefab("prefabs/makeup_item_clear", p => p.AddComponent<MakeupClearButton>().Set("m_DefaultDragType", TallenorScrollDragButton.DragType.Horizontal));
            // Build is an instance method, so loading the scene fills this object's fields.
            SceneManager.RegisterScene("Makeup", Build);

            // The vertices come from Face and the UVs are the same corners, so a point Face(u, v)
            // on the quad carries texture coordinate (u, v). Drag relies on this to aim at texels.
            Role.Body.GetRenderer(TallenorRoleRendererID.Head).sharedMesh = new Mesh
            {
                vertices = new[] { Face(0f, 0f), Face(1f, 0f), Face(1f, 1f), Face(0f, 1f) },
                uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
            // The glasses child exists so entering can hide it; the first test expects it
            // inactive.
            Role.gameObject.Child("glasses", typeof(SkinnedMeshRenderer));
            Role.Animation.m_OnPlayAnimation = data => Played.Add(data.AnimName);
            TallenorMainController.EnterScene(TallenorSceneID.Makeup);
            EngineLoop.Run(1.5f);
        }

        /// <summary>
        /// Builds the lock-state block under a button: a State child with a Price label holding a
        /// Text, and Lock and Free labels. Price is fetched with Find after being created together
        /// with its Text.
        /// </summary>
        private static void LockControl(Component button)
        {
            var control = button.gameObject.Child("State");
            control.Child("Price").Child("Text", typeof(Text));
            control.AddComponent<GameButtonStateControl>().Set("PriceLabel", control.transform.Find("Price").gameObject)
                .Set("LockLabel", control.Child("Lock")).Set("GetFreeLabel", control.Child("Free")).Set("m_GoldTrans", control.transform);
        }

        /// <summary>
        /// Every spot is named "Spot" and placed at world (0, y, 0), so spots can be told apart
        /// only through the references the guide control receives.
        /// </summary>
        private static Transform Spot(GameObject parent, float y)
        {
            var spot = parent.Child("Spot").transform;
            spot.position = new Vector3(0f, y, 0f);
            return spot;
        }

        private void Build()
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            // The camera is turned 180 degrees about y, so it looks toward negative z, back at the
            // role's face. Its height of 1.57 is the centre of the head quad.
            camera.transform.position = new Vector3(-0.06f, 1.57f, 0.81f);
            camera.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            var area = new GameObject("CheekArea", typeof(BoxCollider));
            area.AddComponent<MakeupClearColliderTag>().Set("tag", MakeupClearTag.Cheek);
            area.transform.position = new Vector3(-0.05f, 1.55f, 0.12f);
            // The cheek clear area is a 4 cm box tagged Cheek, placed just in front of the cheek
            // region.
            area.GetComponent<BoxCollider>().size = new Vector3(0.04f, 0.04f, 0.01f);

            var manager = new GameObject("Makeup");
            var canvas = World.Canvas();
            canvas.transform.SetParent(manager.transform, false);
            var uiArea = canvas.Child("UIArea", typeof(BoxCollider));
            uiArea.transform.localPosition = new Vector3(400f, 0f, 0f);
            // The UI area is a 200 by 768 collider at local x 400 on the canvas. Touches that
            // start over it are kept from turning the role.
            uiArea.GetComponent<BoxCollider>().size = new Vector3(200f, 768f, 10f);
            var effect = manager.Child("Effect").AddComponent<MakeupEffectControl>().Set("m_Particle", manager.Child("Particle", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
            var guide = manager.Child("Guide");
            Guide = CCGuideManager.Create(guide.transform);
            Markers = guide.Child("Markers");
            var far = Spot(guide, 100f);
            // All four far positions are the same spot at y 100. The named spots sit at heights
            // 150, 120, -50, 30, 60 and 0.
            var control = guide.AddComponent<MakeupGuideControl>().Set("m_GuideManager", Guide).Set("m_FarPos", new[] { far, far, far, far })
                .Set("m_EyeBrowPos", Spot(guide, 150f)).Set("m_EyePos", Spot(guide, 120f)).Set("m_LipPos", Spot(guide, -50f))
                .Set("m_CheekPos", Spot(guide, 30f)).Set("m_PaintPos", Spot(guide, 60f));
            control.AbsPos = Spot(guide, 0f);
            foreach (var marker in new[] { "m_EyeColor", "m_EyeShadow", "m_EyeLine", "m_EyeBrow", "m_EyeLash", "m_Lip", "m_Cheek", "m_PattingDown", "m_PattingUp" })
            {
                control.Set(marker, Markers.Child(marker));
                // Each of the nine markers is created and then deactivated, so every hint starts
                // hidden.
                Markers.transform.Find(marker).gameObject.SetActive(false);
            }

            // Both scrolls are built by Scroll, and their out parameters put the category and item
            // grids into Categories and Items.
            var ui = manager.AddComponent<GameMakeupUIControl>().Set("m_CategoryScroll", Scroll(canvas, out Categories)).Set("m_ItemScroll", Scroll(canvas, out Items));
            ui.Set("m_MakeupControl", manager.AddComponent<MakeupNewControl>().Set("m_EffectControl", effect).Set("m_UIControl", ui));
            // The head starts with a Skin main texture at 128x128, transparent 64x64 detail and
            // UV2 layers, and a black 32x32 eyelash texture.
            manager.AddComponent<GameMakeupFaceAndEyeSceneManage>().Set("m_EffectControl", effect).Set("m_Controller", control)
                .Set("m_UICollider", uiArea.GetComponent<BoxCollider>()).Set("m_BackButtonImage", canvas.Child("Back", typeof(Image)).GetComponent<Image>())
                .Set("m_HeadTexture", Fill(128, Skin)).Set("m_HeadDetailLayer", Fill(64, default(Color32)))
                .Set("m_HeadUV2", Fill(64, default(Color32))).Set("m_EyelashTexture", Fill(32, new Color32(0, 0, 0, 255)));
        }

        private static TallenorScrollControl Scroll(GameObject canvas, out GameObject grid)
        {
            var scroll = canvas.Child("Scroll", typeof(ScrollRect));
            grid = scroll.Child("Grid", typeof(GridLayoutGroup));
            // The ScrollRect's content is the grid, so the items laid out in the grid are what
            // scrolls.
            scroll.GetComponent<ScrollRect>().content = grid.GetComponent<RectTransform>();
            return scroll.AddComponent<TallenorScrollControl>().Set("m_ScrollRect", scroll.GetComponent<ScrollRect>())
                .Set("m_GridGroup", grid.GetComponent<GridLayoutGroup>());
        }

        public T Item<T>(string name)
        {
            // Throws if no child of the item grid has that name.
            return Items.transform.Find(name).GetComponent<T>();
        }

        public void Tap(GameObject grid, string name)
        {
            grid.transform.Find(name).GetComponent<TallenorUINormalButton>().OnPointerClick(new PointerEventData(null));
            // Unlike a single step, a tap here runs 1 so any rebuilt list or camera turn can
            // finish.
            EngineLoop.Run(1f);
        }

        /// <summary>
        /// A point on the head quad at a UV, in the role's space.
        /// </summary>
        public static Vector3 Face(float u, float v)
        {
            // Maps u and v from 0 to 1 onto local x -0.1 to 0.1 and y 1.47 to 1.67 at z 0.1, then
            // into world space. For example, (0.5, 0.5) gives local (0, 1.57, 0.1).
            return Role.transform.TransformPoint(new Vector3(u * 0.2f - 0.1f, 1.47f + v * 0.2f, 0.1f));
        }

        /// <summary>
        /// Drags the button out of the list, waits for the turn and zoom, moves it over the face at
        /// the UVs (the mouse follows) and lets go.
        /// </summary>
        public static void Drag(TallenorUIDragButton button, params Vector2[] uvs)
        {
            // The rightward delta starts the drag, and the 1.5 run allows the role's turn and
            // zoom. Each UV moves the mouse and sends a drag event at the same screen point,
            // followed by one step. A UV outside 0 to 1, such as (5, 0.5), lands off the head.
            button.OnBeginDrag(new PointerEventData(null) { delta = Vector2.right });
            EngineLoop.Run(1.5f);
            foreach (var uv in uvs)
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(Face(uv.x, uv.y));
                button.OnDrag(new PointerEventData(null) { position = Input.mousePosition });
                EngineLoop.Step();
            }
            button.OnEndDrag(null);
            EngineLoop.Run(0.5f);
        }

        public void Paint(string item, params Vector2[] uvs)
        {
            Drag(Item<MakeupItemButton>(item), uvs);
        }

        public bool Shown(string hand)
        {
            // Only direct children of the guide are checked, by exact name and by their own active
            // flag.
            return Guide.transform.Cast<Transform>().Any(child => child.name == hand && child.gameObject.activeSelf);
        }

        public static Color32 Pixel(string slot, float u, float v)
        {
            var texture = (Texture2D)Mat(TallenorRoleRendererID.Head).GetTexture(slot);
            // The texel index is the product truncated toward zero. For example, u = 0.5 on a
            // 128-wide texture reads column 64, and 0.45 on a 64-wide layer reads column 28.
            return texture.GetPixel((int)(u * texture.width), (int)(v * texture.height));
        }
    }
}

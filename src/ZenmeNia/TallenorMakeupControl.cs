using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Puts the current item on the role: a paint kit over the target texture for painted
    /// categories, or the texture itself for swapped ones.
    /// </summary>
    public class TallenorMakeupExecutor
    {
        public TallenorMakeupPaintKit Kit;
        public int CanvasLayer;
        public Collider Collider;
        public Material Target;
        public string TexturePath;

        /// <summary>
        /// Applies the whole item at once: fills the canvas layer with the pattern through the mask,
        /// or swaps the texture in.
        /// </summary>
        public void PaintDirectly()
        {
            if (Kit == null)
            {
                Target.mainTexture = Resources.Load<Texture2D>(TexturePath);
                return;
            }
            Kit.SetCurrentCanvasLayer(CanvasLayer);
            Kit.Fill();
        }
    }

    /// <summary>
    /// Paints makeup on the role's face: a ray from the brush tip to the face mesh gives the UV
    /// where the item's texture is painted into the category's texture layer.
    /// </summary>
    public class TallenorMakeupControl : GameView
    {
        [Inject]
        public ITallenorMakeupData makeupData { get; set; }

        [Inject]
        public TallenorMakeupPaintSignal paintSignal { get; set; }

        [Inject]
        public TallenorMakeupPaintEndSignal paintEndSignal { get; set; }

        [Inject]
        public MakeupClearSignal clearSignal { get; set; }

        protected TallenorMakeupExecutor m_CurrControlExecutor;
        protected TallenorMakeupCategoryData m_CurrCategoryData;
        protected TallenorMakeupItemData m_CurrItemData;

        private TallenorRoleBody m_Body;
        private readonly Dictionary<TallenorMakeupPaintLayer, TallenorMakeupPaintKit> m_Kits = new Dictionary<TallenorMakeupPaintLayer, TallenorMakeupPaintKit>();
        private MeshCollider m_HeadCollider, m_EyelashCollider;
        private bool m_StrokePainted;

        protected override void AddListeners()
        {
            base.AddListeners();
            paintSignal.AddListener(OnPaint);
            paintEndSignal.AddListener(OnPaintEnd);
            clearSignal.AddListener(OnClear);
        }

        protected override void RemoveListeners()
        {
            paintSignal.RemoveListener(OnPaint);
            paintEndSignal.RemoveListener(OnPaintEnd);
            clearSignal.RemoveListener(OnClear);
            base.RemoveListeners();
        }

        /// <summary>
        /// One kit per painted texture layer over the role's current textures, and mesh colliders
        /// on the head and eyelash for the UV hits.
        /// </summary>
        public void Init(TallenorRoleBody body)
        {
            Clear();
            m_Body = body;
            foreach (TallenorMakeupPaintLayer layer in new[] { TallenorMakeupPaintLayer.Head, TallenorMakeupPaintLayer.Head_Layer1, TallenorMakeupPaintLayer.Head_Layer2, TallenorMakeupPaintLayer.EyeLash })
            {
                m_Kits[layer] = new TallenorMakeupPaintKit(GetRenderer(layer).material, makeupData.GetMaterialProperty(layer));
            }
            m_HeadCollider = AddCollider(body.GetRenderer(TallenorRoleRendererID.Head));
            m_EyelashCollider = AddCollider(body.GetRenderer(TallenorRoleRendererID.Eyelash));
        }

        private static MeshCollider AddCollider(SkinnedMeshRenderer meshRenderer)
        {
            MeshCollider meshCollider = meshRenderer.gameObject.AddComponent<MeshCollider>();
            meshCollider.sharedMesh = meshRenderer.sharedMesh;
            return meshCollider;
        }

        /// <summary>
        /// Lets go of the kits and colliders; the painted look stays on the role.
        /// </summary>
        public void Clear()
        {
            Destroy(m_HeadCollider);
            Destroy(m_EyelashCollider);
            m_Kits.Clear();
            m_CurrControlExecutor = null;
        }

        /// <summary>
        /// Readies the category's kit (canvas layer, brush, mask) or texture swap.
        /// </summary>
        public void SetCategoryData(TallenorMakeupCategoryData data)
        {
            m_CurrCategoryData = data;
            m_CurrControlExecutor = new TallenorMakeupExecutor { Target = GetRenderer(data.PaintLayer).material };
            var paint = data.PaintData as TallenorMakeupCategoryPaintData_PaintTexture;
            if (paint != null)
            {
                TallenorMakeupPaintKit kit = m_Kits[data.PaintLayer];
                kit.SetCurrentCanvasLayer(paint.paintLayerId);
                kit.CurrentBrush = new TallenorMakeupBrush(Resources.Load<Texture2D>(paint.paintBrushPath)) { Size = paint.BrushSize, PointMaxSpacing = paint.BrushSize / 2 };
                kit.CurrentPaintMask = string.IsNullOrEmpty(paint.paintMaskPath) ? null : new TallenorMakeupMask(Resources.Load<Texture2D>(paint.paintMaskPath));
                m_CurrControlExecutor.Kit = kit;
                m_CurrControlExecutor.CanvasLayer = paint.paintLayerId;
                m_CurrControlExecutor.Collider = data.PaintLayer == TallenorMakeupPaintLayer.EyeLash ? m_EyelashCollider : m_HeadCollider;
            }
        }

        /// <summary>
        /// The item's texture becomes the pattern the brush reveals, or the texture to swap in.
        /// </summary>
        protected void SetItemData(TallenorMakeupItemData data)
        {
            m_CurrItemData = data;
            if (m_CurrControlExecutor == null)
            {
                return;
            }
            m_CurrControlExecutor.TexturePath = data.m_TexturePath;
            if (m_CurrControlExecutor.Kit != null)
            {
                m_CurrControlExecutor.Kit.CurrentPattern = new TallenorMakeupPattern(Resources.Load<Texture2D>(data.m_TexturePath), TallenorMakeupPattern.FillMode.CanvasArea);
            }
        }

        /// <summary>
        /// The first stamp of a stroke on the face.
        /// </summary>
        public virtual void PlayPaintEffect()
        {
            m_StrokePainted = true;
        }

        /// <summary>
        /// The item is on the face; a new stroke starts unpainted.
        /// </summary>
        public virtual void PlayPaintEndEffect()
        {
            m_StrokePainted = false;
        }

        /// <summary>
        /// The role looks pleased with the new makeup.
        /// </summary>
        protected virtual void PlayFaceEffect()
        {
            m_Body.GetComponentInParent<TallenorRoleEntity>().Animation.Play(FaceActionName.face_happylook);
        }

        /// <summary>
        /// Empties the category's canvas layer, or puts its first texture back.
        /// </summary>
        protected virtual void OnClear(TallenorMakeupCategory category)
        {
            TallenorMakeupCategoryData data = makeupData.GetCategoryData(category);
            var paint = data.PaintData as TallenorMakeupCategoryPaintData_PaintTexture;
            if (paint != null)
            {
                m_Kits[data.PaintLayer].ClearLayer(paint.paintLayerId);
                return;
            }
            GetRenderer(data.PaintLayer).material.mainTexture = Resources.Load<Texture2D>(makeupData.GetItemList(category)[0].m_TexturePath);
        }

        private void OnPaint(Vector2 screenPos, TallenorMakeupCategory category)
        {
            if (m_CurrControlExecutor == null || m_CurrControlExecutor.Kit == null || m_CurrCategoryData.Category != category || m_CurrItemData == null)
            {
                return;
            }
            RaycastHit hit;
            if (!m_CurrControlExecutor.Collider.Raycast(Camera.main.ScreenPointToRay(screenPos), out hit, float.MaxValue))
            {
                m_CurrControlExecutor.Kit.PaintEnd();
                return;
            }
            m_CurrControlExecutor.Kit.Paint(hit.textureCoord);
            if (!m_StrokePainted)
            {
                PlayPaintEffect();
            }
        }

        /// <summary>
        /// A stroke that painted ends with the face and end effects; one that did not ends quietly.
        /// </summary>
        private void OnPaintEnd(TallenorMakeupCategory category)
        {
            if (m_CurrControlExecutor != null && m_CurrControlExecutor.Kit != null)
            {
                m_CurrControlExecutor.Kit.PaintEnd();
            }
            if (m_StrokePainted)
            {
                PlayFaceEffect();
                PlayPaintEndEffect();
            }
        }

        private SkinnedMeshRenderer GetRenderer(TallenorMakeupPaintLayer layer)
        {
            switch (layer)
            {
                case TallenorMakeupPaintLayer.EyeLash:
                    return m_Body.GetRenderer(TallenorRoleRendererID.Eyelash);
                case TallenorMakeupPaintLayer.EyeBrow:
                    return m_Body.GetRenderer(TallenorRoleRendererID.Eyebrow);
                case TallenorMakeupPaintLayer.Eye:
                    return m_Body.GetRenderer(TallenorRoleRendererID.EyeBall);
                default:
                    return m_Body.GetRenderer(TallenorRoleRendererID.Head);
            }
        }
    }

    /// <summary>
    /// The makeup scene's module: binds the paint, paint-end and clear signals.
    /// </summary>
    public class TallenorMakeupSceneModule : TallenorSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<TallenorMakeupPaintSignal>();
            Bind<TallenorMakeupPaintEndSignal>();
            Bind<MakeupClearSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<TallenorMakeupPaintSignal>();
            Unbind<TallenorMakeupPaintEndSignal>();
            Unbind<MakeupClearSignal>();
            base.CleanSignals();
        }
    }
}

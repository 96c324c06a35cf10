/*
 * Represents one slot in the catwalk photo strip, identified by its index. A slot is filled in one
 * of two ways. A live screenshot is taken when signalCatwalkShotPhoto carries this slot's index.
 * Otherwise, the slot takes a factory-made photo when factory progress fires and the count of
 * stored photos equals its index. Either way the slot stops listening to factory progress, so it
 * is filled only once, and then plays MovePhoto. Photos are stored in contestData.playerPhotoDict
 * under the slot index, which the selection popup later reads.
 */
namespace Game
{
    public class ContestCatwalkPhotoItemView : TabTale.GameView
    {
        public UnityEngine.UI.Image m_Photo;
        UnityEngine.Texture2D m_ShotTexture;
        public int index = 0;

        [Inject]
        public ContestData contestData { get; set; }
        [Inject]
        public ZenmeNia.TallenorRoleControl roleControl { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            contestData.signalCatwalkShotPhoto.AddListener(ShootPhotoHandler);
            contestData.signalCreateFactoryPhotoProgress.AddListener(AutoFactoryHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            contestData.signalCatwalkShotPhoto.RemoveListener(ShootPhotoHandler);
            contestData.signalCreateFactoryPhotoProgress.RemoveListener(AutoFactoryHandler);
        }

        void ShootPhotoHandler(int index)
        {
            if (this.index == index)
            {
                // Unsubscribing first keeps a later factory progress event from replacing the
                // screenshot.
                contestData.signalCreateFactoryPhotoProgress.RemoveListener(AutoFactoryHandler);
                TakeShoot();
            }
        }

        void AutoFactoryHandler(float val)
        {
            // Treats the key count as the index of the newest photo. Example: with keys 1, 2 and 3
            // stored, the count is 3, so slot 3 takes playerPhotoDict[3]. This relies on the keys
            // running from 1 without gaps.
            int num = contestData.playerPhotoDict.Keys.Count;
            if (index == num)
            {
                contestData.signalCreateFactoryPhotoProgress.RemoveListener(AutoFactoryHandler);
                m_ShotTexture = contestData.playerPhotoDict[num];
                m_Photo.sprite = CCTool.TextureToSprite(m_ShotTexture);
                StartCoroutine(MovePhoto());
            }
        }

        public void TakeShoot()
        {
            // The flash effect is optional and is skipped when no EffectParent object exists.
            UnityEngine.GameObject parentGO = UnityEngine.GameObject.Find("EffectParent");
            if (parentGO != null)
            {
                ZenmeNia.TallenorLoad.InstantiateOrCreate("Effect/contest_effect_photo", parentGO.transform, ZenmeNia.TallenorLoad.TransStayOption.Non);
            }

            var data = roleControl.CurRole.Animation.CurrAnimData;
            var aniData = (ContestAnimationData)roleControl.CurRole.Animation.SceneAnimData;
            // The scene light camera is turned off only for the capture and then restored, so it
            // stays out of the screenshot.
            if (contestData.SceneLightCamera != null)
            {
                contestData.SceneLightCamera.SetActive(false);
            }
            
            m_ShotTexture = CCShot.GetScreenShotWithWidth(contestData.PHOTO_SHOOT_W, UnityEngine.Camera.main, UnityEngine.TextureFormat.RGB24);
            if (contestData.SceneLightCamera != null)
            {
                contestData.SceneLightCamera.SetActive(true);
            }

            m_Photo.sprite = CCTool.TextureToSprite(m_ShotTexture);

            // The first texture stored for an index is kept, so a repeat shot updates the slot's
            // sprite but not the stored photo.
            if (!contestData.playerPhotoDict.ContainsKey(index)) 
            {
                contestData.playerPhotoDict.Add(index, m_ShotTexture);
            }
            StartCoroutine(MovePhoto());
        }

        /// <summary>
        /// Plays a click sound and places the photo at screen centre at 3x scale. The photo pulses
        /// to 4x and back over 0.6 s, then shrinks into the slot's local origin over 0.5 s while
        /// spinning a full turn in two half-turns.
        /// </summary>
        System.Collections.IEnumerator MovePhoto()
        {
            ZenmeNia.TallenorAudio.PlayOnTarget(this.gameObject, TallenorAudioID.Button_Click_04, false);
            
            m_Photo.transform.position = ZenmeNia.TallenorMainController.UICamera.ScreenToWorldPoint(new UnityEngine.Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2));
            m_Photo.transform.localScale = UnityEngine.Vector3.one * 3;
            m_Photo.gameObject.SetActive(true);
            LeanTween.scale(m_Photo.gameObject, UnityEngine.Vector3.one*4, 0.3f);
            yield return new UnityEngine.WaitForSeconds(0.3f);
            LeanTween.scale(m_Photo.gameObject, UnityEngine.Vector3.one*3, 0.3f);
            yield return new UnityEngine.WaitForSeconds(0.3f);
            LeanTween.moveLocal(m_Photo.gameObject, new UnityEngine.Vector3(0, 0, 0), 0.5f);
            LeanTween.scale(m_Photo.gameObject, UnityEngine.Vector3.one, 0.5f);
            LeanTween.rotateZ(m_Photo.gameObject, 180, 0.25f);
            yield return new UnityEngine.WaitForSeconds(0.25f);
            LeanTween.rotateZ(m_Photo.gameObject, 360, 0.25f);
            yield return new UnityEngine.WaitForSeconds(0.25f);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Drops the sprite and texture references when the slot is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            m_Photo.sprite = null;
            if (m_ShotTexture != null)
            {
                m_ShotTexture = null;
            }
        }
    }
}

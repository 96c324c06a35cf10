/*
 * Renders contest photos off screen with its own camera. It hides itself at Start and wakes on
 * signalPhotoFactoryCreatePhoto. It then builds a list of stage ids and prepares a role: a
 * temporary random one, or a copy of the player's current role. OnTakePhoto loops through the ids:
 * it poses the role, loads the stage scene when it changes, aims CameraPhoto, captures a texture
 * and stores it. Random shots go to votePhotoTextureList at half size; main-role shots go to free
 * playerPhotoDict keys 1 to 3. After each shot it dispatches signalCreateFactoryPhotoProgress,
 * which ContestFullPhotoPanel follows, and when done it destroys the role and hides again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;
using TabTale;

namespace Game
{
    public class ContestPhotoFactoryView : GameView
    {
        [SerializeField]
        Transform RoleParent;
        [SerializeField]
        Transform SceneParent;
        [SerializeField]
        Camera CameraPhoto;
        TallenorRoleEntity m_CurRole;

        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public GameGlobalData gameGlobalData { get; set; }

        [Inject]
        public GameGLDControl gldControll { get; set; }

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        /// <summary>
        /// Pending stage ids; OnTakePhoto removes one per shot until the list is empty.
        /// </summary>
        List<ContestStageID> stageIDList = new List<ContestStageID>();
        ContestStageID[] stageIDs;
        /// <summary>
        /// Number of shots in the current run, used as the divisor for progress values.
        /// </summary>
        private int m_PhotoCount = 10;

        ContestPhotoFactoryType m_type;
        string m_PoseName;

        protected override void Start()
        {
            base.Start();
            this.gameObject.SetActive(false);
        }


        protected override void AddListeners()
        {
            base.AddListeners();
            contestData.signalPhotoFactoryCreatePhoto.AddListener(CreatePhotoHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            contestData.signalPhotoFactoryCreatePhoto.RemoveListener(CreatePhotoHandler);
        }
        /// <summary>
        /// The stage currently loaded under SceneParent. It is kept across shots and runs so the
        /// same scene is not reloaded.
        /// </summary>
        private ContestStageID m_LastStageID = ContestStageID.None;
        /// <summary>
        /// For MainRole, count is the number of shots to take. Otherwise it is a target total minus
        /// the vote photos already stored: count 12 with 5 stored gives 7 shots. If nothing is left
        /// to shoot, progress 1 is dispatched at once and nothing is shot.
        /// </summary>
        private void CreatePhotoHandler(int count, ContestPhotoFactoryType type, string poseName)
        {
            Debug.LogError(">>>>>>> : "+type+" "+poseName);
            m_type = type;
            m_PoseName = poseName;
            this.gameObject.SetActive(true);

            // The stage table is built on the first call and reused after that.
            if (stageIDs == null)
            {
                stageIDs = new ContestStageID[]
                {
                    ContestStageID.OOTD , ContestStageID.Colorful ,
                    ContestStageID.Fashion , ContestStageID.FirstDate ,
                    ContestStageID.Love , ContestStageID.Movie , ContestStageID.School,
                    ContestStageID.BigCity, ContestStageID.Trendy
                };
            }

            stageIDList.Clear();
            int newPhotoCount = 0;
            if (type == ContestPhotoFactoryType.MainRole)
            {
                newPhotoCount = count;
            }
            else
            {
                newPhotoCount = count - contestData.votePhotoTextureList.Count;
            }

            if (newPhotoCount > 0)
            {
                if (type == ContestPhotoFactoryType.MainRole)
                {
                    // Every main-role shot uses the currently selected stage.
                    for (int i = 0; i < newPhotoCount; i++)
                    {
                        stageIDList.Add(contestData.currentSelectStageInfo.stageID);
                    }
                }
                else
                {
                    // The first shots take stages in table order. Past nine, stages are picked at
                    // random from index 1 up; the int Range excludes its maximum and starts at 1,
                    // so OOTD is never picked for extras. With 11 shots, 9 run in order and 2 are
                    // random from indices 1 to 8.
                    for (int i = 0; i < newPhotoCount; i++)
                    {
                        if (i < stageIDs.Length)
                            stageIDList.Add(stageIDs[i]);
                        else
                            stageIDList.Add(stageIDs[UnityEngine.Random.Range(1, stageIDs.Length)]);
                    }
                }

                // A new temporary role is created for each random run. A main-role copy is made
                // only when m_CurRole is null, which it is again after each run ends.
                if (type == ContestPhotoFactoryType.Random)
                {
                    //随机创人物
                    TallenorRoleEntity role = roleControl.CreateTempRole(gameGlobalData.GetRoleConfigID(GameRoleID.Tallenor), "tallenor_temp", RoleParent);
                    role.Animation.SetCrossEnable(false);
                    role.Animation.SetAnimatorController("ContestAnimator");
                    role.Animation.SetAnimationData(new ContestAnimationData(ContestAnimationData.AnimationType.NPC));
                    m_CurRole = role;
                }
                else if (type == ContestPhotoFactoryType.MainRole)
                {
                    //主角
                    if (m_CurRole == null)
                    {
                        // The player's live role is cloned, so posing and shooting act on the
                        // copy.
                        GameObject rolego = GameObject.Instantiate<GameObject>(roleControl.CurRole.gameObject);
                        TallenorLoad.SetParent(rolego, RoleParent);
                        rolego.transform.name = "copy_role";
                        TallenorRoleEntity role = rolego.GetComponent<TallenorRoleEntity>();
                        role.Animation.SetCrossEnable(false);
                        role.Animation.SetAnimatorController("ContestAnimator");
                        role.Animation.SetAnimationData(new ContestAnimationData(ContestAnimationData.AnimationType.NPC));
                        m_CurRole = role;
                    }
                }

                m_CurRole.transform.SetSelfAndChildLayer(RoleParent.gameObject.layer);

                // Fixed before the coroutine starts removing items, so progress divides by the
                // full shot count.
                m_PhotoCount = stageIDList.Count;
                StartCoroutine(OnTakePhoto(type));
            }
            else
            {
                contestData.signalCreateFactoryPhotoProgress.Dispatch(1);
            }
        }

        IEnumerator OnTakePhoto(ContestPhotoFactoryType type)
        {
            float time = Time.realtimeSinceStartup;
            yield return new WaitForEndOfFrame();
            int progress = 0;

            // Each pass takes one random remaining id. Remove drops only the first equal entry, so
            // a list of repeated ids shrinks by one per shot.
            while (stageIDList.Count > 0)
            {
                var id = stageIDList.GetRandomItem();
                stageIDList.Remove(id);
                ContestAnimationData sceneAnimData = (ContestAnimationData)m_CurRole.Animation.SceneAnimData;
                // A random NPC pose is the default; main-role shots replace it with the pose named
                // in the signal.
                CCAnimationData animationData = sceneAnimData.GetNPCRandomAnimData();

                if (type == ContestPhotoFactoryType.Random)
                {
                    // Random roles get a new random suit and hair before every shot.
                    List<string> dressIds = m_CurRole.Dress.DressHolder.GetRandomSuitItemIds(false);
                    m_CurRole.Dress.AddDressItem(dressIds);
                    gldControll.RoleProfileUnit.AddRandomHairToRole(m_CurRole);
                }
                else if (type == ContestPhotoFactoryType.MainRole)
                {
                    animationData = sceneAnimData.GetNPCAnimDataByName(m_PoseName);
                }

                m_CurRole.Animation.Play(animationData);

                // The scene is rebuilt only when the stage differs from the last one. Its child
                // named by SceneLightCameraName is deactivated if present.
                if (m_LastStageID != id)
                {
                    ContestStageInfo info = contestData.getStageInfoByID(id);
                    SceneParent.RemoveAllChildren();
                    GameObject sceneModel = TallenorLoad.InstantiateOrCreate(info.sceneModelPath, SceneParent);
                    Transform SceneLightCamera = sceneModel.transform.FindChild(contestData.SceneLightCameraName);
                    if (SceneLightCamera != null)
                    {
                        SceneLightCamera.gameObject.SetActive(false);
                    }
                    sceneModel.transform.SetSelfAndChildLayer(SceneParent.gameObject.layer);
                }

                // Gives the pose and any newly loaded scene two frames to apply before the camera
                // is aimed and the shot taken.
                yield return TallenorWait.WaitForFrame(2);

                if (type == ContestPhotoFactoryType.MainRole)
                {
                    // Counts the photos already stored. With exactly one, the camera uses a fixed
                    // blend of 0.9. Otherwise, a pose that has a phone index uses a preset
                    // position and angle from contestData, and any other pose gets a random blend.
                    int index = contestData.playerPhotoDict.Keys.Count;
                    if (index == 1)
                    {
                        SetCameraPos(0.9f);
                    }
                    else
                    {
                        if (sceneAnimData.GetPhoneIndex(animationData) != -1)
                        {
                            int phoneindex = sceneAnimData.GetPhoneIndex(animationData);
                            Vector3[] posinfos = contestData.getCameraPosRotationByPhoneIndex(phoneindex);
                            CameraPhoto.transform.localPosition = posinfos[0];
                            CameraPhoto.transform.localEulerAngles = posinfos[1];
                        }
                        else
                        {
                            SetCameraPos();
                        }
                    }
                }
                else
                {
                    SetCameraPos();
                }

                m_LastStageID = id;

                // Animation is stopped before the capture, which renders CameraPhoto at width
                // PHOTO_SHOOT_W.
                m_CurRole.Animation.Stop();
                Texture2D texture = CCShot.GetScreenShotWithWidth(contestData.PHOTO_SHOOT_W, CameraPhoto, TextureFormat.RGB24);
                if (type == ContestPhotoFactoryType.Random)
                {
                    // Half size, rounded up: 1023 by 768 becomes 512 by 384. The full texture is
                    // destroyed and only the small one is kept.
                    int miniW = Mathf.CeilToInt(texture.width * 0.5f);
                    int miniH = Mathf.CeilToInt(texture.height * 0.5f);
                    // photo minTexture 
                    Texture2D miniTexture = CCShot.ScaleTexture(texture, miniW, miniH);
                    contestData.votePhotoTextureList.Add(miniTexture);
                    Destroy(texture);
                }
                else
                {
                    // photo texture
                    for (int i = 1; i < 4; i++)
                    {
                        if (!contestData.playerPhotoDict.ContainsKey(i))
                        {
                            contestData.playerPhotoDict.Add(i, texture);
                            break;
                        }
                    }
                }

                // wait for dress m_CurRole
                yield return new WaitForEndOfFrame();
                progress++;

                // The third of 7 shots sends about 0.43, and the last sends 1, which makes
                // ContestFullPhotoPanel close.
                float val = (float)progress / m_PhotoCount;

                contestData.signalCreateFactoryPhotoProgress.Dispatch(val);
            }

            Debug.LogError("cost : " + (Time.realtimeSinceStartup - time));
            // After the last shot the role is stopped, destroyed and cleared, and the view hides
            // until the next signal.
            m_CurRole.Animation.Stop();
            Destroy(m_CurRole.gameObject);
            m_CurRole = null;
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// A curVal of -1 picks a random blend from 0.1 to 0.95 between CameraFarPos (0) and
        /// CameraNearPos (1). The aim bone is the role's Body bone for random roles, or the spine
        /// bone found by path for the copied main role.
        /// </summary>
        void SetCameraPos(float curVal = -1)
        {
            if (curVal == -1)
                curVal = UnityEngine.Random.Range(0.1f, 0.95f);
            GameObject aimBone = null;
            if (m_type == ContestPhotoFactoryType.Random)
                aimBone = m_CurRole.Body.GetBone(TallenorRoleBoneID.Body).gameObject;
            else
                aimBone = m_CurRole.Animation.animator.gameObject.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine").gameObject;
            CameraPhoto.transform.localEulerAngles = new Vector3(11.56f, 180, 0f);
            Vector3 cameraPos = CameraPhoto.transform.position;
            // The look direction is taken from the camera's position before it is moved below, and
            // is raised 0.25 on y.
            Vector3 lookDir = aimBone.transform.position - cameraPos;
            lookDir.y += 0.25f;
            Quaternion q = Quaternion.LookRotation(lookDir);
            // Lerp weight 0.99 keeps 99% of the fixed base rotation and turns only 1% toward the
            // aim bone.
            Quaternion qq = Quaternion.Lerp(q, CameraPhoto.transform.rotation, 0.99f);
            CameraPhoto.transform.rotation = qq;
            Vector3 target = Vector3.Lerp(contestData.CameraFarPos, contestData.CameraNearPos, curVal); ;
            CameraPhoto.transform.localPosition = target;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_CurRole = null;
        }
    }
}

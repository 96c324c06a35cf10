using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// A role in the ranking: the main role or a rival.
    /// </summary>
    public class GameGLDRoleProfile
    {
        public string Id { get; set; }
        public string NickName { get; set; }
        public int Fans { get; set; }
        public int Ranking { get; set; }
        /// <summary>
        /// The old rank minus the new one: positive when the role moved up.
        /// </summary>
        public int RankingChange { get; set; }
    }

    /// <summary>
    /// The persisted part of the main role's ranking profile; unset values come from the table.
    /// </summary>
    public class GameGLDRankingStateData
    {
        public string NickName { get; set; }
        public int? Fans { get; set; }
        public int RankingChange { get; set; }
        public bool ShouldShowRanking { get; set; }
    }

    /// <summary>
    /// The main role's profile kept in GameGLDStateModel: its gold, and its place in the ranking
    /// among the rivals of the table Resources/Data/RankProfiles ("id,nickname,fans" a line, the
    /// main role's defaults first), ranked by fans.
    /// </summary>
    public class GameGLDRoleProfileUnit
    {
        public const string MainRoleKey = "main";
        private const string ProfilesPath = "Data/RankProfiles";
        private const int AvatarSize = 256;

        private readonly GameGLDStateModel m_StateModel;
        private List<GameGLDRoleProfile> m_Profiles;

        public GameGLDRoleProfileUnit(GameGLDStateModel stateModel)
        {
            m_StateModel = stateModel;
        }

        /// <summary>
        /// The main role's gold; a new game starts with GameGLDStateModel.NewGameGold.
        /// </summary>
        public int MainRoleCurrencyAmount
        {
            get { return m_StateModel.MainRoleGold; }
        }

        /// <summary>
        /// The stylist's prop the main role holds; null when none.
        /// </summary>
        public GameGLDRolePropData CurrPropData { get; set; }

        /// <summary>
        /// Attaches the prop the main role holds to the role (the prop's character wearing its
        /// item, with its animations); null, and no prop data, when it holds none.
        /// </summary>
        public TallenorRoleEntity AddPropItemToRole(TallenorRoleEntity role, out GamePersonalStylistPropData propData)
        {
            propData = null;
            if (CurrPropData == null || string.IsNullOrEmpty(CurrPropData.PropId))
            {
                return null;
            }
            var config = new GamePersonalStylistPropConfigData();
            propData = config.GetPropData(CurrPropData.PropId);
            var prop = config.AddPropToRole(CurrPropData.PropId, role);
            prop.Dress.AddDressItem(CurrPropData.PropItemId);
            prop.Animation.SetAnimationData(propData);
            config.BindPropInRole(prop, propData, role);
            return prop;
        }

        public void CleanPropItemFromRole(TallenorRoleEntity role, TallenorRoleEntity prop)
        {
            UnityEngine.Object.Destroy(prop.gameObject);
        }

        /// <summary>
        /// Keeps the prop held now, to be held again when a deferred contest result is shown.
        /// </summary>
        public void CacheCurrPropData()
        {
            m_StateModel.CachedPropData = CurrPropData;
            m_StateModel.Save();
        }

        public void LoadCachedPropData()
        {
            CurrPropData = m_StateModel.CachedPropData;
        }

        /// <summary>
        /// A random hair of the salon's choices: its shape and colour, both counted from 1.
        /// </summary>
        public Pair<int, int> GetRandomHairData()
        {
            return new Pair<int, int>(UnityEngine.Random.Range(1, HairsalonCategory.HairDress.GetItemCount() + 1),
                UnityEngine.Random.Range(1, HairsalonCategory.HairColor.GetItemCount() + 1));
        }

        public void AddRandomHairToRole(TallenorRoleEntity role)
        {
            var hair = GetRandomHairData();
            HairPaintTool.SetHair(role, hair.First, hair.Second);
        }

        public bool IsMainRoleCurrencySufficient(int amount)
        {
            return MainRoleCurrencyAmount >= amount;
        }

        /// <summary>
        /// Adds the amount to the gold; a negative amount spends. The reason names where the change
        /// came from in the log.
        /// </summary>
        public void IncreaseMainRoleCurrency(int amount, bool save, string reason)
        {
            var before = MainRoleCurrencyAmount;
            m_StateModel.MainRoleGold = before + amount;
            Debug.Log(string.Format("GLD gold {0:+#;-#;0} ({1}): {2} -> {3}", amount, reason, before, m_StateModel.MainRoleGold));
            if (save)
            {
                m_StateModel.Save();
            }
        }

        private GameGLDRankingStateData Ranking
        {
            get { return m_StateModel.Ranking; }
        }

        /// <summary>
        /// Every role, ranked: more fans first; equal fans keep the table's order.
        /// </summary>
        private List<GameGLDRoleProfile> Profiles
        {
            get
            {
                if (m_Profiles == null)
                {
                    m_Profiles = new List<GameGLDRoleProfile>();
                    var asset = Resources.Load<TextAsset>(ProfilesPath);
                    foreach (var line in asset.text.Split('\n'))
                    {
                        var fields = line.Trim().Split(',');
                        if (fields.Length == 3)
                        {
                            m_Profiles.Add(new GameGLDRoleProfile { Id = fields[0], NickName = fields[1], Fans = int.Parse(fields[2]) });
                        }
                    }
                }
                var main = m_Profiles.First(profile => profile.Id == MainRoleKey);
                main.NickName = Ranking.NickName ?? main.NickName;
                main.Fans = Ranking.Fans ?? main.Fans;
                main.RankingChange = Ranking.RankingChange;
                m_Profiles = m_Profiles.OrderByDescending(profile => profile.Fans).ToList();
                for (var i = 0; i < m_Profiles.Count; i++)
                {
                    m_Profiles[i].Ranking = i + 1;
                }
                return m_Profiles;
            }
        }

        public GameGLDRoleProfile MainRoleProfile
        {
            get { return GetRoleProfile(MainRoleKey); }
        }

        public GameGLDRoleProfile GetRoleProfile(string id)
        {
            return Profiles.Find(profile => profile.Id == id);
        }

        /// <summary>
        /// The ids of every role, first place first.
        /// </summary>
        public List<string> RankingRoleIds
        {
            get { return Profiles.Select(profile => profile.Id).ToList(); }
        }

        public int RoleTotalCount
        {
            get { return Profiles.Count; }
        }

        /// <summary>
        /// Set while a rank change waits to be shown in the ranking popup.
        /// </summary>
        public bool ShouldShowRanking
        {
            get { return Ranking.ShouldShowRanking; }
            set
            {
                Ranking.ShouldShowRanking = value;
                m_StateModel.Save();
            }
        }

        /// <summary>
        /// Adds fans to the main role; the move in the ranking this makes waits to be shown in the
        /// ranking popup.
        /// </summary>
        public void IncreaseMainRoleFans(int fans)
        {
            var before = MainRoleProfile.Ranking;
            Ranking.Fans = MainRoleProfile.Fans + fans;
            Ranking.RankingChange = before - MainRoleProfile.Ranking;
            Ranking.ShouldShowRanking = true;
            m_StateModel.Save();
        }

        public void UpdateMainRoleNickName(string nickName)
        {
            Ranking.NickName = nickName;
            m_StateModel.Save();
        }

        /// <summary>
        /// A square picture of the role's face in the pose at the normalized time of the
        /// animation, taken by a camera of its own (with a clear background when transparent);
        /// the role then goes on with its animation. The caller destroys the texture.
        /// </summary>
        public Texture SnapshotRoleAvatar(TallenorRoleEntity role, string animName, float normalizedTime, bool transparent)
        {
            var animator = role.Animation.animator;
            var current = role.Animation.CurrAnimData;
            var currentInfo = animator.GetCurrentAnimatorStateInfo(0);
            animator.Play(animName, 0, normalizedTime);

            var head = role.transform.TransformPoint(new Vector3(0f, 1.5f, 0f));
            var camera = new GameObject("AvatarCamera").AddComponent<Camera>();
            camera.transform.position = role.transform.TransformPoint(new Vector3(0f, 1.5f, 0.8f));
            camera.transform.LookAt(head);
            camera.fieldOfView = 30f;
            camera.backgroundColor = transparent ? Color.clear : Color.white;
            var renderTexture = new RenderTexture(AvatarSize, AvatarSize, 24);
            camera.targetTexture = renderTexture;
            camera.Render();

            var activeTexture = RenderTexture.active;
            RenderTexture.active = renderTexture;
            var avatar = new Texture2D(AvatarSize, AvatarSize, TextureFormat.RGBA32, false);
            avatar.ReadPixels(new Rect(0, 0, AvatarSize, AvatarSize), 0, 0);
            avatar.Apply();
            RenderTexture.active = activeTexture;
            camera.targetTexture = null;
            renderTexture.Release();
            UnityEngine.Object.Destroy(camera.gameObject);

            if (current != null)
            {
                animator.Play(current.AnimName, 0, currentInfo.normalizedTime);
            }
            return avatar;
        }
    }
}

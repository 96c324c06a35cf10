/*
 * Shows one contestant's column on a contest result screen: a photo that drops in, a pillar and
 * score counter that rise to a score, and a rank badge. Start picks the photo and filter from
 * m_Index, taking the player's own photo for index 1 and a vote photo otherwise. The owning view
 * then calls SetData to start the rise, may call AddBonus to raise the score further, and finally
 * calls SetFinialRank to show the pillar sprite and badge. Rank and score live in m_Rank and
 * m_Score, which the StartAnimation coroutine reads.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
	public class ContestResultItemView : GameView
	{
		#region fields

        [SerializeField]
        Image m_ContentImage;

        [SerializeField]
        Image m_PillarImage;

        [SerializeField]
        Image m_PhoneLight;

        [SerializeField]
        Text txtName;

        [SerializeField]
        Text txtCount;

        [SerializeField]
        Sprite[] m_PillarSprites;

        [SerializeField]
        GameObject[] imgRanks;

        [SerializeField]
        GameObject m_Content;

        /// <summary>
        /// Selects the content source: 1 is the player's slot, 2 reads vote photo 1, and any other
        /// value is used directly as the vote photo index, so 0 reads vote photo 0.
        /// </summary>
        [SerializeField]
        int m_Index = 0;

        #endregion


        #region properties

        int m_Rank;

        int m_Score;

        public int Rank {
            get { return m_Rank; }
        }

        /// <summary>
        /// RANK_BTM and RANK_TOP are the local Y the item rises to for a score at the bottom and at
        /// the top of the result range.
        /// </summary>
        readonly int RANK_BTM = 70;

        readonly int RANK_TOP = 170;

        [Inject]
        public ContestData contestData 
        { 
            get; 
            set; 
        }

        [Inject]
        public GameGLDControl gldControl
        {
            get;
            set;
        }

        #endregion


        #region protected function

        protected override void Awake()
        {
            base.Awake();
            // The content starts 1000 units up and Start tweens it down to 280, so the photo drops
            // into place.
            m_Content.transform.SetLocal_Y(1000);
        }

        protected override void Start() { 
            base.Start();

            transform.SetLocal_Y(0);

            foreach (var obj in imgRanks)
                obj.SetActive(false);

            m_PhoneLight.gameObject.SetActive(false);

            txtCount.text = "0";

            // -1 means no filter; it is replaced only when a photo was actually assigned.
            int filterType = -1;
            if (m_Index == 1)
            {
                m_ContentImage.sprite = contestData.playerPhotoDict[0].TextureToSprite();
                contestData.CreateStickers(m_ContentImage.transform.parent, contestData.playerStickerSaveInfos);
                filterType = contestData.playerFilterType;
            }
            else
            {
                var voteIndex = m_Index == 2 ? 1 : m_Index;
                // If the vote list is too short, the image keeps its current sprite and no filter
                // is applied.
                if (contestData.votePhotoTextureList.Count > voteIndex)
                {
                    var texture = contestData.votePhotoTextureList[voteIndex];
                    m_ContentImage.sprite = texture.TextureToSprite();
                    contestData.CreateStickers(m_ContentImage.transform.parent, null);
                    filterType = (int)contestData.getRandomFilterType();
                }
            }

            if(filterType != -1)
            {
                GameInstaFilterData data = contestData.FilterDataDic[(GameInstaFilterType)filterType];

                m_ContentImage.material = data.GenerateFilterMaterial();
                m_ContentImage.SetMaterialDirty();
            }

            // The player's photo drops at once, the others one second later.
            float delay = m_Index == 1 ? 0 : 1;
            LeanTween.moveLocalY(m_Content, 280, 1).setEase(LeanTweenType.easeInQuad).setDelay(delay);
        }

        #endregion


        #region public function

        public void SetPlayerName(string playerName)
        {
            txtName.text = playerName;
        }


        public void SetData(int rank, int score)
        {
            m_Rank = rank;
            m_Score = score;

            StartCoroutine(StartAnimation());
        }

        public void AddBonus(float bonus)
        {
            var initScore = m_Score;
            // Example: score 800 with bonus 0.25 gives ceil(1000) = 1000, and the counter then
            // runs from 800 to 1000 over 0.5 s.
            m_Score = Mathf.CeilToInt(m_Score * (1 + bonus));

            float time = .5f;

            StartCoroutine(StartAnimation(time, initScore));
        }

        /// <summary>
        /// rank indexes both m_PillarSprites and imgRanks, so it must be within both lengths; rank
        /// 0 also starts the pulsing phone light.
        /// </summary>
        public void SetFinialRank(int rank)
        {
            m_Rank = rank;

            m_PillarImage.sprite = m_PillarSprites[m_Rank];

            imgRanks[m_Rank].SetActive(true);
            // The badge starts at double size and shrinks to normal in 0.2 s with an overshoot
            // ease.
            imgRanks[m_Rank].transform.localScale = Vector3.one * 2;
            LeanTween.scale(imgRanks[m_Rank].transform.gameObject, Vector3.one, .2f).setEase(LeanTweenType.easeOutBack);

            if (m_Rank == 0)
            {
                m_PhoneLight.gameObject.SetActive(true);
                LeanTween.alpha(m_PhoneLight.GetComponent<RectTransform>(), 0, .5f).setLoopPingPong();
            }
        }

        #endregion


        #region private function

        /// <summary>
        /// With time 0 the duration comes from the score; AddBonus instead passes a fixed time and
        /// the old score as the counter's start.
        /// </summary>
        System.Collections.IEnumerator StartAnimation(float time = 0, float initScore = 0)
        {
            yield return new WaitForEndOfFrame();
            // progress is where the score sits between RESULT_RANGS[0] and RESULT_RANGS[3]; with a
            // range of 0 to 1000, a score of 800 gives 0.8. It is not clamped.
            float progress = (float)(m_Score - contestData.RESULT_RANGS[0]) / (contestData.RESULT_RANGS[3] - contestData.RESULT_RANGS[0]);

            if(time == 0)
            {
                // The duration runs from 1 s to 4 s; progress 0.8 gives 3.4 s.
                time = (progress * 3) + 1;
            }
            LeanTween.value(gameObject, (value) => { txtCount.text = Mathf.CeilToInt(value).ToString(); }, initScore, m_Score, time);

            // Progress 0.8 gives 70 + 0.8 * 100 = 150, then clamped to 0..200 for scores outside
            // the range.
            float targetY = (progress * (RANK_TOP - RANK_BTM)) + RANK_BTM;
            targetY = Mathf.Clamp(targetY, 0, 200);

            LeanTween.moveLocalY(gameObject, targetY, time);

            if ((m_Rank == 0 && time == 0) || time > 0)
            {
                // The looping rising sound plays for the tween's duration and is then stopped.
                TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Score_Raising, true);


                yield return new WaitForSeconds(time);
                TallenorAudio.StopOnTarget(gameObject);
            }
        }

        #endregion
	}
}

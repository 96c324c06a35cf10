/*
 * Runs the contest result screen as a chain of coroutines. An aside message shows while the
 * contest result is applied, then a 3-to-0 countdown, scores for three columns, bonus hearts added
 * to column 1, final ranks, gold and fan rewards, and a rank popup. Start reads the current result
 * data, snapshots the avatar and picks two other role names for the side columns. Each stage
 * starts the next with StartCoroutine, and the scores list is shared by GenerateScore, addBonus
 * and SetFinialRank.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;

namespace Game
{
    public class ContestResultView : GameView
    {
        #region fields

        [SerializeField]
        ContestResultItemView[] items;

        [SerializeField]
        GameGoldPlayControl goldControl;

        [SerializeField]
        ContestResultRankButton rankControl;

        [SerializeField]
        Text txtTime;

        [SerializeField]
        Text txtBonusCount;

        [SerializeField]
        Image imgHeart;

        [SerializeField]
        RawImage m_AvatarImage;

        [SerializeField]
        GameObject m_HeartParent;

        [SerializeField]
        GameObject m_HeartTarget;

        [SerializeField]
        GameObject m_GoldTraget;

        [SerializeField]
        GameObject m_FansTarget;

        [SerializeField]
        Sprite[] m_HeartSprites;

        #endregion


        #region properties

        [Inject]
        public ContestData contestData 
        { 
            get; 
            set; 
        }

        [Inject]
        public GoldCreateAddStarSignal goldAddSignal { 
            get; 
            set; 
        }

        [Inject]
        public FansCreateAddStarSignal fansAddSignal { 
            get; 
            set; 
        }

        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }

        [Inject]
        public AsideHideSignal asideHideSignal { get; set; }

        [Inject]
        public GameGLDControl gldControl
        {
            get;
            set;
        }

        [Inject]
        public GoldUpdateSignal goldSignal { 
            get; 
            set; 
        }

        [Inject]
        public TallenorRoleControl roleContorl
        {
            get;
            set;
        }

        readonly int MAX_VOTE_COUNT = 5;

        bool isMoveing = false;

        List<GameGLDStylingStateType> bonusList;

        GameGLDContestResultData m_ResultData;

        List<int> scores;

        #endregion


        #region protected functions

        protected override void Start() { 
            base.Start();

            m_ResultData = gldControl.ContestUnit.CurrContestResultData;
            // The count shown here drops by one as addBonus uses each bonus.
            txtBonusCount.text = "X " + m_ResultData.StylingBonusTypes.Count;
            bonusList = m_ResultData.StylingBonusTypes;
            txtTime.text = string.Empty;

            StartCoroutine(OnShowAside());

            m_AvatarImage.texture = gldControl.RoleProfileUnit.SnapshotRoleAvatar(
                roleContorl.CurRole, 
                "photo_standby2",
                .5f, 
                true
            );

            // Slot 1 is labelled "You"; slots 0 and 2 get the nicknames of two randomly drawn
            // other roles.
            string[] NPCs = { string.Empty, "You", string.Empty };
            int index = 0;
            List<string> keys = gldControl.RoleProfileUnit.RankingRoleIds;
            TallenorRandomIdGenerator idGen = new TallenorRandomIdGenerator(keys.Count);

            // The loop ends only after two keys that differ from the main role's key have been
            // drawn.
            while (true)
            {
                string key = keys[idGen.RandomId];
                if (!key.Equals(gldControl.MainRoleKey))
                {
                    string name = gldControl.RoleProfileUnit.GetRoleProfile(key).NickName;
                    if (index == 0)
                        NPCs[0] = name;
                    else {
                        NPCs[2] = name;
                        break;
                    }

                    index++;
                }
            }

            // NPCs has three entries, so items must not be longer than three.
            for (int i = 0; i < items.Length; ++i)
            {
                items[i].SetPlayerName(NPCs[i]);
            }
        }

        
        #endregion


        #region private function

        /// <summary>
        /// Timing: the aside shows, the result is applied 0.5 s later, the aside hides 3.5 s after
        /// that, and the countdown starts 1 s later.
        /// </summary>
        IEnumerator OnShowAside()
        {
            asideShowSignal.Dispatch(AsideType.Contest_ResultAre);

            yield return new WaitForSeconds(.5f);

            gldControl.ContestUnit.ApplyContestResult();

            yield return new WaitForSeconds(3.5f);

            asideHideSignal.Dispatch(true);

            yield return new WaitForSeconds(1);

            StartCoroutine(OnTimeCountDown());
        }

        IEnumerator OnTimeCountDown()
        {
            yield return new WaitForEndOfFrame();

            // Shows 3, 2, 1 and 0 with a sound each, one second apart, for four seconds in all.
            for(int i = 3; i >= 0; --i) {
                txtTime.text = i.ToString();
                TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Counting_Down);

                yield return new WaitForSeconds(1f);
            }
            txtTime.gameObject.SetActive(false);

            StartCoroutine(GenerateScore());
        }

        IEnumerator GenerateScore()
        {
            if (!contestData.InFirstGuide)
            {
                // totalBonus is 1 plus every bonus ratio; ratios 0.2 and 0.3 give 1.5.
                float totalBonus = 1f;
                for (int i = bonusList.Count - 1; i >= 0; --i)
                {
                    totalBonus += gldControl.StateUnit.GetStylingStateBonusRatio(m_ResultData.StylingBonusTypes[i]);
                }

                this.scores = TallenorData.CreateList(3, 0);
                var placeInfos = new List<GameGLDContestPlace>();
                placeInfos.Add(GameGLDContestPlace.First);
                placeInfos.Add(GameGLDContestPlace.Second);
                placeInfos.Add(GameGLDContestPlace.Third);
                // placeInfos now holds the two places the player did not get.
                placeInfos.Remove(m_ResultData.Place);

                // Slot 1 keeps the player's place, and slots 0 and 2 get the other two places in
                // random order.
                var places = TallenorData.CreateList(3, m_ResultData.Place);

                if (UnityEngine.Random.value > .5f)
                {
                    places[0] = placeInfos[0];
                    places[2] = placeInfos[1];
                }
                else
                {
                    places[0] = placeInfos[1];
                    places[2] = placeInfos[0];
                }

                for (int i = 0; i < places.Count; ++i)
                {
                    int score = 0;
                    if (places[i] == GameGLDContestPlace.First)
                    {
                        // First place draws from RESULT_RANGS[2] to RESULT_RANGS[3], second from
                        // [1] to [2], third from [0] to [1]; the integer Random.Range excludes its
                        // upper bound.
                        score = UnityEngine.Random.Range(contestData.RESULT_RANGS[2], contestData.RESULT_RANGS[3]);
                    }
                    else if (places[i] == GameGLDContestPlace.Second)
                    {
                        score = UnityEngine.Random.Range(contestData.RESULT_RANGS[1], contestData.RESULT_RANGS[2]);
                    }
                    else if (places[i] == GameGLDContestPlace.Third)
                    {
                        score = UnityEngine.Random.Range(contestData.RESULT_RANGS[0], contestData.RESULT_RANGS[1]);
                    }

                    if(places[i] == m_ResultData.Place)
                    {
                        // The player's score is divided by totalBonus and addBonus later
                        // multiplies it by 1 plus each ratio in turn. Example: 900 with ratios 0.2
                        // and 0.3 gives 600, then 600 * 1.3 * 1.2 = 936.
                        score = Mathf.CeilToInt(score / totalBonus);
                    }

                    this.scores[i] = score;
                }
            }
            else 
            {
                // The first guided run uses fixed scores: 1056 for slot 0, 784 for the player and
                // 802 for slot 2.
                this.scores = new List<int>();
                this.scores.Add(1056);
                this.scores.Add(784);
                this.scores.Add(802);
            }

            // These ranks only place the pillars at first; the guided scores give ranks 0, 2, 1.
            var ranks = getRankList(this.scores);
            for (int i = 0; i < scores.Count; ++i)
            {
                var score = scores[i];
                var rank = ranks[i];
                items[i].SetData(rank, score);
            }

            // Four seconds covers the longest counting animation, which lasts 4 s at progress 1.
            yield return new WaitForSeconds(4);

            if(bonusList.Count > 0)
                StartCoroutine(addBonus());
            else
                SetFinialRank();
        }

        IEnumerator addBonus()
        {
            // The running total is rounded up only once at the end, while the item rounds its own
            // score up at each step.
            float score = scores[1];
            for (int i = bonusList.Count - 1; i >= 0; --i)
            {
                var bonus = gldControl.StateUnit.GetStylingStateBonusRatio(m_ResultData.StylingBonusTypes[i]);

                var tmpHeart = TallenorLoad.InstantiateOrCreate<Image>(string.Empty, m_HeartParent.transform, TallenorLoad.TransStayOption.Non);
                // The heart sprite is chosen by the bonus type's numeric value minus one.
                tmpHeart.sprite = m_HeartSprites[(int)bonusList[i] - 1];
                tmpHeart.SetNativeSize();
                tmpHeart.transform.localPosition = imgHeart.transform.localPosition;
                // The heart flies from imgHeart's position to m_HeartTarget while shrinking to
                // half size, over one second.
                LeanTween.move(tmpHeart.gameObject, m_HeartTarget.transform.position, 1);
                LeanTween.scale(tmpHeart.gameObject, Vector3.one * .5f, 1);
                yield return new WaitForSeconds(1f);
                TallenorAudio.PlaySound(TallenorAudioID.Box_Open, false);

                GameObject.Destroy(tmpHeart.gameObject);

                items[1].AddBonus(bonus);
                score = score * (1 + bonus);

                // Removing from the end keeps the lower indices valid for the rest of the backward
                // loop.
                bonusList.RemoveAt(i);
                txtBonusCount.text = "X " + bonusList.Count;

                yield return new WaitForSeconds(.5f);
            }

            this.scores[1] = Mathf.CeilToInt(score);

            SetFinialRank();
        }

        void SetFinialRank()
        {
            // Ranks are recomputed because the player's score may have changed through bonuses.
            var ranks = getRankList(this.scores);
            for (int i = 0; i < ranks.Count; ++i)
            {
                var rank = ranks[i];
                items[i].SetFinialRank(rank);
            }

            StartCoroutine(showGoldFans());
        }

        /// <summary>
        /// Counts gold and fan callbacks; ShowRank starts once the total reaches twice the star
        /// count.
        /// </summary>
        int m_ArrivedCount = 0;

        IEnumerator showGoldFans()
        {
            int count = 0;
            // The star count is 3, 4 or 5 by stage type, and stays 0 for any other type.
            if (contestData.currentSelectStageInfo.type == ContestStageType.Basic)
            {
                count = 3;
            }
            else if (contestData.currentSelectStageInfo.type == ContestStageType.Normal)
            {
                count = 4;
            }
            else if (contestData.currentSelectStageInfo.type == ContestStageType.VIP)
            {
                count = 5;
            }

            goldAddSignal.Dispatch(count, m_ResultData.CoinNum, (value) =>
                {
                    goldSignal.Dispatch(value, false);
                    goldControl.PlayGoldArrive();

                    m_ArrivedCount ++;

                    if(m_ArrivedCount >= count * 2)
                    {
                        StartCoroutine(ShowRank());
                    }
                });
            // Waits 0.4 s per star plus one second before sending the fans.
            yield return new WaitForSeconds(.4f * count + 1);
            fansAddSignal.Dispatch(count, m_ResultData.FansNum, (value) => {
                rankControl.PlayArrive();

                m_ArrivedCount ++;

                if(m_ArrivedCount >= count * 2)
                {
                    StartCoroutine(ShowRank());
                }
            });
            yield return new WaitForSeconds(.4f * count);
            
            // First place adds fireworks and, if ContestCompleteTimes returns true, the extra gold
            // from its out parameter.
            if(m_ResultData.Place == GameGLDContestPlace.First)
            {
                TallenorLoad.InstantiateOrCreate("Effect/particle_fireworks_01", transform, TallenorLoad.TransStayOption.Non);
                TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Fireworks);

                int gold;
                if (GameCenterData.Instance.ContestCompleteTimes(out gold))
                {
                    goldSignal.Dispatch(gold, false);
                }
            }
        }

        IEnumerator ShowRank()
        {
            m_FansTarget.GetComponentInParent<ContestResultRankButton>().OnUpdateRank();

            yield return new WaitForSeconds(.6f);

            // Nothing more happens while a scene switch control exists, so no popup is opened.
            if (TallenorMainController.sceneSwitchControl != null) yield break;

            RankGiftData.Instance.SetTodayReady();

            RankPopupControl.Create();

            if (contestData.InFirstGuide)
                TallenorFlurry.LogEvent("FirstTimeFlow_19_TopCharts");
        }

        /// <summary>
        /// Each score's rank is its index in a descending copy, so equal scores share the lower
        /// index. Example: [784, 1056, 802] sorts to [1056, 802, 784] and gives ranks [2, 0, 1],
        /// while [500, 500, 300] gives [0, 0, 2].
        /// </summary>
        List<int> getRankList(List<int> scores)
        {
            var sortedScores = new List<int>(scores);
            sortedScores.Sort();
            sortedScores.Reverse();

            var ranks = new List<int>();
            for(int i = 0; i < sortedScores.Count; ++i)
            {
                int rank = sortedScores.IndexOf(scores[i]);
                ranks.Add(rank);
            }

            return ranks;
        }

        protected override void OnDestroy()
        {
            base.StopCoroutine(ShowRank());
            base.OnDestroy();
        }

        #endregion
    }
}

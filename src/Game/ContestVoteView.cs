/*
 * Runs a photo-voting round. Each round shows two photos from contestData.votePhotoTextureList
 * side by side, with stickers and random filters. Each left or right vote shows random
 * percentages, animates a heart into the next progress slot and may award gold. After each vote,
 * HideImage destroys the used pair and ShowImage brings in the next, for MAX_VOTE_COUNT votes. The
 * isMoveing flag keeps votes out while photos are moving, and the "btnVoteAside" button finishes
 * the view by re-dispatching "btnVoteNext". VIP stages without a purchase first show an aside.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
  public class ContestVoteView : GameView
  {
    [Inject] public ContestData contestData { get; set; }
    [Inject] public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }
    [Inject] public TallenorStoreUpdateStateSignal m_UpdateStateSingal { get; set; }
    [Inject] public TallenorUIButtonTriggerClickSignal uiButtonTriggerClickSignal { get; set; }
    [Inject] public GoldCreateAddStarSignal goldAddSignal { get; set; }
    [Inject] public GameGLDControl gldControl { get; set; }
    [Inject] public GoldUpdateSignal goldSignal { get; set; }
    [Inject] public TallenorStoreControl storeControl { get; set; }
    [Inject] public AsideShowSignal asideShowSignal { get; set; }
    [Inject] public AsideHideSignal asideHideSignal { get; set; }
    [Inject] public GameCollectStarSignal collectSingal { get; set; }
    [Inject] public TallenorStoreControl StoreControl { get; set; }
    [Inject] public ZenmeNia.TallenorGlobalRecordModel globalRecordModel { get; set; }
  
    [SerializeField] Image m_LeftImage;
		[SerializeField] Image m_RightImage;
    [SerializeField] Transform btnNext;

    [SerializeField] Transform btnLeft;
    [SerializeField] Transform btnRight;
    [SerializeField] Transform m_Left;
    [SerializeField] Transform m_Right;
    [SerializeField] Transform m_VSImage;
    [SerializeField] Transform m_tempGoldRoot;
    [SerializeField] Text txtLeftScore;
    [SerializeField] Text txtRightScore;
    [SerializeField] GameGoldPlayControl goldControl;
    [SerializeField] Image[] m_ProgressImages;

    [SerializeField] Sprite m_SpriteHeartFull;
    [SerializeField] Sprite m_SpriteHeartEmpty;
    [SerializeField] Sprite m_SpriteBigHeatFull;
    [SerializeField] Sprite m_SpriteBigHeatEmpty;
    [SerializeField] GameObject m_ContentPanel;

    /// <summary>
    /// Number of votes already cast. It is also the index of the next progress heart, so
    /// m_ProgressImages needs at least MAX_VOTE_COUNT entries.
    /// </summary>
    int voteCount = 0;
    readonly int MAX_VOTE_COUNT = 5;

    /// <summary>
    /// True while ShowImage or HideImage is moving the photos. Vote clicks are ignored while it is
    /// set.
    /// </summary>
    bool isMoveing = false;
		bool m_isBuyed = false;

    /// <summary>
    /// Hand-click hints that ShowHandGuide creates over the left and right vote buttons. They stay
    /// null until its first delay has passed, which is why HideHandGuide checks them.
    /// </summary>
    CCGuideManager leftGuideManager;
    CCGuideManager rightGuideManager;
    bool isHideGuide = false;

    /// <summary>
    /// Photos and vote buttons start hidden so that ShowImage can animate them in. The hand hint
    /// runs in parallel and waits for its own delay.
    /// </summary>
    protected override void Start()
    {
      base.Start();

      m_Left.gameObject.SetActive(false);
      m_Right.gameObject.SetActive(false);
      ChangeBtnLeftRightVisible(false);

      StartCoroutine(ShowImage());

      btnNext.gameObject.SetActive(false);

      StartCoroutine(ShowHandGuide());
    }

    protected override void AddListeners()
    {
      base.AddListeners();

      uiButtonClickSignal.AddListener(OnUIButtonClick);
    }
    protected override void RemoveListeners()
    {
      base.RemoveListeners();

      uiButtonClickSignal.RemoveListener(OnUIButtonClick);
    }

    /// <summary>
    /// Handles two kinds of button: the aside button, which ends the view, and the two vote
    /// buttons, which run one voting step.
    /// </summary>
    protected void OnUIButtonClick(TallenorUINormalButton button)
    {
      var isPurchased = false;
			if (button.ButtonKey == "btnVoteAside")
      {
        // The click is marked as handled here, so the view's own flow decides what happens next.
        button.handleClick = false;
        // How a purchase is checked depends on the current GP type. Test_B counts as purchased,
        // Test_A checks the Contest_A item, and every other type checks the Contest item.
        switch (globalRecordModel.CurGPType)
        {
            case GPType.Test_A: isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest_A); break;
            case GPType.Test_B: isPurchased = true; break;
            default: isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest); break;
        }
				// A VIP stage without a purchase shows the VIP aside, which itself fires
				// "btnVoteNext" later. Otherwise any gold still flying is collected before moving
				// on.
				if (contestData.currentSelectStageInfo.type == ContestStageType.VIP &&! isPurchased)
				{
					StartCoroutine(ShowVIPAside());
				}
				else
				{
					StartCoroutine(EndCollectionGold());
				}
			}

			//anim
			if (isMoveing) {
        return;
      }
      // Votes are blocked once all MAX_VOTE_COUNT have been cast. Any other button key falls
      // through with no effect.
      if (voteCount < MAX_VOTE_COUNT)
      {
        if(button.ButtonKey == "btnVoteLeft" || button.ButtonKey == "btnVoteRight")
        {
          ChangeBtnLeftRightVisible(false);
          txtLeftScore.transform.parent.gameObject.SetActive(true);
          txtRightScore.transform.parent.gameObject.SetActive(true);

					txtLeftScore.transform.parent.localScale = Vector3.one * 2;
          txtRightScore.transform.parent.localScale = Vector3.one * 2;

          LeanTween.scale(txtLeftScore.transform.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
          LeanTween.scale(txtRightScore.transform.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);

          // The outcome is a coin flip, not based on the chosen photo. The loser's share is drawn
          // from 35 to 49, and the winner gets the rest. For example, a left vote that wins with a
          // draw of 40 shows 60% on the left and 40% on the right.
          bool isWin = UnityEngine.Random.value > 0.5f;
          bool isLeft = button.ButtonKey == "btnVoteLeft";
          int percentage = UnityEngine.Random.Range(35, 50);
          if(isLeft)
            percentage = isWin ? 100 - percentage : percentage;
          else
            percentage = isWin ? percentage : 100 - percentage;

          txtLeftScore.text = string.Format("{0}%", percentage);
          txtRightScore.text = string.Format("{0}%", 100 - percentage);

          // The coroutine reaches its first yield before voteCount is incremented. Its target
          // slot, which it reads from voteCount, therefore matches the index passed here.
          StartCoroutine(PlayResult(isWin, isLeft, voteCount));

          // The Next button first appears after the first vote, and at that point the hand hints
          // are removed for good.
          if(!btnNext.gameObject.activeSelf)
          {
            HideHandGuide();
            btnNext.gameObject.SetActive(true);
          }

          if (isWin)
					{
						AddGold();
          }

          // While votes remain, the current pair slides out and the next pair slides in. After the
          // last vote, the vote buttons are removed and the Next button is highlighted with its
          // own hand hint.
          voteCount++;
          if (voteCount < MAX_VOTE_COUNT)
          {
            StartCoroutine(HideImage(true));
          }
          else
          {
            btnLeft.gameObject.SetActive(false);
            btnRight.gameObject.SetActive(false);
            btnNext.GetComponent<TallenorUITweenScaleButton>().PlayTweenScale();

            var guideManager = CCGuideManager.Create(btnNext.transform.parent);
            guideManager.ShowHandClick(btnNext.transform.position);

            // The same purchase check as the aside branch runs here. Its result decides whether
            // the VIP aside opens on its own after the last vote.
            switch(globalRecordModel.CurGPType)
            {
                case GPType.Test_A: isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest_A); break;
                case GPType.Test_B: isPurchased = true; break;
                default: isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest); break;
            }
							if (contestData.currentSelectStageInfo.type == ContestStageType.VIP &&! isPurchased)
            {
              StartCoroutine(ShowVIPAside());
            }
          }
          Debug.LogError("votePhotoTextureList : " + contestData.votePhotoTextureList.Count);
        }
      }
    }

		/// <summary>
		/// Credits the vote reward to the main role's currency, tagged with the "Contest_Voting"
		/// source. It then starts the gold-flying effect, and the effect's callback refreshes the
		/// gold display and plays the arrival animation.
		/// </summary>
		void AddGold()
		{
			var count = gldControl.MiniGameUnit.GetRewardCoinNumForVoteOther();
      gldControl.RoleProfileUnit.IncreaseMainRoleCurrency(count, true, "Contest_Voting");
			goldAddSignal.Dispatch(IDs.HUDElementType.CURRENCY_GOLD, count, (value) => {
        goldSignal.Dispatch(value, false);
        goldControl.PlayGoldArrive();
      });
		}

		/// <summary>
		/// Shows the VIP vote-end aside for 5 seconds, hides it, and waits 1 more second. Then it
		/// simulates a "btnVoteNext" click to leave the view.
		/// </summary>
		IEnumerator ShowVIPAside()
    {
      asideShowSignal.Dispatch(AsideType.Contest_VIPVoteEnd);
      yield return new WaitForSeconds(5);

      asideHideSignal.Dispatch(false);

      yield return new WaitForSeconds(1);

      uiButtonTriggerClickSignal.Dispatch(new ZenmeNia.TallenorUIButtonIDProperty("btnVoteNext"));
    }

		/// <summary>
		/// Gold coins still under m_tempGoldRoot are collected first. The loop waits frame by frame
		/// until that root has no children, then pauses 0.2 seconds before simulating the
		/// "btnVoteNext" click.
		/// </summary>
		IEnumerator EndCollectionGold()
		{
			if(m_tempGoldRoot.childCount > 0)
			{
				collectSingal.Dispatch();

				while(m_tempGoldRoot.childCount > 0)
				{
					yield return new WaitForEndOfFrame();
				}

				yield return new WaitForSeconds(0.2f);
			}

			uiButtonTriggerClickSignal.Dispatch(new ZenmeNia.TallenorUIButtonIDProperty("btnVoteNext"));
		}

		/// <summary>
		/// Creates a temporary big heart over the voted photo, full for a win and empty for a loss.
		/// It pops the heart to double size in 0.5 seconds and moves it into the progress slot
		/// while shrinking it in another 0.5 seconds. It then destroys the heart and fills the slot
		/// at index with the matching small heart.
		/// </summary>
		IEnumerator PlayResult(bool isWin, bool isLeft, int index)
    {
      var heart = TallenorLoad.InstantiateOrCreate<Image>(string.Empty, m_ContentPanel.transform, ZenmeNia.TallenorLoad.TransStayOption.Non);
      heart.sprite = isWin ? m_SpriteBigHeatFull : m_SpriteBigHeatEmpty;
		  heart.SetNativeSize();
      heart.transform.localPosition = isLeft ? m_Left.localPosition : m_Right.localPosition;

      // The slot's world position is converted into m_ContentPanel's local space, because the
      // heart is moved with moveLocal under that panel.
      Vector3 toPos = m_ContentPanel.transform.InverseTransformPoint(m_ProgressImages[voteCount].transform.position);

      if (isWin)
      {
        var parent = isLeft ? m_Left.transform : m_Right.transform;
        TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Cheering, false);
        // Only the winning side's particle systems are played, together with the cheering sound.
        parent.GetComponentsInChildren<ParticleSystem>().ForEach(particle=>particle.Play());
      }
      else
      {
        TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Not_Winning, false);
      }

      float time = 0.5f;
      heart.transform.localScale = Vector3.zero;
      LeanTween.scale(heart.gameObject, Vector3.one * 2, time).setEase(LeanTweenType.easeOutBack);
      yield return new WaitForSeconds(time);

      time = 0.5f;
      LeanTween.moveLocal(heart.gameObject, toPos, time);
      LeanTween.scale(heart.gameObject, Vector3.one * 0.5f, time);
      yield return new WaitForSeconds(time);

      Object.Destroy(heart.gameObject);
      m_ProgressImages[index].sprite = isWin ? m_SpriteHeartFull : m_SpriteHeartEmpty;
    }

		/// <summary>
		/// Shows or hides both vote buttons together.
		/// </summary>
		void ChangeBtnLeftRightVisible(bool isShow) 
		{
			if (isShow) 
			{
				btnLeft.gameObject.SetActive (isShow);
				btnRight.gameObject.SetActive (isShow);

				btnLeft.localScale = Vector3.zero;
				btnRight.localScale = Vector3.zero;

				// Raycasts stay off while the buttons scale in from zero, so they cannot be
				// clicked mid-animation. Cancelling old tweens first keeps an earlier scale tween
				// from fighting the new one.
				btnLeft.GetComponent<Image>().raycastTarget = false;
				btnRight.GetComponent<Image>().raycastTarget = false;

				LeanTween.cancel(btnLeft.gameObject);
				LeanTween.cancel(btnRight.gameObject);

				LeanTween.scale (btnLeft.gameObject, Vector3.one, 0.5f);
				// The completion callback re-checks activeSelf, because a button may have been
				// hidden during the 0.5 second tween. Only a visible button gets its pulse and
				// becomes clickable again.
				LeanTween.scale (btnRight.gameObject, Vector3.one, 0.5f).setOnComplete(()=>{
					if (btnLeft.gameObject.activeSelf)
					{
            btnLeft.GetComponent<TallenorUITweenScaleButton>().PlayTweenScale();
						btnLeft.GetComponent<Image>().raycastTarget = true;
					}
					if (btnRight.gameObject.activeSelf)
					{
            btnRight.GetComponent<TallenorUITweenScaleButton>().PlayTweenScale();
						btnRight.GetComponent<Image>().raycastTarget = true;
					}
				});
			}
			else 
			{
				btnLeft.GetComponent<TallenorUITweenScaleButton>().StopTweenScale();
				btnRight.GetComponent<TallenorUITweenScaleButton>().StopTweenScale();
				btnLeft.GetComponent<Image>().raycastTarget = false;
				btnRight.GetComponent<Image>().raycastTarget = false;
				btnLeft.gameObject.SetActive (isShow);
				btnRight.gameObject.SetActive (isShow);
			}
		}

    /// <summary>
    /// Brings in the current photo pair. Photos are placed at y=90, and the VS badge pops in. After
    /// 0.3 seconds the first two textures get stickers and random filters. The photos then slide in
    /// from x=±850 to ±250 over 0.6 seconds, and the vote buttons appear halfway through the slide.
    /// </summary>
    IEnumerator ShowImage()
    {
      isMoveing = true;
      
      m_Left.transform.SetLocal_Y(90);
      m_Right.transform.SetLocal_Y(90);

      m_VSImage.gameObject.SetActive(true);
      m_VSImage.localScale = Vector3.zero;

      TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_VS_In, false);

      LeanTween.scale(m_VSImage.gameObject, Vector3.one, 0.6f).setEase(LeanTweenType.easeOutBack);

      yield return new WaitForSeconds(0.3f);

      // Reads indices 0 and 1, so at least two textures must remain. HideImage removes each used
      // pair from the front of the list.
      m_LeftImage.sprite = CCTool.TextureToSprite(contestData.votePhotoTextureList[0]);
		  m_RightImage.sprite = CCTool.TextureToSprite(contestData.votePhotoTextureList[1]);

      m_LeftImage.transform.RemoveAllChildren();
      contestData.CreateStickers(m_LeftImage.transform, null);
      var filterData = contestData.FilterDataDic[contestData.getRandomFilterType()];
      m_LeftImage.material = filterData.GenerateFilterMaterial();
      m_LeftImage.SetMaterialDirty();

      m_RightImage.transform.RemoveAllChildren();
      contestData.CreateStickers(m_RightImage.transform, null);
      filterData = contestData.FilterDataDic[contestData.getRandomFilterType()];
      m_RightImage.material = filterData.GenerateFilterMaterial();
      m_RightImage.SetMaterialDirty();

      m_Left.gameObject.SetActive(true);
      m_Right.gameObject.SetActive(true);

      m_Left.transform.SetLocal_X(-850);
      m_Right.transform.SetLocal_X(850);
      txtLeftScore.transform.parent.gameObject.SetActive(false);
      txtRightScore.transform.parent.gameObject.SetActive(false);

      // Waits five frames before the slide starts.
      yield return TallenorWait.WaitForFrame(5);

      TallenorAudio.PlaySound(TallenorAudioID.Contest_Cards_In, false);

      float time = 0.6f;
      LeanTween.moveLocalX(m_Left.gameObject, -250, time);
      LeanTween.moveLocalX(m_Right.gameObject, 250, time);

      yield return new WaitForSeconds(time*0.5f);
      ChangeBtnLeftRightVisible (true);
      yield return new WaitForSeconds(time*0.5f);

      // Votes are accepted again only once the photos have settled. After that, both photos bob
      // between their current y and 110 in a looping ping-pong.
      isMoveing = false;
      LeanTween.moveLocalY(m_Left.gameObject, 110, 1).setLoopPingPong();
			LeanTween.moveLocalY(m_Right.gameObject, 110, 1).setLoopPingPong();
    }

    /// <summary>
    /// Waits 1.5 seconds so the result can be seen. It then stops the bobbing and slides both
    /// photos out over 0.5 seconds, hiding the VS badge.
    /// </summary>
    IEnumerator HideImage(bool needShow)
    {
      isMoveing = true;

      yield return new WaitForSeconds(1.5f);
      LeanTween.cancel(m_Left.gameObject);
      LeanTween.cancel(m_Right.gameObject);

      float time = 0.5f;
      LeanTween.moveLocalX(m_Left.gameObject, -850, time).setEase(LeanTweenType.easeInQuad);
      LeanTween.moveLocalX(m_Right.gameObject, 850, time).setEase(LeanTweenType.easeInQuad);

      TallenorAudio.PlaySound(TallenorAudioID.Contest_Cards_In, false);

      m_VSImage.gameObject.SetActive(false);
      yield return new WaitForSeconds(time);

      // Removes index 1 before index 0, so the first removal does not shift the second index. Both
      // textures are destroyed, and the next pair moves to the front.
      Texture2D texture;
      if(contestData.votePhotoTextureList.Count >= 2)
      {
        texture = contestData.votePhotoTextureList[1];
        contestData.votePhotoTextureList.RemoveAt(1);
        Object.Destroy(texture);

        texture = contestData.votePhotoTextureList[0];
        contestData.votePhotoTextureList.RemoveAt(0);
        Object.Destroy(texture);
      }

      isMoveing = false;

      if(needShow)
      {
        StartCoroutine(ShowImage());
      }
		}

		/// <summary>
		/// After 1.5 seconds during the first guide, or 3 seconds otherwise, it shows hands over
		/// both vote buttons. Each cycle shows the hands for 2.5 seconds and hides them for 5, and
		/// the cycle repeats until isHideGuide is set.
		/// </summary>
		IEnumerator ShowHandGuide()
    {
      if(isHideGuide)
        yield break;
      
      if(contestData.InFirstGuide)
        yield return new WaitForSeconds(1.5f);
      else
        yield return new WaitForSeconds(3);

      leftGuideManager = CCGuideManager.Create(btnLeft.transform.parent);
      rightGuideManager = CCGuideManager.Create(btnRight.transform.parent);

      while(true)
      {
        if(!isHideGuide)
        {
          leftGuideManager.ShowHandClick(btnLeft.transform.position);
          rightGuideManager.ShowHandClick(btnRight.transform.position);
        }
        else
        {
          break;
        }
        yield return new WaitForSeconds(2.5f);
        leftGuideManager.HideHandClick();
        rightGuideManager.HideHandClick();
        yield return new WaitForSeconds(5);
      }
    }

    /// <summary>
    /// Setting isHideGuide stops the loop in ShowHandGuide at its next check, and also makes a
    /// coroutine that has not yet started exit at once. The hands that are already visible are
    /// hidden here.
    /// </summary>
    void HideHandGuide()
    {
      isHideGuide = true;
      StopCoroutine(ShowHandGuide());

      if (leftGuideManager != null)
      {
        leftGuideManager.HideHandClick();
      }
      if (rightGuideManager != null)
      {
        rightGuideManager.HideHandClick();
      }
    }
  }
}

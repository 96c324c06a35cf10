/*
 * Runs the makeup tutorial hints: a blinking highlight of the face region for a category, a
 * repeating drag-hand hint that waits for idle time, and a finger hint while an item is dragged. A
 * category click stores the category and starts StartKeepTime. That waits 1.5 s on the first click
 * and 5 s after that, sets endPos, turns the character to the camera, then replays the drag hint
 * every 14 s. A finger down stops the drag hint and a finger up restarts the wait. Dragging an
 * item plays the finger from that button to the near target, and the paint-end signal stops it.
 * The stored category and endPos are shared by both hint kinds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;
using Game;

public class MakeupGuideControl : GameView
{
		[SerializeField]
		GameObject m_EyeColor;
		[SerializeField]
		GameObject m_EyeShadow;
		[SerializeField]
		GameObject m_EyeLine;
		[SerializeField]
		GameObject m_EyeBrow;
		[SerializeField]
		GameObject m_EyeLash;
		[SerializeField]
		GameObject m_Lip;
		[SerializeField]
		GameObject m_Cheek;
		[SerializeField]
		GameObject m_PattingDown;
		[SerializeField]
		GameObject m_PattingUp;

		/// <summary>
		/// The highlight object currently blinking. It stays set between calls so the next call can
		/// hide it.
		/// </summary>
		GameObject m_GuideTarget;
		Coroutine blink;

		# region //Cameraguide
		[SerializeField] CCGuideManager m_GuideManager;
		[SerializeField] Transform m_EyeBrowPos;
		[SerializeField] Transform m_EyePos;
		[SerializeField] Transform m_LipPos;
		[SerializeField] Transform m_CheekPos;
		[SerializeField] Transform m_PaintPos;
		TallenorMakeupCategory category;
		List<MakeupItemButton> itemButtonList; 
		[InjectAttribute]
		public DownEventSignal m_DownSingal { get;  set; }
		[InjectAttribute]
		public UpEventSignal m_UpEventSingal { get;  set; }
		[InjectAttribute]
		public MakeupCategoryClickSignal m_CategoryBtnClickSignal { get;  set; }
		[InjectAttribute]
		public MakeupItemDragStartSignal m_ItemDragStartSignal { get;  set; }
		[InjectAttribute]
		public TallenorMakeupPaintEndSignal m_PaintEndSignal { get;  set; }
		public Vector3 endPos;
		Coroutine hand;
		[SerializeField]
		Transform[] m_FarPos;
		public Transform AbsPos;
		protected override void AddListeners ()
		{
				base.AddListeners ();

				m_CategoryBtnClickSignal.AddListener(OnMakeupCategoryClick);
				m_ItemDragStartSignal.AddListener (OnMakeupItemStartDrag);
				m_PaintEndSignal.AddListener(OnItemEndDrag);
				m_DownSingal.AddListener(OnSceneDown);
				m_UpEventSingal.AddListener(OnSceneUP);

		}

		protected override void RemoveListeners ()
		{
				base.RemoveListeners ();
				m_CategoryBtnClickSignal.RemoveListener(OnMakeupCategoryClick);
				m_ItemDragStartSignal.RemoveListener (OnMakeupItemStartDrag);
				m_PaintEndSignal.RemoveListener(OnItemEndDrag);
				m_DownSingal.RemoveListener(OnSceneDown);
				m_UpEventSingal.RemoveListener(OnSceneUP);
				
		}
		#endregion

		#region //Gameguide


		public void PlayPosGuide(TallenorMakeupCategory category, int index = -1)
		{
				// A blink already running is stopped and its target hidden before another target
				// is chosen.
				if(blink != null)
				{
						StopCoroutine(blink);
						m_GuideTarget.SetActive(false);
				}
				switch(category)
				{
				// Painting uses the "up" highlight only for index 0 and the "down" one otherwise.
				// Lipstick and lipgloss share the lip highlight. A category with no case keeps the
				// previous target.
				case TallenorMakeupCategory.Painting:
						m_GuideTarget = m_PattingDown;
						if(index == 0)
						{
								m_GuideTarget = m_PattingUp;
						}
						break;
				case TallenorMakeupCategory.Cheek:
						m_GuideTarget = m_Cheek;
						break;
				case TallenorMakeupCategory.Eyelash:
						m_GuideTarget = m_EyeLash;
						break;
				case TallenorMakeupCategory.Eyeline:
						m_GuideTarget = m_EyeLine;
						break;
				case TallenorMakeupCategory.Eyebrow:
						m_GuideTarget = m_EyeBrow;
						break;
				case TallenorMakeupCategory.Eyeshadow:
						m_GuideTarget = m_EyeShadow;
						break;
				case TallenorMakeupCategory.Eyecolor:
						m_GuideTarget = m_EyeColor;
						break;
				case TallenorMakeupCategory.Lipstick:
				case TallenorMakeupCategory.Lipgloss:
						m_GuideTarget = m_Lip;
						break;
				default:
						break;
				}

			
				blink = StartCoroutine(Blink());

		}


		/// <summary>
		/// Six toggles 0.35 s apart last 2.1 s. If the target starts hidden it shows on toggles 1,
		/// 3 and 5, then it is hidden at the end.
		/// </summary>
		IEnumerator Blink()
		{
				int n = 0;
				while(n < 6)
				{
						yield return new WaitForSeconds(0.35f);
						m_GuideTarget.SetActive(!m_GuideTarget.activeSelf);
						n++;
				}
				m_GuideTarget.SetActive(false);
		}

		public void Stop()
		{
			// This stops every coroutine on this view, including the drag-hand and finger loops,
			// not just the blink.
			StopAllCoroutines ();

			if(m_GuideTarget != null)
				m_GuideTarget.SetActive(false);
		}

		#endregion


		void OnSceneDown(FingerDownEvent downEvent)
		{
				// Touching the scene cancels the pending or looping drag hint and stops the drag
				// animation now on screen.
				if(hand != null)
				{
						StopCoroutine(hand);
				}
				m_GuideManager.Drag.Stop();

		}
		void OnSceneUP(FingerUpEvent upEvent)
		{
				// On release the wait starts again, so the drag hint comes back 5 s later unless
				// the player touches again.
				hand = StartCoroutine(StartKeepTime());
		}

		bool m_FirstCategoryClick = true;
	/// <summary>
	/// The category is stored for InitTargetPosition. Only the first click in this view's life gets
	/// the shorter 1.5 s wait.
	/// </summary>
	void OnMakeupCategoryClick(MakeupCategoryButton pButton)
		{
				category = pButton.CategoryData.Category;
			if(m_FirstCategoryClick)
				{
					m_FirstCategoryClick = false;
					hand = StartCoroutine(StartKeepTime(true));
				}
			else
				{
					hand = StartCoroutine(StartKeepTime());
				}

		}

		IEnumerator StartKeepTime(bool isInit = false)
		{
				// StartCoroutine runs this body up to its first yield before returning. At this
				// point hand still holds the previous coroutine, which is stopped here.
				if(hand != null)
				{
						StopCoroutine(hand);
				}
				if(isInit)
				{
						yield return new WaitForSeconds(1.5f);		
				}
				if(!isInit)
				{
						yield return new WaitForSeconds(5);
				}
				// Far targets are allowed here. The finger hint always uses near ones.
				InitTargetPosition(category, false);
				GetComponentInParent<GameMakeupFaceAndEyeSceneManage>().MakeCharacterFaceToCamera();
				// This loop never ends by itself. It stops through OnSceneDown, a new
				// StartKeepTime, or Stop.
				while(true)
				{
						// The nearest button is looked up again on each pass. endPos is read on
						// each pass too, so a later PlayFinger can change where it points.
						m_GuideManager.Drag.Play(GetNearestItemButton().position, endPos, false);
						yield return new WaitForSeconds(14f);
				}

		}

		void InitTargetPosition(TallenorMakeupCategory _category, bool noFar = false)
		{
				// When the main camera's z is above 0.7, m_FarPos is used, so it needs at least
				// four entries. Painting shares far entry 2 with cheek. Any other category leaves
				// endPos unchanged.
				if(Camera.main.transform.position.z > 0.7f && !noFar)
				{
						switch(_category)
						{
						case TallenorMakeupCategory.Eyebrow:
								endPos = m_FarPos[0].position;
								break;
						case TallenorMakeupCategory.Eyecolor:
						case TallenorMakeupCategory.Eyelash:
						case TallenorMakeupCategory.Eyeline:
						case TallenorMakeupCategory.Eyeshadow:
								endPos = m_FarPos[1].position;
								break;
						case TallenorMakeupCategory.Cheek:
								endPos = m_FarPos[2].position;
								break;
						case TallenorMakeupCategory.Lipgloss:
						case TallenorMakeupCategory.Lipstick:
								endPos = m_FarPos[3].position;
								break;
						case TallenorMakeupCategory.Painting:
							endPos = m_FarPos[2].position;
							break;
						}
				}
				else
				{
						switch(_category)
						{
						case TallenorMakeupCategory.Eyebrow:
								endPos = m_EyeBrowPos.position;
								break;
						case TallenorMakeupCategory.Eyecolor:
						case TallenorMakeupCategory.Eyelash:
						case TallenorMakeupCategory.Eyeline:
						case TallenorMakeupCategory.Eyeshadow:
								endPos = m_EyePos.position;
								break;
						case TallenorMakeupCategory.Cheek:
								endPos = m_CheekPos.position;
								break;
						case TallenorMakeupCategory.Lipgloss:
						case TallenorMakeupCategory.Lipstick:
								endPos = m_LipPos.position;
								break;
						case TallenorMakeupCategory.Painting:
							endPos = m_PaintPos.position;
							break;
						}
				}

		}

		/// <summary>
		/// Only vertical distance to AbsPos counts. Example: AbsPos y 3 and buttons at y 1, 2.5 and
		/// 5 picks the one at 2.5. An empty list returns null.
		/// </summary>
		Transform GetNearestItemButton()
		{
					itemButtonList = GetComponentInParent<GameMakeupUIControl>().ButtonList;

					float nearestDistance = 1000000;
					 Transform target = null;
					foreach (var item in itemButtonList)
					{
						var distance = Mathf.Abs(AbsPos.position.y - item.transform.position.y);
						if(distance < nearestDistance)
						{
							 nearestDistance = distance;
							target = item.transform;
						}
				 	}
					
					return target;
		}


		void OnMakeupItemStartDrag( MakeupItemButton pButton) {
				
				PlayFinger(pButton.transform);
		}
		
		void OnItemEndDrag( TallenorMakeupCategory _category)
		{
				StopFinger();
		}


		# region //Finger
		public void PlayFinger(Transform start)
		{
				// The near target for the stored category is always used for the finger, whatever
				// the camera distance.
				InitTargetPosition(category, true);
				finger = StartCoroutine(PlayFingerEffect(start));
				m_InFingerGuide = true;
		}
		Coroutine finger;
		bool m_InFingerGuide;
		/// <summary>
		/// Traced, keepTime goes 3→2, 2→1, 1→0, then resets to 3. Each pass shows the finger, waits
		/// 2 s, then 5 s, so it repeats every 7 s.
		/// </summary>
		IEnumerator PlayFingerEffect(Transform start)
		{
				int keepTime = 3;
				while (true)
				{
						if(keepTime > 0)
						{
								keepTime --;
						
								m_GuideManager.ShowFinger(start.position, endPos, false);
								yield return new WaitForSeconds(2);
						}
						if(keepTime == 0)
						{
								keepTime = 3;
						}
				
						yield return new WaitForSeconds(5);
				}
		}

		public void StopFinger()
		{
				// The flag ensures the guide manager is stopped only when a finger hint was
				// started.
				if(m_InFingerGuide)
				{
						if(finger != null)
						StopCoroutine(finger);
						m_GuideManager.Stop();
						m_InFingerGuide = false;
				}
		}
		#endregion
}

/*
 * Steers a hint hand, MakeupGestureMove, toward the face area for a makeup category and toward the
 * item list. OnMakeupCategoryClick sets the hand's target and restarts its loop, and a finger-down
 * stops it. A finger-up restarts the loop and, after three seconds, moves the hand to the item
 * button closest in height. Target positions come from scene transforms, one per face area.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class MakeupGestureManager : TabTale.GameView
    {
        [Inject]
        public ZenmeNia.DownEventSignal m_DownSingal { get; set; }
        [Inject]
        public ZenmeNia.UpEventSignal m_UpEventSingal { get; set; }

       [SerializeField]
       private MakeupGestureMove makeupGestureMove;

        [SerializeField]
        private Transform m_EyeBrowPos;
        [SerializeField]
        private Transform m_EyePos;
        [SerializeField]
        private Transform m_LipPos;
        [SerializeField]
        private Transform m_CheekPos;
        [SerializeField]
        private Transform m_PaintPos;

        TallenorMakeupCategory category;

        List<MakeupItemButton> itemButtonList;


        protected override void AddListeners()
        {
            base.AddListeners();
        }
        protected override void RemoveListeners()
        {
            base.RemoveListeners();
        }

        void OnMakeupCategoryClick(MakeupCategoryButton pButton)
        {
            category = pButton.CategoryData.Category;
            InitTargetPosition(category);
            makeupGestureMove.StartGesture(true);
        }
        private void OnSceneDown(FingerDownEvent downEvent)
        {
            makeupGestureMove.stop();
        }

        private void OnSceneUP(FingerUpEvent upEvent)
        {
            StartCoroutine(StartKeepTime());
        }

        /// <summary>
        /// StartGesture(true) waits 5 s before the hand records its origin. Moving the hand at 3 s
        /// therefore makes the nearest button the origin for the following rounds.
        /// </summary>
        IEnumerator StartKeepTime()
        {
            makeupGestureMove.StartGesture(true);
            yield return new WaitForSeconds(3f);
            makeupGestureMove.transform.position = GetNearestItemButton().position;
        }



        /// <summary>
        /// Eye categories share one target and lip categories share another. A category outside
        /// these cases leaves m_ToPos as it was. Positions are in world space and are read at call
        /// time.
        /// </summary>
        void InitTargetPosition(TallenorMakeupCategory _category)
        {
            Debug.LogError(_category.ToString());
            switch (_category)
	        {
		        case TallenorMakeupCategory.Eyebrow:
                    {
                        makeupGestureMove.m_ToPos = m_EyeBrowPos.position;
                        break;
                    }
                case TallenorMakeupCategory.Eyecolor: 
                case TallenorMakeupCategory.Eyelash: 
                case TallenorMakeupCategory.Eyeline:
                case TallenorMakeupCategory.Eyeshadow:
                    {
                        makeupGestureMove.m_ToPos = m_EyePos.position;
                        break;
                    }
                case TallenorMakeupCategory.Cheek:
                    {
                        Debug.LogError("cheek");
                        makeupGestureMove.m_ToPos = m_CheekPos.position;
                        break;
                    }
                case TallenorMakeupCategory.Lipgloss: 
                case TallenorMakeupCategory.Lipstick:
                    {
                        Debug.LogError("lip");
                        makeupGestureMove.m_ToPos = m_LipPos.position;
                        break;
                    }
                case TallenorMakeupCategory.Painting:
                    {
                        makeupGestureMove.m_ToPos = m_PaintPos.position;
                        break;
                    }
	        }
        }

        /// <summary>
        /// Only vertical distance counts: with the hand at y 300 and buttons at 280 and 350, the
        /// one at 280 wins with a distance of 20. Ties keep the earlier button because the test is
        /// strict. The list is fetched from the parent UI control on each call.
        /// </summary>
        Transform GetNearestItemButton()
        {
            itemButtonList = GetComponentInParent<GameMakeupUIControl>().ButtonList;
            float nearestDistance = 1000000f;
            Transform nearest = null;
            foreach(MakeupItemButton button in itemButtonList)
            {
                float distance = Mathf.Abs(transform.position.y - button.transform.position.y);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = button.transform;              
                }
            }
            return nearest;
        }
    }
}

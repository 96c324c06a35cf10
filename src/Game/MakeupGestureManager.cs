using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// Moves the hand hint toward the face part that matches the chosen category and restarts it
    /// after a finger is lifted.
    /// </summary>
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

        List<MakeupItemButton> itemDataList;


        protected override void AddListeners()
        {
            base.AddListeners();
        }
        protected override void RemoveListeners()
        {
            base.RemoveListeners();
        }

        void getMakeupCategoryButton(MakeupCategoryButton pButton)
        {
            category = pButton.CategoryData.Category;
            InitTargetPosition(category);
            makeupGestureMove.StartGesture(true);
        }
        private void OnSceneDown(FingerDownEvent downEvent)
        {
            makeupGestureMove.stop();
        }

        private void OnSceneUP(FingerUpEvent downEvent)
        {
            StartCoroutine(StartKeepTime());
        }

        IEnumerator StartKeepTime()
        {
            makeupGestureMove.StartGesture(true);
            yield return new WaitForSeconds(3f);
            // After 3 s the hand returns to the item button closest in height to this object.
            makeupGestureMove.transform.position = InitStartPosition().position;
        }



        void InitTargetPosition(TallenorMakeupCategory _category)
        {
            // Logs at error level on every call.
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

        Transform InitStartPosition()
        {
            // Starts from a large sentinel so the first button always wins; an empty list returns
            // null.
            itemDataList = GetComponentInParent<GameMakeupUIControl>().ButtonList;
            float value = 1000000f;
            Transform ft = null;
            foreach(MakeupItemButton tf in itemDataList)
            {
                float ng = Mathf.Abs(transform.position.y - tf.transform.position.y);
                if (ng < value)
                {
                    value = ng;
                    ft = tf.transform;              
                }
            }
            return ft;
        }
    }
}

/*
 * Drops score stars into five slots and sends them on to a title target. A create-star signal
 * starts a coroutine that splits a score across stars dropped 0.4 seconds apart. Each star stays
 * in a list until its start-move callback removes it. Stars leave their slot when a drag passes
 * over them or a collect signal moves all of them. Each star's end-move callback is the score
 * callback from the caller.
 */
using UnityEngine;
using System.Collections;
using Game;
using ZenmeNia;
using System.Collections.Generic;

public class GoldAddStarControl : TabTale.GameView {
    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }

    [Inject]
    public GoldCreateAddStarSignal crateStarSignal { get; set; }

    [Inject]
    public GameCollectStarSignal collectStarSignal { get; set; }

    [SerializeField]
    GameObject Title_Star;

    [SerializeField]
    GameObject StarTempRoot;

    /// <summary>
    /// Stars created and not yet removed through RemoveStar; GetRandomIndex reads their KeyIndex
    /// values to find free slots.
    /// </summary>
    List<GameMoveStar> mListStars = new List<GameMoveStar>();
    /// <summary>
    /// Local positions of the five drop slots, 100 units apart on x; slot indices 0 to 4 point into
    /// this array.
    /// </summary>
    Vector3[ ] mStatusValueObjsPos = {
        new Vector3( -200,-5),
        new Vector3( -100,-5),
        new Vector3( 0,-5),
        new Vector3( 100,-5),
        new Vector3( 200,-5)
    };

    /// <summary>
    /// Score callback from the latest CreateStar request, given to each new star as its end-move
    /// callback.
    /// </summary>
    System.Action<int> AddScore = null;
    int NeedAddStatusValue = 0;    //記錄需要增加的數量

    Camera renderCamera;
    /// <summary>
    /// True while StartPlayStar is dropping stars; CreateStar ignores new requests meanwhile rather
    /// than queueing them.
    /// </summary>
    bool IsPlayStar = false;

    protected override void Start() {
        mListStars = new List<GameMoveStar>();
        // Camera of the enclosing Canvas, used by OnSceneDrag to pick stars under the pointer.
        renderCamera = this.GetComponentInParent<Canvas>().worldCamera;
        base.Start();
    }

    protected override void AddListeners() {
        // Forced on while the listeners are registered, and turned off again in RemoveListeners.
        TallenorMainController.FingerControl.ForceEnable = true;
        crateStarSignal.AddListener(CreateStar);
        collectStarSignal.AddListener(CollectAllStars);
        dragGestureSignal.AddListener( OnSceneDrag );
        base.AddListeners();
    }

    protected override void RemoveListeners() {
        base.RemoveListeners();
        crateStarSignal.RemoveListener(CreateStar);
        collectStarSignal.RemoveListener(CollectAllStars);
        dragGestureSignal.RemoveListener(OnSceneDrag);
        TallenorMainController.FingerControl.ForceEnable = false;
    }

    protected void CreateStar( int starCount, int targetScore, System.Action<int> onAddScore ) {
        if( IsPlayStar ) return;
        AddScore = onAddScore;                                          //分數變化消息
        StartCoroutine( StartPlayStar( starCount, targetScore ) );     //掉落星星數量、增加的分數
    }

    /// <summary>
    /// Picks a slot that no tracked star holds; when all five are taken, any slot may be reused.
    /// </summary>
    int GetRandomIndex() {
        int rndIndex = 0;
        List<int> NotUseIndex = new List<int>() {
            0,
            1,
            2,
            3,
            4,
        };
        foreach(GameMoveStar star in mListStars) {
            if( NotUseIndex.Contains( star.KeyIndex ) ) {
                NotUseIndex.Remove( star.KeyIndex );
            }
        }

        int count = NotUseIndex.Count;
        if( count == 0 ) {
            return CCRandom.Range( 0, 5 );
        }
        // Unity's integer Random.Range excludes its max, so the draw stays within the free list.
        rndIndex = NotUseIndex[Random.Range( 0, count )];
        return rndIndex;
    }

    IEnumerator StartPlayStar( int starCount, int targetScore ) {
        NeedAddStatusValue += targetScore;
        // A pending total of zero or less stops here, before IsPlayStar is set.
        if( NeedAddStatusValue <= 0 ) yield break;

        IsPlayStar = true;

        // Example: 3 stars and 10 points give 3, then 3, then the last star takes the remaining 4,
        // so the stars add up to targetScore.
        int starValue = ( targetScore / starCount );

        while( 0 < starCount ) {
            if( starCount == 1 ) {
                starValue = targetScore;
            }
            starCount--;

            // 創建掉落的星星
            CreatDropStar( starValue );

            // 數字歸零
            targetScore -= starValue;

            yield return new WaitForSeconds( 0.4f );
        }

        IsPlayStar = false;
    }

    protected void CreatDropStar(int starValue) {
        int rndIndex = GetRandomIndex();

        Vector3 pos = mStatusValueObjsPos[rndIndex];
        float rndOffSetX = Random.Range( -20f, 20f );

        // An offset of up to 20 units keeps stars that share a slot from stacking exactly.
        pos += new Vector3( rndOffSetX, 0f );

        GameObject starobj = TallenorLoad.Instantiate("GoldAddStar", StarTempRoot.transform, TallenorLoad.TransStayOption.Non );
        starobj.SetActive( true );
        starobj.transform.localScale = Vector3.one;
        starobj.transform.localPosition = pos;

        // As the last sibling, the newest star draws on top of the earlier ones.
        starobj.transform.SetAsLastSibling();

        GameMoveStar comStar = starobj.GetComponentInChildren<GameMoveStar>();
        comStar.init( pos, Title_Star.transform, starValue, rndIndex );
        // The star drops out of tracking through RemoveStar, so it no longer blocks its slot.
        comStar.StartMoveEvent = RemoveStar;
        comStar.EndMoveEvent = AddScore;
        mListStars.Add( comStar );
    }

    public void RemoveStar(GameMoveStar pStar) {
        if( mListStars.Contains( pStar ) ) {
            mListStars.Remove( pStar );
        }
    }

    /// <summary>
    /// Sends every star still waiting in its slot to the title.
    /// </summary>
    void CollectAllStars() {
        // Loops over a copy, so the list can shrink during the loop if a star's callback removes
        // it.
        foreach( GameMoveStar star in mListStars.ToArray() ) {
            star.MoveToEnd();
        }
    }

    private void OnSceneDrag( DragGesture pDragGesture ) {
        switch( pDragGesture.Phase ) {
            case ContinuousGesturePhase.Started://开始
            case ContinuousGesturePhase.Updated://正在ing
                        
                // While a drag starts or moves, every star under the pointer is sent on; ending
                // the drag does nothing.
                List<GameMoveStar> stars = CCCollider.GetComponents<GameMoveStar>( renderCamera, Input.mousePosition );
                foreach( GameMoveStar star in stars ) {
                    star.MoveToEnd();
                }
                break;
            case ContinuousGesturePhase.Ended://完毕
                break;
        }
    }
}

/*
 * Routes touch input in the dressup scene to either the camera or the current role. Each
 * finger-down records whether the touch hit the role-rotation collider or the UI collider, and the
 * drag handler reads those flags to choose its action. A drag that starts away from the role
 * orbits the camera, while a mostly horizontal drag that starts on the role spins the role about
 * its Y axis. On start it spawns a drag hint, enables the drag gesture and eases the camera to its
 * normal position. When a dressup category finishes loading, the camera moves to a preset framing
 * for "accessories" or "shoes", and to the normal position for any other category.
 */
using UnityEngine;
using ZenmeNia;

using TabTale;
using Game;


public class GameDressupCameraController:GameView {
	
	#region property
	
	[Inject]
	public DownEventSignal m_DownSingal{ get; set; }
	
	[Inject]
	public GameDressupCategoryBtnLoadFinishSignal dressupCategoryBtnLoadFinishSignal{ get; set; }
	
	[Inject]
	public GameGlobalData m_GameData{ get; set; }
	
	private Camera m_MainCamera;
	public Camera MainCamera {
		get {
			if (m_MainCamera == null) {
				return m_MainCamera = UnityEngine.Camera.main;
			}
			return m_MainCamera;
		}
	}
	
	private TallenorRoleEntity curRole;
	/// <summary>
	/// Looks the role up from the parent GameDressupSceneManage on first read and keeps the cached
	/// reference after that.
	/// </summary>
	public TallenorRoleEntity m_CurRole {
		get { 
			if (curRole == null)
				return curRole = GetComponentInParent<GameDressupSceneManage> ().CurRole;
			return curRole;
		}
	}
	
	[SerializeField]
	private GameTouchControl m_TouchControl;
	/// <summary>
	/// 拖拽手指提示
	/// </summary>
	private GameObject dressGuide;
	
	[SerializeField]
	private GameMapCameraControl m_CameraControl;
	
	[SerializeField]
	private GameDressupSceneManage dressupSceneManager;
	
	[SerializeField]
	private Collider m_UICollider;
	
	[SerializeField]
	private Collider m_RorateCollider;
	#endregion
	
	#region property
	/// <summary>
	/// Both touch flags are rewritten on every finger-down and read during the following drag.
	/// </summary>
	private bool isPlayerTouched;
	
	private bool isUGUITouched;
	
	private bool m_IsDragRotating;
	
	private Vector3 m_CameraFollowTargetNormalOffset;
	
	#endregion
	
	protected override void Start ()
	{
		base.Start ();
		
		dressGuide = TallenorLoad.InstantiateOrCreate ("character_rotate_arrow", transform, TallenorLoad.TransStayOption.Local);
		
		InitTouchControl ();
		
		//return camera to nromal pos
		m_CameraControl.MoveCameraToNormalPos (2f, () => {
			m_CameraFollowTargetNormalOffset = m_CameraControl.CameraFollow.FollowTargetOffset;
		});
	}
	
	#region event
	protected override void AddListeners ()
	{
		base.AddListeners ();
		
		m_DownSingal.AddListener (OnSceneDown);
		
		dressupCategoryBtnLoadFinishSignal.AddListener (OnDressupCategoryBtnLoadFinish);
		
	}
	
	protected override void RemoveListeners ()
	{
		base.RemoveListeners ();
		
		m_DownSingal.RemoveListener (OnSceneDown);
		
		dressupCategoryBtnLoadFinishSignal.RemoveListener (OnDressupCategoryBtnLoadFinish);
	}
	#endregion
	
	#region InitTouchControl
	void InitTouchControl ()
	{
		if (m_TouchControl == null)
			m_TouchControl = gameObject.GetOrAddComponent<GameTouchControl> ();
		
		m_TouchControl.EnabledGesture<DragGesture> (TallenorGestureType.Drag, OnSceneDrag);
	}
	#endregion
	
	void OnSceneDown (FingerDownEvent downEvent)
	{
		// Both colliders are tested through the UI camera, so the two flags are independent and
		// can both be true.
		isPlayerTouched = CCCollider.IsTouchCollider (TallenorMainController.UICamera, m_RorateCollider);
		
		isUGUITouched = CCCollider.IsTouchCollider (TallenorMainController.UICamera, m_UICollider);
	}
	
	void OnSceneDrag (DragGesture pDragGesture)
	{
		// A drag that began on the UI collider is ignored for every phase, including Ended, so the
		// flag keeps its value until the next finger-down.
		if (isUGUITouched) {
			return;
		}
	
		switch (pDragGesture.Phase) { 
			case ContinuousGesturePhase.Started:
				if (!isPlayerTouched) {
					// Sets camera follow damping to 4 while the drag orbits the camera, and the
					// Ended phase sets it to 1.5.
					m_CameraControl.CameraFollowDumpping = 4;
				} else {
					// The axis is locked by the first movement of the drag. For example, a delta
					// of (5, 2) enables rotation, while (1, 3) disables it, so that drag does
					// nothing to the role.
					m_IsDragRotating = Mathf.Abs (pDragGesture.DeltaMove.x) > Mathf.Abs (pDragGesture.DeltaMove.y);
					
					if (m_IsDragRotating) {
						// stop current animation for rotation
						CCAction.Stop (m_CurRole.gameObject);
					}
				}
				break;
			case ContinuousGesturePhase.Updated:						
				if (!isPlayerTouched) {
					m_CameraControl.RotateCamera (pDragGesture.DeltaMove);
				} else {
					// Rotation is skipped while any LeanTween runs on the role object.
					if (!isUGUITouched && !LeanTween.isTweening (m_CurRole.gameObject)) {
						if (m_GameData.canRotate && m_IsDragRotating) {
							// Turns the role half a degree per unit of horizontal drag, with the
							// sign flipped. For example, x = 20 gives -10 degrees, and the hint is
							// destroyed on the first real rotation.
							m_CurRole.transform.Rotate (0, -pDragGesture.DeltaMove.x * 0.5f, 0);
							if (dressGuide != null) {
								Destroy (dressGuide);
							}
						}
					}
				}
				break;
			case ContinuousGesturePhase.Ended:
				if (!isPlayerTouched) {
					m_CameraControl.ResumeCameraToNormalPos ();
					m_CameraControl.CameraFollowDumpping = 1.5f;
				}
	
				isUGUITouched = false;
				break;
		}
	}
	
	void OnScenePinch (PinchGesture pPinchGesture)
	{
		if (isUGUITouched) {
			return;
		}
	
		switch (pPinchGesture.Phase) {
			case ContinuousGesturePhase.Started:
				m_CameraControl.CameraFollowDumpping = 4;
				break;
			case ContinuousGesturePhase.Updated:
				m_CameraControl.ZoomCamera (pPinchGesture.Delta);
				break;
			case ContinuousGesturePhase.Ended:
				m_CameraControl.CameraFollowDumpping = 1.5f;
				m_CameraControl.ResumeCameraToNormalPos ();
				break;
		}
	}
	
	void OnDressupCategoryBtnLoadFinish (TallenorDressupCategoryData data)
	{
		// Cancels tweens on the camera parent and re-enables its follow component before the new
		// move starts.
		LeanTween.cancel (MainCamera.transform.parent.gameObject);
		MainCamera.transform.parent.GetComponent<TallenorSceneObjectFollow> ().enabled = true;
		
		if (data.CategoryID == "accessories") {
			m_CameraControl.MoveCamera (new Vector3 (-0.201f, 1.436f, 1.316f),
				new Vector3 (3.64f, 172f, 0), 
				1f, null);
		} else if (data.CategoryID == "shoes") {
			m_CameraControl.MoveCamera (new Vector3 (-0.202f, 0.455f, 1.299f),
				new Vector3 (10.18f, 172f, 0), 
				1f, null);
		} else {
			m_CameraControl.MoveCameraToNormalPos (1f, null);
		}
	}
	
	void TweenCameraFollowTargetOffset (Vector3 toOffset)
	{
		TallenorSceneObjectFollow cameraFollow = m_CameraControl.CameraFollow;
		if (cameraFollow.FollowTargetTrans == null) {
			return;
		}
		
		LeanTween.cancel (cameraFollow.gameObject);
		cameraFollow.followDumpping.Used = false;
		
		LeanTween.value (cameraFollow.gameObject, (Vector3 offset) => {
			cameraFollow.FollowTargetOffset = offset;
		}, cameraFollow.FollowTargetOffset, toOffset, 0.75f)
			.setEase (LeanTweenType.easeOutQuad)
			.onComplete = () => {
				cameraFollow.followDumpping.Used = true;
			};
	}
}

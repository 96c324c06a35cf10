/*
 * A sticker placed on the photo, whose scale and close handles show only while it is selected.
 * Selecting one sticker deselects the others in contestData.Stickers and brings it to the front. A
 * blank-area click deselects it, and the close button removes it from the list and destroys it.
 * Every frame, the scale handle's local position sets the size and rotation of the content, the
 * frame and both handles; CreateStickerSaveInfo records the resulting position, size and rotation
 * together with the file name.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using ZenmeNia;

namespace Game
{
	public class ContestStickerOperateItemView : GameView
	{
		#region Inject
		[Inject]
		public ContestData contestData { get; set; }

		[Inject]
		public TallenorUIButtonClickSignal uiButtonClickSignal{ get; set; }
		#endregion

		#region SerializeField
		[SerializeField]
		private Image m_ContentImage;

		[SerializeField]
		private GameObject Content;

		[SerializeField]
		private GameObject btnScale;

		[SerializeField]
		private GameObject btnClose;

		[SerializeField]
		private GameObject Frame;
		#endregion

		private int m_Index = -1;
		private bool isLoad = false;

		private bool m_isSelected = false;

		/// <summary>
		/// The setter refreshes the handles only when the value actually changes.
		/// </summary>
		public bool isSelected {
			set {
				if (m_isSelected != value) {
					m_isSelected = value;
					UpdateSelectStatus ();
				}
			}
			get {
				return m_isSelected;
			}
		}

		protected override void AddListeners() {
			base.AddListeners ();
			uiButtonClickSignal.AddListener (OnUIButtonClick);
		}
		protected override void RemoveListeners() {
			base.RemoveListeners ();
			uiButtonClickSignal.RemoveListener (OnUIButtonClick);
		}

		protected override void Start ()
		{
			base.Start ();
			UpdateImage();
		}

		public void SetData(int index){
			m_Index = index;
			UpdateImage();
		}

		public ContestStickerSaveInfo CreateStickerSaveInfo() {
			return new ContestStickerSaveInfo () {
				fileName = contestData.stickerFileNames [m_Index],
				postion = transform.localPosition,
				size = Content.GetComponent<RectTransform> ().GetSize (),
				rotation = Content.transform.localEulerAngles
			};
        }

		private void UpdateImage() {
			if (m_Index != -1 && !isLoad) {
				isLoad = true;
				string path = "Stickers/" + contestData.stickerFileNames[m_Index];
				m_ContentImage.sprite = Resources.Load<Sprite>(path);
				UpdateSelectStatus();
			}
		}

		protected void OnUIButtonClick(TallenorUINormalButton button){
			// Unselected stickers ignore button clicks, so only the selected one reacts to a blank
			// click or to the close button.
			if(!isSelected){
				return;
			}
			if (button.ButtonKey == "btnFilterBlank") {
				isSelected = false;
			}else if(button.ButtonKey == "btnOperateClose"){
				contestData.Stickers.Remove(this);
				Destroy (this.gameObject);
			}
		}

		private void UpdateSelectStatus() {
			btnScale.SetActive (isSelected);
			btnClose.SetActive (isSelected);
			Frame.SetActive (isSelected);
			if (isSelected) {
                transform.SetAsLastSibling();
				contestData.Stickers.ForEach (item => {
					// Entries whose GameObject is gone, and this sticker itself, are skipped.
					if (item.gameObject != null && item.gameObject != gameObject) {
						item.isSelected = false;
					}
				});
			}
		}

		private void Update() {
			Vector3 scalePos = btnScale.transform.localPosition;
			// The scale handle sits on a corner, so its distance divided by √2 is half the side: a
			// handle at (50,-50) is 70.7 away, which gives a 100x100 square.
			float wh = scalePos.magnitude / 1.414f * 2f;
			Vector3 sizeDelta = new Vector2 (wh, wh);
			Frame.GetComponent<RectTransform>().SetSize(sizeDelta);
			Content.GetComponent<RectTransform> ().SetSize (sizeDelta);
			// The close handle mirrors the scale handle through the centre.
			btnClose.transform.localPosition = new Vector3(-scalePos.x, -scalePos.y, 0F);
			// The angle is measured from the default corner (50,-50). Moving the handle to (50,50)
			// gives a cross z above 0 and an angle of 90, returned as -90 and applied as a z
			// rotation of 90, so the content turns the same way the handle moved.
			float angle = VectorAngle (new Vector2 (50f, -50f), new Vector2 (scalePos.x, scalePos.y));
			Content.transform.localEulerAngles = new Vector3 (0f, 0f, -angle);
			Frame.transform.localEulerAngles = new Vector3 (0f, 0f, -angle);
			btnClose.transform.localEulerAngles = new Vector3 (0f, 0f, -angle);
			btnScale.transform.localEulerAngles = new Vector3 (0f, 0f, -angle);
		}

		private float VectorAngle(Vector2 from, Vector2 to) {
			Vector3 cross = Vector3.Cross (from, to);
			float angle = Vector2.Angle(from, to);
			return cross.z > 0 ? -angle : angle;
		}
	}
}

/*
 * Prepares the current role's character for the salon and later restores it. InitCharacter must
 * run first: it sets the salon animator and standby pose, records the worn hair id and its
 * original texture, puts on hair style 1, hides glasses, attaches a hair particle to the head
 * bone, and adds mesh colliders to head and body. During the steps the all-item view adds and
 * removes the blow-dry hair and water models, and the blow animation drives both. ResetHair undoes
 * the setup and, if the hair changed, saves it; the static SaveHair and LoadHair keep the hair
 * texture in a file and its id in PlayerPrefs so another role can load it later.
 */
using ZenmeNia;
using Game;
using System.IO;

using UnityEngine;

public class HairSalonRoleControl : TabTale.GameView
{
	[Inject]
	public TallenorRoleControl m_RoleControl {get;set;}

	[SerializeField]
	private Transform m_HairRoot;

	private HairMoveAnimationControl m_MoveHair;
	private HairMoveAnimationControl m_MoveWater;
	private HairSalonDyeWaterHideControl m_HeadWater;
	/// <summary>
	/// Set only by AddMoveWater; null before that.
	/// </summary>
	public HairSalonDyeWaterHideControl HeadWater {get {return m_HeadWater;}}
	private ParticleSystem m_HairParticle;


	public SkinnedMeshRenderer HairRenderer {get { return m_HairRenderer;}}
	private GameObject m_FakeHair;

	private TallenorRoleEntity m_Role;
	public TallenorRoleEntity Role{get{return m_Role;}}
	/// <summary>
	/// Assigned only inside the dress-item callbacks of the SetHair overloads, so it is null until
	/// one of them has run.
	/// </summary>
	private SkinnedMeshRenderer m_HairRenderer;
	private Texture m_OriginTexture;
	/// <summary>
	/// The hair id that ResetHair restores or saves: the originally worn hair after InitCharacter,
	/// replaced by SetHair when updateKey is true.
	/// </summary>
	private string shape_id;//基础数据

	/// <summary>
	/// Marks that shape or color changed; ResetHair uses it to choose between restoring the
	/// original hair and saving the new one.
	/// </summary>
	public bool hair_updated=false;
	
	private MeshCollider m_HeadCollider;
	private MeshCollider m_BodyCollider;

	public MeshCollider HeadCollider{get{return m_HeadCollider;}}
	public MeshCollider BodyCollider{get{return m_BodyCollider;}}
	
	
	protected override void AddListeners()
	{
		base.AddListeners();
	}
	
	protected override void RemoveListeners()
	{
		base.RemoveListeners ();
	}

	protected override void Start()
	{
		base.Start();
		
	}
	
	public void InitCharacter()
	{
		m_Role = m_RoleControl.CurRole;
		m_Role.gameObject.SetActive(true);
		m_Role.Animation.SetCrossEnable(true);
		m_Role.Animation.SetAnimationData(new HairSalonAnimationData());
		m_Role.Animation.SetAnimatorController("hairsalon_animator");
		m_Role.Animation.Play("salon_standby");
		
		var ids = m_Role.Dress.GetDressIdsByCategory("hair");
		// Takes the first hair id; the role must wear at least one hair item.
		shape_id = ids[0];
		var model = m_Role.Dress.GetDressItem(shape_id);
		// Kept so ResetHair can put the original texture back when nothing was changed.
		m_OriginTexture = model.ItemRenderers[0].material.GetTexture("_MainTex");
		
		// If style 1 is already worn, it is removed first and added again in the removal callback;
		// otherwise it is added directly. In both cases updateKey is false, so shape_id keeps the
		// original id.
		if (model.ItemHolder.id == "girl_hair_001_001")
		{
			m_Role.Dress.RemoveDressItem("girl_hair_001_001",()=>
			                             {
				SetHair(1,false);
			});
		}
		else
		{
			SetHair(1,false);
		}
		
		// Glasses stay hidden for the session and are shown again in ResetHair.
		m_Role.Dress.SetDressItemsActiveByCoverLayer(TallenorDressCoverLayer.Head_Glasses,false);
		//添加粒子效果
		m_HairParticle = TallenorLoad.Instantiate<ParticleSystem>("hairParticle",
		                                                      m_Role.Body.GetBone(TallenorRoleBoneID.Head),TallenorLoad.TransStayOption.Non);
		
		//添加碰撞
		var headRend = m_Role.Body.GetRenderer(TallenorRoleRendererID.Head);
		// Colliders use the renderers' shared meshes and are destroyed again in ResetHair.
		m_HeadCollider = headRend.gameObject.AddComponent<MeshCollider>();
		m_HeadCollider.sharedMesh = headRend.sharedMesh;
		
		var bodyRend = m_Role.Body.GetRenderer(TallenorRoleRendererID.Body);
		m_BodyCollider = bodyRend.gameObject.AddComponent<MeshCollider>();
		m_BodyCollider.sharedMesh = bodyRend.sharedMesh;
		
	}

	public void AddMoveHair()
	{
		// Needs m_HairRenderer to be set, because the real hair is hidden while the fake moving
		// hair is shown.
		m_FakeHair = TallenorLoad.Instantiate("hair/blow_hair",m_HairRoot,TallenorLoad.TransStayOption.Non);
		m_MoveHair = m_FakeHair.GetComponent<HairMoveAnimationControl>();
		
		m_HairRenderer.gameObject.SetActive(false);
	}
	
	public void RemoveMoveHair()
	{
		// The fake hair is only deactivated; another AddMoveHair call instantiates a new one.
		if(m_FakeHair!=null){m_FakeHair.gameObject.SetActive(false);}
		m_HairRenderer.gameObject.SetActive(true);
	}
	
	public void AddMoveWater()
	{
		var go = TallenorLoad.Instantiate("hair/blow_water",m_HairRoot,TallenorLoad.TransStayOption.Local);
		// Both controls are looked up among the children of the loaded water prefab.
		m_MoveWater = go.GetComponentInChildren<HairMoveAnimationControl>();
		m_HeadWater = go.GetComponentInChildren<HairSalonDyeWaterHideControl>();
	}


	/// <summary>
	/// Needs AddMoveHair and AddMoveWater to have run first, since both moving controls are used.
	/// </summary>
	public void PlayBlowAnimation(HailsalonAnimationType type)
	{
		switch (type)
		{
			case HailsalonAnimationType.Start:
			{
				m_MoveWater.beginStart();
				m_MoveHair.beginStart();
			}
				break;
			case HailsalonAnimationType.End:
			{
				m_MoveWater.beginEnd();
				m_MoveHair.beginEnd();
			}
				break;
		}
	}
	


	
	public void PlayFinishedEffect()
	{
		// Simulate(0) resets the particle to its start, so each call replays the effect from the
		// beginning.
		m_HairParticle.Simulate(0f);
		m_HairParticle.Play();
	}
	
	public void SetHair(int index,bool updateKey = true)
	{
		// Example: index 1 gives girl_hair_001_001 and index 12 gives girl_hair_012_001.
		var hairId = string.Format("girl_hair_{0:D3}_001",index);
		m_Role.Dress.AddDressItem(hairId, (modelSet) =>
		                          {
			m_HairRenderer = modelSet.ItemRenderers[0];
		});
		
		// Init passes false so the recorded original id and the changed flag are left alone.
		if (updateKey)
		{
			shape_id = hairId;
			hair_updated = true;
		}
	}
	
	private void SetHair(string id)
	{
		m_Role.Dress.AddDressItem(id, (modelSet) =>
		                          {
			m_HairRenderer = modelSet.ItemRenderers[0];
		});
	}
	
	public void SetHairColor(int index)
	{
		var color = HairSalonData.Instance.GetChangeColorByIndex(index);
		m_HairRenderer.material.SetColor("_Color",color);
		hair_updated = true;
	}

	public void SetHairUpdatred()
	{
		hair_updated = true;
	}
	
	public void ResetHair()
	{
		RemoveMoveHair();
		// Unchanged hair is put back as the original id with the original texture.
		if (!hair_updated)
		{
			SetHair(shape_id);
			m_HairRenderer.material.SetTexture("_MainTex",m_OriginTexture);
		}
		
		if (m_HairParticle != null)
		{
			Destroy(m_HairParticle.gameObject);
		}
		
		m_Role.Dress.SetDressItemsActiveByCoverLayer(TallenorDressCoverLayer.Head_Glasses,true);
		
		if (m_HeadCollider != null)
		{
			Destroy(m_HeadCollider);
		}
		if (m_BodyCollider != null)
		{
			Destroy(m_BodyCollider);
		}

		// Changed hair is saved from the current renderer's material under shape_id.
		if (hair_updated)
		{
			SaveHair(m_HairRenderer.material,shape_id);
		}
	}
	
	public static void SaveHair(TallenorRoleEntity role)
	{
		var hairs = role.Dress.GetDressItemsByCategory("hair");
		// Returns without saving when the role has no hair or the hair has no renderer.
		if(hairs.Count  == 0){return;}
		var model = hairs[0];
		if(model.ItemRenderers.Count == 0){return;}
		
		SaveHair(model.ItemRenderers[0].material,model.ItemHolder.id);
	}
	
	public static void SaveHair(Material mat,string hair_id)
	{
		// The texture is read as Texture2D and stored under the same name that LoadHair reads.
		var tex = mat.GetTexture("_MainTex") as Texture2D;
		CCShot.SaveTextureToPersistentDataPath(tex,"hairsalon_hair");
		PlayerPrefs.SetString("hairsalon_hair_id",hair_id);
	}
	
	public static void LoadHair(TallenorRoleEntity role)
	{
		var hairId = role.Dress.GetDressIdsByCategory("hair")[0];
		// Loads only when the role's first hair id equals the saved id; otherwise the default
		// texture stays.
		if(hairId != PlayerPrefs.GetString("hairsalon_hair_id")){return;}
		
		var hairMat = role.Dress.GetDressItem(hairId).ItemRenderers[0].material;
		var hairPath = CCShot.GetTexturePersistentDataPath("hairsalon_hair");
		if(!File.Exists(hairPath)){return;}
		var bytes = File.ReadAllBytes(hairPath);
		// The 512x512 size is only a starting point; LoadImage resizes the texture to the stored
		// image.
		var tex = new Texture2D(512,512);
		tex.LoadImage(bytes);
		hairMat.SetTexture("_MainTex",tex);
	}



	public void SetPoseEnable(bool enable)
	{
		// Expects the animation data set in InitCharacter; with other data the cast gives null.
		var data = m_Role.Animation.SceneAnimData as HairSalonAnimationData;
		data.SetPoseEnable(enable);
	}
	
}

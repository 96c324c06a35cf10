/*
 * Holds two pieces of face-scene state. MakeupAnimationData picks the next clip: three standby
 * plays, then one random pose, unless switching is turned off. MakeupRoleData, reached through a
 * lazily created Instance, remembers which eyebrow and eyecolor item indices were chosen and
 * answers whether an item matches them.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;

/// <summary>
/// 角色动画数据(停站动作 跨网动作)
/// </summary>
public class MakeupAnimationData : ISceneAnimationData
{
    //停站动作数据
    CCAnimationData m_StandbyData;
    //跨网状态数据
    List<CCAnimationData> m_PoseData;
    //动作播放次数
    int PlaysNum = 3;

    public MakeupAnimationData()
    {
        m_StandbyData = new CCAnimationData("face_standby", string.Empty, WrapMode.Once);
        m_PoseData = new List<CCAnimationData>()
        {
            new CCAnimationData("face_expression02", "voice/face_expression01", WrapMode.Once),
            new CCAnimationData("face_sing", "voice/player@face_sing", WrapMode.Once),
            new CCAnimationData("face_happylook", "voice/face_happylook", WrapMode.Once),
            new CCAnimationData("face_nod", "voice/player@face_nod", WrapMode.Once),
        };
    }

    /// <summary>
    /// False by default, so switching starts out enabled; SetEnableSwitch(false) sets this flag.
    /// </summary>
    bool m_SwitchDisabled;
    // 获取下一个动作数据
    public CCAnimationData GetNextAnimData()
    {
        //默认返回站姿动画
        if (m_SwitchDisabled)
        {
            return m_StandbyData;
        }
        // Starting from 3, the first three calls return standby and bring the count down to 0. The
        // fourth call picks a pose and resets the count to 3, so the cycle repeats every four
        // calls. While switching is disabled the method returns early and the count stays where it
        // is.
        if(PlaysNum > 0)
        {
            --PlaysNum;
            return m_StandbyData;
        }
        if(PlaysNum <= 0)
        {
            PlaysNum = 3;
            // Random.Range with int arguments leaves out the upper bound, so picking over the
            // list's count gives every pose.
            return m_PoseData[Random.Range(0, m_PoseData.Count)];
        }
        return m_StandbyData;
    }

    public void SetEnableSwitch(bool OnOff)
    {
        m_SwitchDisabled = !OnOff;
    }
}

namespace Game
{
/// <summary>
/// 角色妆效
/// </summary>
public class MakeupRoleData
{
    // 连接妆效模块和其他模块时的单例入口
    static MakeupRoleData _this;
    /// <summary>
    /// The constructor is public, so instances created with new keep their own state apart from
    /// this one.
    /// </summary>
    public static MakeupRoleData Instance
    {
        get
        {
            if (_this == null)
            {
                _this = new MakeupRoleData();
            }
            return _this;
        }
    }

    // 记录画布上少数几种特效的妆效信息的数据
    Dictionary<TallenorMakeupCategory, int> m_TextureIndices;
    /// <summary>
    /// Both keys start at index 0, so item 0 of each category counts as chosen before any SetData
    /// call.
    /// </summary>
    public MakeupRoleData()
    {
        m_TextureIndices = new Dictionary<TallenorMakeupCategory, int>();
        // 眼珠和眉毛默认是有标志位的
        m_TextureIndices.Add(TallenorMakeupCategory.Eyebrow, 0);
        m_TextureIndices.Add(TallenorMakeupCategory.Eyecolor, 0);
    }

    // 保存妆效数据
    // 目前看起来只需要保存眼珠和眉毛的数据即可
    public void SetData(TallenorMakeupCategory category, int textureIndex)
    {
        // Other categories are dropped, so only eyebrow and eyecolor are ever stored. After
        // SetData(Eyebrow, 4), ContainsData(Eyebrow, 4) is true and ContainsData(Eyebrow, 0) is
        // false.
        if (category != TallenorMakeupCategory.Eyebrow
            &&
            category != TallenorMakeupCategory.Eyecolor)
        {
            return;
        }
        if (m_TextureIndices.ContainsKey(category))
        {
            m_TextureIndices[category] = textureIndex;
        }
        else
        {
            m_TextureIndices.Add(category, textureIndex);
        }
    }

    //检测是否是保存的妆容数据
    public bool ContainsData(TallenorMakeupCategory category, int textureIndex)
    {
        if (category != TallenorMakeupCategory.Eyebrow
            &&
            category != TallenorMakeupCategory.Eyecolor)
        {
            return false;
        }

        if (!m_TextureIndices.ContainsKey(category))
        {
            return false;
        }

        return m_TextureIndices[category] == textureIndex;
    }

    public void SetData(TallenorMakeupItemData data)
    {
        // data must not be null; unlike ContainsData(data), this overload reads its fields without
        // a null check.
        this.SetData(data.Category, data.m_Index);
    }

    public bool ContainsData(TallenorMakeupItemData data)
    {
        if (data == null)
        {
            return false;
        }
        return this.ContainsData(data.Category, data.m_Index);
    }

    /// <summary>
    /// Gives -1 for every category except eyebrow and eyecolor, since no other key is ever stored.
    /// </summary>
    public int GetTextureIndex(TallenorMakeupCategory category)
    {
        if (!m_TextureIndices.ContainsKey(category))
        {
            return -1;
        }
        return m_TextureIndices[category];
    }
}
}

/// <summary>
/// A role's scene animation that keeps to one standby animation.
/// </summary>
public class CCSceneAnimationData : ISceneAnimationData
{
    private CCAnimationData m_StandbyData;

    public void SetStanbyData(CCAnimationData standbyData)
    {
        m_StandbyData = standbyData;
    }

    public CCAnimationData GetNextAnimData()
    {
        return m_StandbyData;
    }
}

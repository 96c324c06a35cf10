/*
 * Holds one daily reward entry whose payload is either a dress item holder or a coin count,
 * depending on which constructor built it.
 */
using ZenmeNia;

public class DailyRewardItemData {
    public DailyRewardType type;
    public string ItemId;
    public TallenorDressItemHolder itemData;
    public int CoinNum;
    /// <summary>
    /// Defaults to false, and neither constructor changes it.
    /// </summary>
    public bool IsNeedRV = false;
    public DailyRewardItemData(DailyRewardType type, TallenorDressItemHolder dressData)
    {
        this.type = type;
        this.itemData = dressData;
    }
    public DailyRewardItemData(DailyRewardType type, int coinnum)
    {
        this.type = type;
        CoinNum = coinnum;
    }
}

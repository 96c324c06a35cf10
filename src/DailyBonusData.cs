/*
 * Keeps the daily bonus state in a singleton that is created on first use. It holds the reward
 * pools, built once on first access, the progress level cached from the record model, and the
 * DailyGift timer read through GameGLDControl. GetRandomReward draws a reward type from
 * dailyRewardRate and then an item from the matching pool, and RemoveDressRewardItem takes a
 * claimed dress out of its pool. RecordTime raises the stored progress by one between finishing
 * and restarting the timer, and the time helpers compare a stored moment against the local clock.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using ZenmeNia;
using System;


//加载的获得奖励类型
public enum DailyRewardType
{
    Gold,//金币
    Dress,//换装
    None//暂未使用

}

/// <summary>
/// 每日点击的数据管理
/// </summary>
public class DailyBonusData
{
    /// <summary>
    /// Fetched in the constructor after the reward pools are built; RecordTime and ResetTime drive
    /// the DailyGift timer through its TimerUnit.
    /// </summary>
    private GameGLDControl gldControl;
        
    /// <summary>
    /// Timer data for DailyGift, taken once in the constructor; DailyGiftAvailable reads its
    /// IsTargetReached flag.
    /// </summary>
    private ITallenorTimerData dailyBonusTimerData;

    private static DailyBonusData _instance;

    /// <summary>
    /// 换装的数目集
    /// </summary>
    public List<DailyRewardItemData> AllRewardItemDatas_Dress;

    /// <summary>
    /// 金币集数
    /// </summary>
    public List<DailyRewardItemData> AllRewardItemDatas_Coin;

    /// <summary>
    /// 每一个点击出现的概率，没了一个后刷掉一个
    /// </summary>
    public List<DailyRewardType> dailyRewardRate;

    //Gold_Score table 中 key_secondHand-中的金币表
    public List<DailyRewardItemData> CoinDatasTemp;

    public TallenorAssetControl dressHolderControl { get { return TallenorRoot.GetInstance<TallenorAssetControl>(); } }

    public GameRecordStateModel recordStateModel { get { return TallenorRoot.GetInstance<GameRecordStateModel>(); } }

    public TallenorRoleControl roleControl { get { return TallenorRoot.GetInstance<TallenorRoleControl>(); } }

    /// <summary>
    /// Record key under which the progress level is saved.
    /// </summary>
    string DailyProgress = "Daily_Progress";

    //进度条进度等级
    private int curDailyProgress = -1;

    /// <summary>
    /// Private, so Instance is the only way to get an object; the pools are filled before
    /// gldControl is set, and GetUnownedDressItems uses its own root lookups rather than
    /// gldControl.
    /// </summary>
    private DailyBonusData()
    {

        InitRewardData();

        gldControl = TallenorRoot.GetInstance<GameGLDControl>();
        dailyBonusTimerData = gldControl.TimerUnit.GetTimerData(GameGLDTimerID.DailyGift);

    }



    /// <summary>
    /// Creates the object on the first read and returns that same object afterwards, so the dress
    /// pool reflects ownership at that first read.
    /// </summary>
    public static DailyBonusData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DailyBonusData();
            }

            return _instance;
        }
    }


    public void Init()
    {

    }

    /// <summary>
    /// 初始化奖励数据
    /// </summary>
    private void InitRewardData()
    {

        AllRewardItemDatas_Dress = new List<DailyRewardItemData>();
        AllRewardItemDatas_Coin = new List<DailyRewardItemData>();

        List<TallenorRoleDressItemHolder> dressItemHolders = GetUnownedDressItems();

        foreach (TallenorRoleDressItemHolder itemHolder in dressItemHolders)
        {
            // Dress rewards come only from Tallenor's items not yet owned, so the pool is fixed at
            // first access.
            AllRewardItemDatas_Dress.Add(new DailyRewardItemData(DailyRewardType.Dress, itemHolder.LinkedDressItemHolder));
        }

        
        // Six fixed coin entries; 50 appears twice, so the dress fallback in GetRandomReward picks
        // 50 with chance 2 in 6.
        AllRewardItemDatas_Coin.Add(new DailyRewardItemData(DailyRewardType.Gold, 30));
        AllRewardItemDatas_Coin.Add(new DailyRewardItemData(DailyRewardType.Gold, 50));
        AllRewardItemDatas_Coin.Add(new DailyRewardItemData(DailyRewardType.Gold, 50));
        AllRewardItemDatas_Coin.Add(new DailyRewardItemData(DailyRewardType.Gold, 100));
        AllRewardItemDatas_Coin.Add(new DailyRewardItemData(DailyRewardType.Gold, 200));
        AllRewardItemDatas_Coin.Add(new DailyRewardItemData(DailyRewardType.Gold, 300));

  
    }

    private List<TallenorRoleDressItemHolder> GetUnownedDressItems()
    {

        List<string> dressGroups = new List<string>() { "dress", "top", "bottom", "shoes", "sock", "accessories" };

        GameGlobalData globalData = TallenorRoot.GetInstance<GameGlobalData>();
        TallenorRoleDressHolder roleHolder = dressHolderControl.ConfigHolder.GetRoleDressHolder(globalData.GetRoleConfigID(GameRoleID.Tallenor));
        List<TallenorRoleDressItemHolder> resultItemList = roleHolder.GetUnOwnedItemHolders(dressGroups, true);

        return resultItemList;
    }


    /// <summary>
    /// 进度条目前进度
    /// </summary>
    public int CurDailyProgress
    {
        get
        {
            // A negative cache means not yet read; the first read seeds a missing key with 1, so a
            // new save starts at level 1, and later reads use the cached value.
            if (curDailyProgress < 0)
            {
                if (!recordStateModel.HasKey(DailyProgress))
                {
                    recordStateModel.SetData(DailyProgress, 1);

                }

                curDailyProgress = recordStateModel.GetInt(DailyProgress);
            }

            return curDailyProgress;

        }
        // Updates the cache and the record together, so later reads and the saved value agree.
        set
        {
            curDailyProgress = value;
            recordStateModel.SetData(DailyProgress, value);
        }
    }


    /// <summary>
    /// 每日奖励计时
    /// </summary>
    public void RecordTime()
    {
        // Finishes the running DailyGift timer, raises the progress by one (level 3 becomes 4),
        // then starts the timer again for the next gift.
        gldControl.TimerUnit.FinishTimer(GameGLDTimerID.DailyGift,false);

        CurDailyProgress = CurDailyProgress+1 ;

        gldControl.TimerUnit.StartTimer(GameGLDTimerID.DailyGift, true);
    }

    /// <summary>
    /// Finishes the timer and resets its finish count without changing the progress level.
    /// </summary>
    public void ResetTime()
    {
        gldControl.TimerUnit.FinishTimer(GameGLDTimerID.DailyGift, false);
        gldControl.TimerUnit.ResetTimerFinishCount(GameGLDTimerID.DailyGift, true);
    }



    public bool LevelGameOverTwoDays
    {
        get {

            // A last active time later than now counts as not elapsed, so a clock moved backwards
            // never reports a two-day gap.
            if(gldControl.LastActiveTime>DateTime.Now)
            {
                return false;
            }

            TimeSpan overTimeSpan=DateTime.Now- gldControl.LastActiveTime;
            // Fractional days count: 47 hours gives 1.96 and false, 48 hours gives 2.0 and true.
            if(overTimeSpan.TotalDays>=2)
            {
                return true;
            }

            return false;
        }
    }


    /// <summary>
    /// 可否领取每日点击的奖励
    /// </summary>
    public bool DailyGiftAvailable
    {
        get
        {
            return dailyBonusTimerData.IsTargetReached;
        }
    }

    /// <summary>
    /// 判断从unixTime开始是否已经过了days天
    /// </summary>
    /// <param name="unixtime"></param>
    /// <param name="overDays"></param>
    /// <returns></returns>
    public bool CalculationTimeOverDays(string unixtime,int overDays)
    {
        // Same rule as LevelGameOverTwoDays with a parsed moment: a future moment returns false,
        // and 3.5 days elapsed with overDays 3 returns true.
        System.DateTime lastActiveTime = UnixTimeToDateTime(unixtime);
        System.DateTime currentTime = DateTime.Now;
        if(System.DateTime.Compare(lastActiveTime,currentTime)>0)
        {
            return false;
        }


        TimeSpan ts = currentTime.Subtract(lastActiveTime);

        if (ts.TotalDays >= overDays)
        {
            return true;
        }

        return false;
    }

    public System.DateTime UnixTimeToDateTime(string unixTime)
    {
        // Null or empty input returns midnight, 1 January 1970, without the local-time conversion
        // applied below.
        if (string.IsNullOrEmpty(unixTime))
        {
            return new System.DateTime(1970, 1, 1);
        }

        System.DateTime dt_1970 = new System.DateTime(1970, 1, 1);
        System.DateTime loc_time1 = System.TimeZone.CurrentTimeZone.ToLocalTime(dt_1970);
        // Appending seven zeros multiplies the seconds by 10,000,000, the tick count per second.
        // For example, "90" becomes 900000000 ticks, which adds 90 seconds to the local-time
        // epoch. Non-numeric input makes long.Parse throw.
        long lTime = long.Parse(unixTime + "0000000");
        System.TimeSpan toNow = new System.TimeSpan(lTime);
        System.DateTime targetDt = loc_time1.Add(toNow);
        return targetDt;
    }


    /// <summary>
    /// dailybonus点击出现奖励概率
    /// </summary>
    /// <returns></returns>
    public DailyRewardItemData GetRandomReward()
    {


        bool isGold = true;//是否为金币奖励
        // dailyRewardRate must hold at least one type before the call; the int overload of
        // Random.Range excludes the upper bound, so the index fits any non-empty list.
        int randomIndex= UnityEngine.Random.Range(0, dailyRewardRate.Count);

        // Anything other than Gold, None included, takes the dress branch; because the drawn entry
        // is removed, the list's mix sets the odds across a run of draws.
        isGold = dailyRewardRate[randomIndex] == DailyRewardType.Gold;

        //从奖励类型表中移除一次
        dailyRewardRate.RemoveAt(randomIndex);

        if (isGold)
        {
            //金币奖励
            if(CoinDatasTemp==null||CoinDatasTemp.Count<=0)
            {
                // When CoinDatasTemp is empty, the result is null, so callers must handle a
                // missing reward.
                return null;
            }

            // Coin entries are removed when drawn, so a value listed once in CoinDatasTemp is
            // handed out at most once.
            int coinindex = UnityEngine.Random.Range(0, CoinDatasTemp.Count);
            DailyRewardItemData resultData = CoinDatasTemp[coinindex];

            CoinDatasTemp.RemoveAt(coinindex);

            return resultData;

        }
        else
        {
            //换装奖励

            if(AllRewardItemDatas_Dress==null||AllRewardItemDatas_Dress.Count<=0)
            {
                // With no dress left, the reward falls back to a random entry of the fixed coin
                // pool, which is never shrunk.
                return AllRewardItemDatas_Coin[UnityEngine.Random.Range(0,AllRewardItemDatas_Coin.Count)];
            }

            DailyRewardItemData resultData=null;

            // The drawn dress stays in the pool until RemoveDressRewardItem takes it out, so it
            // can be drawn again before it is claimed.
            resultData=AllRewardItemDatas_Dress[UnityEngine.Random.Range(0, AllRewardItemDatas_Dress.Count)];

            return resultData;
        }

    }


    /// <summary>
    /// 从奖励中删除指定项。只需要删除换装 点击的时候，金币可以无限点击
    /// </summary>
    public void RemoveDressRewardItem(DailyRewardItemData data)
    {
        // Gold entries return at once and leave every pool unchanged.
        if(data.type== DailyRewardType.Gold)
        {
            return;
        }

        for(int i=0;i< AllRewardItemDatas_Dress.Count;i++)
        {
            // Matches by item id and removes only the first hit, so a duplicate id needs one call
            // per copy.
            if(data.itemData.id.Equals( AllRewardItemDatas_Dress[i].itemData.id))
            {
                AllRewardItemDatas_Dress.RemoveAt(i);
                return;
            }
        }

    }

}

using strange.extensions.signal.impl;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 点击进度条刷新的信号 只是schedule section
    /// </summary>
    public class DailyProgressSignal : Signal<int,bool>
    {

    }

    /// <summary>
    /// 上一节的动画完成后，通知下一个进度条状态刷新
    /// </summary>
    public class DailyProgressStateUpdateSignal: Signal<int>
    {

    }
    /// <summary>
    /// 控制 rewardItem 删除恢复
    /// </summary>
    public class ControlRewardItem:Signal<bool>
    {

    }

    /// <summary>
    /// Payload is a Transform and an int.
    /// </summary>
    public class GenerCoinGroundSignal:Signal<Transform,int>
    {

    }


}

/*
 * Declares the show and hide signals of the aside guide and the command that runs on show. The
 * command creates the AsideControl prefab only when GameGlobalData holds none, parks it at local x
 * -1000, then passes the injected type to SetType, with Retain and Release around this work.
 */
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine;

namespace Game
{

    public class AsideShowSignal : Signal<AsideType>
    {
    }

    public class AsideHideSignal : Signal<bool>
    {
    }

    public class AsideShowCommand : Command
    {

        [Inject]
        public AsideType m_type { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        public override void Execute()
        {
            Retain();
            if (globalData.asideControl == null)
            {
                globalData.asideControl = ZenmeNia.TallenorLoad.InstantiateOrCreate<AsideControl>("Aside_Prefab");

                globalData.asideControl.transform.SetLocal_X(-1000);
            }

            globalData.asideControl.SetType(m_type);
            Release();
        }
    }
}

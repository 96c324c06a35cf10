/*
 * Declares the StrangeIoC signals that connect the map UI, the map role and the styling-scene
 * bonus flow. Each type only fixes the argument list its listeners receive.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace Game
{
	public class GameMapUIStylingScenePanelShowOrHideSignal : Signal<GameGLDStylingSceneType, bool> {} // (sceneType, show/hide)
	public class GameMapUIStylingSceneButtonClickSignal : Signal<GameGLDStylingSceneType> {} // (sceneType)
	public class GameMapUIStylingMultiSceneButtonClickSignal : Signal<GameMapStylingMultiSceneItemConfigData> {} // (sceneConfigData)

    public class GameMapRoleMoveToFrontOrBackSignal : Signal<bool> { } //(ture:face to front; false:face to back)
    public class GameMapRoleMoveReverseSignal : Signal { }

    public class GameMapUIStylingSceneStateBonusShowSignal: Signal {}

    public class GameMapUIStylingSceneStateBonusFlySignal : Signal<Vector3> { } // (targetPosition of heart)
    /// <summary>
    /// GameMapSceneContestButton reads this count and turns on effects at 2 and at 3 hearts.
    /// </summary>
    public class GameMapUIStylingSceneStateBonusFlyEndSignal : Signal<int> { } //(heart count)

    public class GameMapSceneIdleSignal : Signal<bool> { }
    public class GameMapSceneIdleSetPosDataSignal : Signal<GameInCameraPosData[]> { }
}

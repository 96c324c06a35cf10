/*
 * Signals for light changes with their direction, for pass verdicts per direction, and for pass
 * requests.
 */
using System;
using strange.extensions.signal.impl;

namespace Game
{
	public class GameTrafficLightChangeSignal : Signal<GameTrafficLightType, GameTrafficDirection>
	{
	}

	public class GameTrafficPassStateSendSignal : Signal<GameTrafficDirection, Boolean>
	{
	}

	public class GameTrafficRequestPassSignal : Signal<GameTrafficDirection>
	{
	}
}

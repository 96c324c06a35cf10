/*
 * Declares two signals that carry a salon category; the tool views dispatch them when a step
 * completes, complete first and next-step second.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using ZenmeNia;

public class HairSalonToNextStepSignal : Signal<HairsalonCategory> { }
public class HairSalonPlayCompletePSSignal : Signal<HairsalonCategory> { }

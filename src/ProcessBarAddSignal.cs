/*
 * Declares a StrangeIoC signal whose listeners receive one int argument.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class ProcessBarAddSignal : Signal<int> { }

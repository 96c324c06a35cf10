/*
 * Declares a StrangeIoC signal that dispatches to listeners without arguments.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class ProcessBarFinishedSignal : Signal { }

// The short example that plays the engine's part: it creates the GameObject holding the main
// controller (the start), runs the frame loop for a while and prints the log.
using System.IO;
using Game;
using UnityEngine;
using ZenmeNia;

EngineLoop.DataFolder = Path.Combine(Path.GetTempPath(), "game-host");
// The age gate popup that the start opens, as the engine's resources would hold it.
var ageGate = EngineLoop.NewPrefab("GameAgeGatePopup");
ageGate.AddComponent<GameAgeGatePopup>();
Resources.Register("GameAgeGatePopup", ageGate);
var start = new GameObject("MainController");
start.AddComponent<TallenorMainController>();
EngineLoop.Run(0.5f);

var globalData = TallenorRoot.GetInstance<GameGlobalData>();
Debug.Log("Scene: " + globalData.CurSceneID + ", gold: " + TallenorRoot.GetInstance<GameGLDControl>().RoleProfileUnit.MainRoleCurrencyAmount);

var drags = 0;
TallenorRoot.GetInstance<DragGestureSignal>().AddListener(gesture => drags++);
Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100) });
EngineLoop.Step();
for (int x = 120; x <= 300; x += 20)
{
    Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, 100) });
    EngineLoop.Step();
}
Input.SetTouches();
EngineLoop.Run(2f);
Debug.Log("Frames: " + Time.frameCount + ", time: " + Time.time.ToString("F2") + " s, drag events: " + drags);
return EngineLoop.ErrorLog.Count == 0 ? 0 : 1;

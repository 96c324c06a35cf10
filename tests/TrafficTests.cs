/*
 * Tests the map's traffic. Road builds a traffic system with one birth point spawning a car
 * prefab, a trigger box at a crossing, and a light with green, yellow and red lamps. The first
 * test follows one car stopping at the crossing and going on. The second dispatches light changes
 * and reads the pass state the system sends for each direction. MapScene.Enter with flight off
 * builds the scene through the given callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZenmeNia;

namespace Game.Tests
{
    public class TrafficTests
    {
        /// <summary>
        /// A road going north from the birth point to z 30 through a crossing at z 10, and the
        /// crossing's light, green for the east-west road first.
        /// </summary>
        private static void Road(GameObject scene)
        {
            var traffic = scene.Child("Traffic");
            traffic.AddComponent<GameTrafficSystem>();
            var car = EngineLoop.NewPrefab("car");
            car.AddComponent<BoxCollider>();
            car.AddComponent<Rigidbody>();
            var body = car.Child("Body", typeof(MeshRenderer));
            var wheel = body.Child("Wheel").AddComponent<TallenorTransformRotate>();
            car.AddComponent<GameTrafficCar>()
                .Set("m_EntityTrans", body.transform)
                .Set("m_MainBodyRenderer", body.GetComponent<MeshRenderer>())
                .Set("m_WheelRotates", new[] { wheel });
            // A velocity range of 5 to 5 fixes every car's speed at 5; the road ends at z 30.
            traffic.Child("BirthPoint").AddComponent<GameTrafficCarBirthPoint>()
                .Set("m_CarPrefab", car.GetComponent<GameTrafficCar>())
                .Set("m_IntervalRange", new TallenorFloatRange(1f, 100f))
                .Set("m_CarVelocityRange", new TallenorFloatRange(5f, 5f))
                .Set("m_RoadEndPos", new Vector3(0f, 0f, 30f));
            // The trigger is 4 wide and 2 deep, centred on z 10, so it spans z 9 to 11 along the
            // road.
            var crossing = traffic.Child("Crossing", typeof(BoxCollider));
            crossing.transform.position = new Vector3(0f, 0f, 10f);
            crossing.GetComponent<BoxCollider>().isTrigger = true;
            crossing.GetComponent<BoxCollider>().size = new Vector3(4f, 2f, 2f);
            var light = traffic.Child("Light");
            var lamps = new GameTrafficLight.LightData[3];
            var types = new[] { GameTrafficLightType.Green, GameTrafficLightType.Yellow, GameTrafficLightType.Red };
            // Green lasts 5 seconds, yellow 1 and red 10, in that order.
            var seconds = new[] { 5f, 1f, 10f };
            for (var i = 0; i < 3; i++)
            {
                var lamp = light.Child(types[i].ToString(), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                // Each lamp gets its own material so each one's colour can be read separately.
                lamp.sharedMaterial = new Material(Shader.Find("Standard"));
                lamps[i] = new GameTrafficLight.LightData(types[i], seconds[i], lamp);
            }
            light.AddComponent<GameTrafficLight>().Set("m_Lights", lamps);
        }

        [Fact]
        public void CarsStopAtTheRedOfTheirRoadAndGoAtItsGreen()
        {
            MapScene.Enter(flight: false, build: Road);
            var lights = MapScene.Find("Traffic/Light");
            EngineLoop.Run(0.5f);
            // A lit lamp is white and an unlit one dark grey (0.2).
            Assert.Equal(Color.white, lights.Find("Green").GetComponent<MeshRenderer>().material.color);
            Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 1f), lights.Find("Red").GetComponent<MeshRenderer>().material.color);

            // The first car comes after a second, enters the crossing while its way is shut and stops.
            EngineLoop.Run(4f);
            // The car spawns as a child named "car" of the birth point.
            var car = MapScene.Find("Traffic/BirthPoint/car").GetComponent<GameTrafficCar>();
            Assert.StartsWith("car_001_00", car.transform.Find("Body").GetComponent<MeshRenderer>().sharedMaterial.name);
            var stop = car.transform.localPosition.z;
            // It stops inside the crossing's far half, between z 10 and 11.
            Assert.InRange(stop, 10f, 11f);
            // A stopped car's wheel turns at speed zero.
            Assert.Equal(0f, car.transform.Find("Body/Wheel").GetComponent<TallenorTransformRotate>().speed);
            EngineLoop.Run(2f);
            Assert.Equal(stop, car.transform.localPosition.z);

            // Red for the east-west road lets it go on to the end of the road, where it goes.
            EngineLoop.Run(1.5f);
            // By now 0.5 + 4 + 2 + 1.5 = 8 seconds have run, past green's 5 and yellow's 1, so the
            // car is moving again.
            Assert.True(car.transform.localPosition.z > stop);
            EngineLoop.Run(5f);
            // At speed 5 the remaining 19 or so units to z 30 take about 4 seconds; the destroyed
            // car then shows as null through Unity's comparison.
            Assert.True(car == null);
            Assert.Empty(EngineLoop.ErrorLog);
        }

        [Theory]
        [InlineData(GameTrafficLightType.Green, true, false)]
        [InlineData(GameTrafficLightType.Red, false, true)]
        [InlineData(GameTrafficLightType.Yellow, false, false)]
        public void GreenPassesTheLightsWayAndRedTheCrossingWay(GameTrafficLightType light, bool eastWest, bool southNorth)
        {
            MapScene.Enter(flight: false, build: scene => scene.Child("Traffic").AddComponent<GameTrafficSystem>());
            var passes = new Dictionary<GameTrafficDirection, bool>();
            // Keeps the latest pass value reported for each direction.
            World.Get<GameTrafficPassStateSendSignal>().AddListener((direction, pass) => passes[direction] = pass);
            World.Get<GameTrafficLightChangeSignal>().Dispatch(light, GameTrafficDirection.Ease_West);
            Assert.Equal(eastWest, passes[GameTrafficDirection.Ease_West]);
            Assert.Equal(southNorth, passes[GameTrafficDirection.South_North]);
        }
    }
}

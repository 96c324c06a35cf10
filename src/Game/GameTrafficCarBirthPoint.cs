/*
 * Spawns traffic cars on one road from a coroutine started at register, waiting a random interval
 * between spawns. Each car gets a random material, the road's end position, direction and
 * mirroring, and a random standard velocity.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;

namespace Game
{
    public class GameTrafficCarBirthPoint : TabTale.GameView
    {
        #region - Public Attributes -
        [SerializeField]
        private bool m_RoadIsReversed = false;

        [SerializeField, Header("Car")]
        private GameTrafficCar m_CarPrefab;
        [SerializeField]
        private TallenorFloatRange m_IntervalRange = new TallenorFloatRange(10, 15);

        [Header("Road")]
        [SerializeField]
        private Vector3 m_RoadEndPos = new Vector3(15.65f, 0f, 74.03f);
        [SerializeField]
        private GameTrafficDirection m_RoadDirection = GameTrafficDirection.South_North;
        [SerializeField]
        private TallenorFloatRange m_CarVelocityRange = new TallenorFloatRange(5, 10);
        [SerializeField]
        private string[] m_CarMaterialAssetPaths = new string[] {
            "map/car_001_001",
            "map/car_001_002",
            "map/car_001_003",
            "map/car_001_004",
            "map/car_001_005",
            "map/car_001_006"
        };
        #endregion

        #region - Init & Release -
        protected override void OnRegister()
        {
            base.OnRegister();
            StartCoroutine(GenerateLoop());
        }

        private IEnumerator GenerateLoop()
        {
            // The first wait is drawn between 1 and the interval's lower bound, which is 1 to 10 s
            // by default. Later waits are drawn between the bounds, 10 to 15 s.
            var interval = Random.Range(1, m_IntervalRange.From);
            while (true)
            {
                yield return new WaitForSeconds(interval);
                GenerateCar();
                interval = Random.Range(m_IntervalRange.From, m_IntervalRange.To);
            }
        }
        #endregion

        #region - Private Methods -
        private void GenerateCar()
        {
            var car = TallenorLoad.Instantiate<GameTrafficCar>(m_CarPrefab.gameObject, this.transform, TallenorLoad.TransStayOption.Non);
            // The integer overload of Random.Range excludes its upper bound, so indices run from 0
            // to Length - 1.
            var mtlPath = m_CarMaterialAssetPaths[Random.Range(0, m_CarMaterialAssetPaths.Length)];
            car.Init(mtlPath, m_RoadIsReversed);
            car.endPos = m_RoadEndPos;
            car.direction = m_RoadDirection;
            // These fields are set right after instantiation, before the car's Start copies
            // standardVelocity into its current speed.
            car.standardVelocity = Random.Range(m_CarVelocityRange.From, m_CarVelocityRange.To);
        }
        #endregion
    }
}

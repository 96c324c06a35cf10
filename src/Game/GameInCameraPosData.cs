/*
 * Holds a point that is local to an optional Transform and belongs to an optional camera. It turns
 * that point into a world position, a screen position, or a position for another camera, using
 * Camera.main when no camera is set.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class GameInCameraPosData
    {
        [SerializeField]
        private Vector3 m_Pos;
        [SerializeField]
        private Transform m_Trans;
        [SerializeField]
        private Camera m_InCamera;

        public GameInCameraPosData(Vector3 pos, Camera camera = null, Transform trans = null)
        {
            m_Pos = pos;
            m_InCamera = camera;
            m_Trans = trans;
        }

        public Vector3 Pos { get { return m_Pos; } }
        public Transform Trans { get { return m_Trans; } }
        public Camera InCamera { get { return m_InCamera != null ? m_InCamera : Camera.main; } }

        public Vector3 WorldPos
        {
            get
            {
                // With no Trans, Pos is already treated as a world position.
                return Trans == null ? Pos : Trans.TransformPoint(Pos);
            }
        }

        public Vector3 GetPosByCamera(Camera camera)
        {
            return TallenorRay.ConvertCameraPos(WorldPos, InCamera, camera);
        }

        public Vector3 ScreenPos { get { return InCamera.WorldToScreenPoint(WorldPos); } }
    }
}

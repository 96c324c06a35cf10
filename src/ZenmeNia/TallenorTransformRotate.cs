using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Spins the object about its local axis at speed degrees a second.
    /// </summary>
    public class TallenorTransformRotate : MonoBehaviour
    {
        public float speed;

        [SerializeField]
        private Vector3 m_Axis = Vector3.right;

        private void Update()
        {
            transform.Rotate(m_Axis, speed * Time.deltaTime);
        }
    }
}

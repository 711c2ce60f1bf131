/*
 * Spins the object about its local Z axis, in edit mode as well.
 */
using UnityEngine;
namespace cymerel
{
    [ExecuteInEditMode]
    public class RotateTransform : MonoBehaviour
    {
        public float speed = 10f;

        void Start()
        {

        }

        void Update()
        {
            // Scaling by frame time makes speed degrees per second.
            var speed = this.speed * Time.deltaTime;
            transform.Rotate(0f, 0f, speed); 
        }
    }
}

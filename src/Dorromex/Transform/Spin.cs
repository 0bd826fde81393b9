using UnityEngine;

namespace Dorromex.Transform
{
    /// <summary>
    /// Turns its object about z while active, e.g. a loading spinner.
    /// </summary>
    public class Spin : MonoBehaviour
    {
        public bool active;
        public float speed = -360f;

        void Update()
        {
            if (active)
            {
                transform.Rotate(new Vector3(0f, 0f, 1f), speed * Time.deltaTime);
            }
        }
    }
}

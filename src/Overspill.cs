/*
 * Keeps one of the assigned black and white objects active and the other inactive, switching on
 * demand and starting with white in Start.
 */
using UnityEngine;

namespace ZenroLio
{
    public class Overspill : MonoBehaviour
    {
        public GameObject black;
        public GameObject white;

        void Start()
        {
            SetWhite();
        }

        public void SetBlack()
        {
            black.SetActive(true);
            white.SetActive(false);
        }

        public void SetWhite()
        {
            black.SetActive(false);
            white.SetActive(true);
        }
    }
}

/*
 * Stores inspector-set positions for the Jaguar and SolnoNor brands.
 */
using UnityEngine;

namespace ZenroLio
{
	public class BrandPositioner : MonoBehaviour
	{
		public Vector3 jaguarPosition;
		public Vector3 solnoNorPosition;

		public void Reposition(Brand brand)
		{
		}
	}
}

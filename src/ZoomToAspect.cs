using System.Collections.Generic;
using UnityEngine;

namespace ZenroLio
{
	[System.Serializable]
	public class Aspect
	{
		public string description;
		public float minAspect;
		public float maxAspect;
		public float cameraFOV;
	}

	/// <summary>
	/// Sets the main camera's field of view from the last aspect range matching the screen.
	/// </summary>
	public class ZoomToAspect : MonoBehaviour
	{
		public List<Aspect> aspects;

		public void Start()
		{
			var camera = Camera.main;
			var cameraAspect = camera.aspect;

			aspects.ForEach(x =>
			{
				// Both bounds are inclusive; if ranges overlap the last match in the list wins,
				// and with no match the field of view stays unchanged.
				if (x.minAspect <= cameraAspect && x.maxAspect >= cameraAspect)
				{
					camera.fieldOfView = x.cameraFOV;
				}
			});
		}
	}
}

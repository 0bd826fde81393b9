/*
 * Tilts the object to follow the device accelerometer, starting a new rotation tween only when
 * either axis has moved more than 0.1 since the last one.
 */
using UnityEngine;
using DG.Tweening;

namespace ZenroLio
{
	public class AccelCardTilt : MonoBehaviour
	{
		public float maxTilt = 40f;

		float accelX;
		float accelY;

		void Awake()
		{
			accelX = Input.acceleration.x;
			accelY = Input.acceleration.y;
		}

		void Update()
		{
			var thisAccelX = Input.acceleration.x;
			var thisAccelY = Input.acceleration.y;

			var accelChangeX = Mathf.Abs(thisAccelX - accelX);
			var accelChangeY = Mathf.Abs(thisAccelY - accelY);

			if (accelChangeX > 0.1f || accelChangeY > 0.1f)
			{
				accelX = Input.acceleration.x;
				accelY = Input.acceleration.y;

				// Y acceleration drives the X rotation and negated X drives Y, so a reading of 1
				// with maxTilt 40 gives 40 degrees over 0.3 s.
				transform.DORotate(new Vector3(accelY * maxTilt, -accelX * maxTilt, 0), 0.3f);
			}
		}
	}
}

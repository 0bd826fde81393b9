/*
 * Shows the device's default camera on the attached RawImage. Activate assigns the texture and
 * starts capture, and Deactivate stops it. The texture is created once in Awake and reused.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	[RequireComponent(typeof(RawImage))]
	public class WebCamUIFeed : MonoBehaviour
	{
		RawImage rawimage;
		WebCamTexture webcamTexture;

		void Awake()
		{
			rawimage = GetComponent<RawImage>();
			webcamTexture = new WebCamTexture();
		}

		public void Activate()
		{
			rawimage.texture = webcamTexture;
			webcamTexture.Play();
		}

		public void Deactivate()
		{
			webcamTexture.Stop();
		}
	}
}

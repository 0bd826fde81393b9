using Dorromex.ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ZenroLio
{
	// This script handles the icon buttons in the game
	public class PulseButton : MonoBehaviour
	{
		public bool startFullPulse = true;
		public GameObject pulseImage;
		public GameObject pulseImage2;
		private Button button;
		private bool animating;
		private PulseButtonClick callback;

		void Start()
		{
			button = gameObject.GetComponent<Button>();
			// AddListenerOnce keeps OnClick from being added twice to the same button.
			button.onClick.AddListenerOnce(OnClick);
			if (!startFullPulse)
			{
				// We set the icons scale back to 0 on start
				pulseImage.transform.localScale = Vector3.zero;
			}
		}

		void OnDestroy()
		{
			button.onClick.RemoveListener(OnClick);
		}

		/// <summary>
		/// Only one callback is held; a new one replaces the previous.
		/// </summary>
		public void AddCallback(PulseButtonClick callback)
		{
			this.callback = callback;
			if (!startFullPulse)
			{
				// We set the icons scale back to 0 on start
				pulseImage.transform.localScale = Vector3.zero;
			}
			if (pulseImage2 != null && !startFullPulse)
			{
				// We set the icons scale back to 0 on start
				pulseImage2.transform.localScale = Vector3.zero;
			}
		}

		public void RemoveCallback()
		{
			callback = null;
		}

		private void OnClick()
		{
			// Clicks during the 0.25 s tween are ignored, so the callback runs once per finished
			// pulse.
			if (animating) return;
			animating = true;
			pulseImage.transform.localScale = Vector3.zero;
			// Sets the scale from 0 to normal
			pulseImage.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutQuad).OnComplete(() =>
			{
				animating = false;				
				// The callback runs only after the first image finishes scaling; the second
				// image's tween has no completion handler.
				if (callback != null) callback();
			});
			if (pulseImage2 != null)
			{
				pulseImage2.transform.localScale = Vector3.zero;
				pulseImage2.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.InOutQuad);
			}
		}
	}
}

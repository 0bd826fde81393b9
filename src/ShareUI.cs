/*
 * Overlay screen that reacts only to Show and Hide, sliding in from and out to the right.
 * ShowOnBack and HideOnBack are ignored. Back hides only this screen and raises no event for
 * another one, so whatever lies beneath stays in place.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Messaging;
using UnityEngine.Events;
using Audio;

namespace ZenroLio
{
	public class ShareUI : Menu
	{
		public Button backBtn;

		private AndroidBackButton androidBackBtn;

		public override void Awake()
		{
			base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			EventManager.StartListening<NavMethod>("Share", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "Share";
		}

		public void OnNavigation(NavMethod method)
		{
			switch(method)
			{
				case NavMethod.Show:
					SlideInFromRight();
					AddListeners();
					break;

				case NavMethod.Hide:
					SlideOffToRight();
					RemoveListeners();
				break;
			}
		}

		public void AddListeners()
		{
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);
		}

		public void RemoveListeners()
		{
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);
		}

		private void OnBack()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnNavigation(NavMethod.Hide);
			RemoveListeners();
		}
	}
}

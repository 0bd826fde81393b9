using TMPro;
using UnityEngine;

namespace ZenroLio
{
	public class NotificationCount : MonoBehaviour
	{
		public GameObject background;
		public TextMeshProUGUI countText;
		private int lastUnread;

		void Start()
		{
			background.SetActive(false);
			countText.gameObject.SetActive(false);
		}

		void Update()
		{
			if (NotificationManager.instance == null) return;

			if (NotificationManager.instance.UnreadCount == lastUnread) return;
			
			lastUnread = NotificationManager.instance.UnreadCount;
			// The badge shows at most 99; above that, lastUnread is held at 99, which never equals
			// the count, so the check above lets the badge be set again every frame.
			if (lastUnread > 99) lastUnread = 99;
			if (lastUnread > 0)
			{
				background.SetActive(true);
				countText.gameObject.SetActive(true);
				countText.text = lastUnread.ToString();
			}
			else
			{
				background.SetActive(false);
				countText.gameObject.SetActive(false);
			}
		}
	}
}

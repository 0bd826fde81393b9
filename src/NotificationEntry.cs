/*
 * Shows one notification as a list row. Setup stores the data and click callback, turns on exactly
 * one icon, and fills the message and date texts. A click on the row's Button passes the stored
 * notification back through that callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	// This handles the display and data for a notification in the Global Notification list
	public class NotificationEntry : MonoBehaviour
	{
		public GameObject cardsIcon;
		public GameObject bellIcon;
		public GameObject multiplayerIcon;
		public TextMeshProUGUI messageText;
		public TextMeshProUGUI dateText;
		public NotificationVO notification;
		private NotificationClickCallback onClick;
		private Button button;

		void Start()
		{
			button = gameObject.GetComponent<Button>();
			button.onClick.AddListener(OnClick);
		}

		void OnDestroy()
		{
			button.onClick.RemoveListener(OnClick);
		}

		public void Setup(NotificationVO notification, NotificationClickCallback onClick)
		{
			this.notification = notification;
			this.onClick = onClick;
			// Clearing all three icons first means a reused entry keeps only the new icon.
			DisableIcons();
			// Matching ignores case, and an unknown icon name shows the bell.
			switch (notification.icon.ToLower())
			{
				case "cards":
					cardsIcon.SetActive(true);
					break;
				case "bell":
					bellIcon.SetActive(true);
					break;
				case "multiplayer":
					multiplayerIcon.SetActive(true);
					break;
				default:
					bellIcon.SetActive(true);
					break;
			}
			messageText.text = notification.message;
			dateText.text = notification.updatedString;
		}

		private void DisableIcons()
		{
			cardsIcon.SetActive(false);
			bellIcon.SetActive(false);
			multiplayerIcon.SetActive(false);
		}

		private void OnClick()
		{
			if (onClick != null) onClick(notification);
		}
	}
}

/*
 * Fills one QR table row with location, map and points text and keeps its QR code index. The map
 * button hands that index to MapUI, then hides the QRTable screen and shows the Map screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dorromex.Messaging;

namespace ZenroLio
{
	public class QRTableEntryUI : MonoBehaviour
	{
		public TextMeshProUGUI locationText;
		public Button mapBtn;
		public TextMeshProUGUI mapText;
		public TextMeshProUGUI pointsText;

		private void OnDestroy()
		{
			mapBtn.onClick.RemoveListener(OnMap);
		}

		public void Populate(string location, string map, string points, int qrCodeIndex)
		{
			locationText.text = location;
			mapText.text = map;
			pointsText.text = points;
			this.qrCodeIndex = qrCodeIndex;
			mapBtn.onClick.AddListener(OnMap);
		}

		private void OnMap()
		{
			MapUI.initalQRCodeIndex = qrCodeIndex;
			EventManager.TriggerEvent("QRTable", NavMethod.Hide);
			EventManager.TriggerEvent("Map", NavMethod.Show);
		}

		/// <summary>
		/// Stays -1 until Populate sets a real index.
		/// </summary>
		private int qrCodeIndex = -1;
	}
}

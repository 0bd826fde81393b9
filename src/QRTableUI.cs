/*
 * Shows a points table of the available QR codes and the user's total. Each Sync redraws at once
 * from local PlayerModel data, then asks ZenroLioService for the user's codes and redraws with the
 * reply. Other screens request a resync through the static shouldSync flag, which this screen
 * consumes in Update. Navigation follows the shared pattern: an animation per NavMethod, then
 * listeners on and off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Messaging;
using UnityEngine.Events;
using Audio;
using TMPro;

namespace ZenroLio
{
	public class QRTableUI : Menu
	{
		/// <summary>
		/// Set by QRScannerUI after a valid scan. Update only runs while this object is active and
		/// enabled, so a request waits until then.
		/// </summary>
		public static bool shouldSync;

		public Button backBtn;
		public Button scanQRBtn;

		public GameObject qrTableEntriesContainer;

		public Transform qrTableEntryPrefab;

		public TextMeshProUGUI pointsText;

		/// <summary>
		/// Holds the rows built by SetupUI so the next rebuild can destroy them first.
		/// </summary>
		private List<GameObject> qrEntries;

		private AndroidBackButton androidBackBtn;

		public override void Awake()
		{
            base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			Dorromex.Messaging.EventManager.StartListening<NavMethod>("QRTable", OnNavigation);
			Dorromex.Messaging.EventManager.StartListening<NavMethod>("All", OnNavigation);

			qrEntries = new List<GameObject>();

			screenName = "QRTable";
		}

		void Update()
		{
			if (shouldSync)
			{
				Sync();
				// Cleared after Sync, so one request produces one sync however many times it was
				// set.
				shouldSync = false;
			}
		}

		public void OnNavigation(NavMethod method)
		{
			switch(method)
			{
				case NavMethod.Show:
					PushOnFromRight();
				break;

				case NavMethod.Hide:
					PushOffToLeft();
				break;

				case NavMethod.ShowOnBack:
					PushOnFromLeft();
				break;

				case NavMethod.HideOnBack:
					PushOffToRight();
				break;
			}

			switch(method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:
					AddListeners();
				break;

				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners();
				break;
			}
		}

		public void AddListeners()
		{
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);
			scanQRBtn.onClick.AddListenerOnce(OnScanQR);

			Sync();
		}

		public void RemoveListeners()
		{
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);
		}

		public void Sync()
		{
			// The table is drawn from local data first, so it shows something even if the request
			// fails; the error callback leaves it that way.
			SetupUI();
			FindObjectOfType<ZenroLioService>().SyncUserQRCodes(PlayerModel.userQRCodes, (response) => {
				PlayerModel.userQRCodes = response.userQRCodes;
				SetupUI();
			}, (request) => {
				
			});
		}

		private void SetupUI()
		{
			foreach(GameObject qrEntry in qrEntries)
			{
				Destroy(qrEntry);
			} 
			qrEntries.Clear();

			// Sorts the shared list in place using culture-sensitive string.Compare on code, so
			// row order and index follow that order.
			PlayerModel.availableQRCodes.Sort((x, y) => string.Compare(x.code, y.code));
			int points = 0;
			int index = 0;
			foreach(QRCodeVO aQR in PlayerModel.availableQRCodes)
			{
				// This code gets no row, adds no points and uses no index.
				if (aQR.code == "TTJLR_Unlock_Pack") {
					continue;
				}
				GameObject qrTableEntry = Instantiate(qrTableEntryPrefab, Vector3.zero, Quaternion.identity).gameObject;
				qrTableEntry.transform.SetParent(qrTableEntriesContainer.transform, true);
				qrTableEntry.transform.localPosition = Vector3.zero;
				qrTableEntry.transform.localScale = Vector3.one;

				qrTableEntry.layer = 5;

				// The value -1 marks a code the user hasn't scanned. With no break, the last
				// matching user entry wins. For available A, B and C and user entries A=10 and
				// C=5, the rows read "10", "-" and "5", and the total is 15. A scanned code worth
				// 0 still shows "0".
				int qrPoints = -1;
				foreach(QRCodeVO userQR in PlayerModel.userQRCodes)
				{
					if(userQR.hash == aQR.hash)
					{
						qrPoints = userQR.points;
					}
				}
				if (qrPoints > -1) {
					points += qrPoints;
				}
				qrTableEntry.GetComponent<QRTableEntryUI>().Populate(aQR.label, "View", qrPoints > -1 ? qrPoints.ToString() : "-", index);
				qrEntries.Add(qrTableEntry);
				index++;
			}
			pointsText.text = points.ToString();
		}

		private void OnBack()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent("Syleza", NavMethod.ShowOnBack);
		}

		private void OnScanQR()
		{
			EventManager.TriggerEvent("QR", NavMethod.Show);
		}
	}
}

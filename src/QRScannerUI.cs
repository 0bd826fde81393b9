/*
 * Runs the camera QR scanner screen and turns a scanned string into a recorded code. A scan is
 * matched by hash against PlayerModel.availableQRCodes. A match not already in
 * PlayerModel.userQRCodes is added there and synced to ZenroLioService, some hashes set
 * MyCardsUI.showBrand and showModel, and MyCards is shown. A miss or a repeat shows an overlay
 * whose call-to-action button restarts scanning. Show-type navigation attaches listeners and
 * starts the controller; hide-type navigation detaches them and clears returnToRedeemPack, which
 * decides where back leads.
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
using DG.Tweening;

namespace ZenroLio
{
	public class QRScannerUI : Menu
	{
		public AudioClip dingSFX;

		public GameObject scanner;
		public GameObject alreadyScannedContainer;
		public GameObject invalidContainer;
		public Button alreadyScannedCTABtn;
		public Button invalidCTABtn;

		/// <summary>
		/// Added in Awake; its pressed event drives OnBackBtn only between a show and the next
		/// hide.
		/// </summary>
		private AndroidBackButton androidBackBtn;

		/// <summary>
		/// Looked up on the first show, after scanner has been activated, because
		/// GetComponentInChildren without includeInactive skips inactive objects.
		/// </summary>
		private QRCodeDecodeController qrController;

		/// <summary>
		/// True only from a "QRFromRedeemPack" navigation until the next RemoveListeners, which
		/// resets it on any hide.
		/// </summary>
		private bool returnToRedeemPack;

		private BackgroundPlane backgroundPlane;

		public override void Awake()
		{
			base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			// "QRFromRedeemPack" sets the return flag before the normal handling, and "All" lets
			// one broadcast drive this screen along with the others.
			Dorromex.Messaging.EventManager.StartListening<NavMethod>("QRFromRedeemPack", OnNavigationFromRedeemPack);
            Dorromex.Messaging.EventManager.StartListening<NavMethod>("QR", OnNavigation);
            Dorromex.Messaging.EventManager.StartListening<NavMethod>("All", OnNavigation);

            alreadyScannedContainer.SetActive(false);
            invalidContainer.SetActive(false);
        }

		public void Start()
		{
            // Start runs after Awake, so the scanner object stays inactive until AddListeners
            // turns it on.
            scanner.SetActive(false);

            backgroundPlane = FindObjectOfType<BackgroundPlane>();
        }

        public void OnNavigationFromRedeemPack(NavMethod method)
		{
			// If this event carries Hide or HideOnBack, RemoveListeners clears the flag again
			// straight away, so it only sticks for show methods.
			returnToRedeemPack = true;
			OnNavigation(method);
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
			// Hardware back goes through OnBackBtn to play a sound, while the bar callbacks below
			// call OnBack directly without it.
			androidBackBtn.pressed.AddListenerOnce(OnBackBtn);

			// Overlays from an earlier scan are hidden on every show.
			alreadyScannedContainer.SetActive(false);
			invalidContainer.SetActive(false);

			alreadyScannedCTABtn.onClick.AddListenerOnce(OnCTA);
			invalidCTABtn.onClick.AddListenerOnce(OnCTA);

            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"isDualBrand", true},
                {"headerText", "QR CODE SCAN"},
                {"hideBottom", true},
                {"hideSettings", true}
            };

            // OnBack is passed for both bar callbacks, so either bar action leaves the screen the
            // same way as back.
            BarsUI.instance.Show("Information", data, OnBack, OnBack);

            scanner.SetActive(true);
			if(qrController == null)
			{
				qrController = gameObject.GetComponentInChildren<QRCodeDecodeController>();
			}

			qrController.StartWork();
			qrController.Reset();
			// Subscribed on each show and unsubscribed in RemoveListeners, so a show/hide pair
			// leaves no handler behind.
			qrController.onQRScanFinished += OnScan;

			// Invoke looks the method up by name after 0.1 seconds, so renaming ResetCameraSize
			// breaks this call silently.
			Invoke("ResetCameraSize", 0.1f);
		}

		public void RemoveListeners()
		{
			BarsUI.instance.Hide();
			returnToRedeemPack = false;
            androidBackBtn.pressed.RemoveListener(OnBackBtn);

			// RemoveListeners can run from an "All" hide before any show, when qrController is
			// still unset.
			if(qrController != null)
			{
				qrController.onQRScanFinished -= OnScan;
			}

			alreadyScannedCTABtn.onClick.RemoveListener(OnCTA);
			invalidCTABtn.onClick.RemoveListener(OnCTA);
		}

		private void OnBackBtn()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnBack();
		}

		private void OnBack()
		{
			// The scanner is stopped and hidden before any of the three back routes below is
			// taken.
			qrController.Reset();
			qrController.StopWork();
			scanner.SetActive(false);

			// Opened from RedeemPack, back returns there. Otherwise a non-null showBrand means a
			// card was set from an earlier scan, so back goes to MyCards rather than Syleza.
			if (returnToRedeemPack)
			{
				// HideOnBack also clears returnToRedeemPack, which is safe here because the flag
				// was already read in the condition above.
				OnNavigation(NavMethod.HideOnBack);
				EventManager.TriggerEvent("RedeemPack", NavMethod.ShowOnBack);
			}
			else if (MyCardsUI.showBrand != null)
			{
				OnNavigation(NavMethod.HideOnBack);
				EventManager.TriggerEvent("MyCards", NavMethod.ShowOnBack);
			}
			else
			{
                OnNavigation(NavMethod.HideOnBack);
                EventManager.TriggerEvent("Syleza", NavMethod.ShowOnBack);
            }
        }

		/// <summary>
		/// Shared by both overlay buttons: it hides both overlays and restarts the controller so
		/// another code can be read.
		/// </summary>
		private void OnCTA()
		{
			alreadyScannedContainer.SetActive(false);
			invalidContainer.SetActive(false);
			qrController.StartWork();
			qrController.Reset();            
        }

		private void OnScan(string code)
		{
			// Searched by hash. The match is copied into a new QRCodeVO, so the object later added
			// to userQRCodes is not the catalogue instance.
			QRCodeVO validQR = null;
			foreach(QRCodeVO aQR in PlayerModel.availableQRCodes)
			{
				if(aQR.hash == code)
				{
					validQR = new QRCodeVO();
					validQR.Copy(aQR);
					break;
				}
			}

			// An unknown code leaves both lists untouched and sends nothing to the server.
			if(validQR == null)
			{
				// invalid
				AudioManager.instance.PlaySfx("zapsplat_household_hand_lotion_tube_lid_click_close_12791");
				invalidContainer.SetActive(true);
				return;
            }

            AudioManager.instance.PlaySfx("CAR_GAS PEDAL SOUND_V2");

            bool alreadyScanned = false;
			foreach(QRCodeVO aQR in PlayerModel.userQRCodes)
			{
				if(aQR.hash == validQR.hash)
				{
					alreadyScanned = true;
					break;
				}
			}

			// Set for both valid outcomes; QRTableUI.Update sees it on a later frame and resyncs
			// its table.
			QRTableUI.shouldSync = true;

			if(alreadyScanned)
			{
                alreadyScannedContainer.SetActive(true);
			}
			else
			{
				// Added locally before the request, so the new code stays in the list even if the
				// empty error callback runs. On success the server's list replaces the local one.
				PlayerModel.userQRCodes.Add(validQR);
				FindObjectOfType<ZenroLioService>().SyncUserQRCodes(PlayerModel.userQRCodes, (response) => {
					PlayerModel.userQRCodes = response.userQRCodes;
				}, (request) => {
                    
				});


				qrController.Reset();
				qrController.StopWork();
				scanner.SetActive(false);

				// A valid hash not listed here leaves showBrand and showModel as they were, which
				// also affects the back route in OnBack.
				switch (validQR.hash)
				{
					case "ttjlr_stt1_issju76tgsvfrf56":

						MyCardsUI.showBrand = "jaguar";
						MyCardsUI.showModel = "I-TYPE III";

						break;

					case "ttjlr_stt2_98987ujy6yghytgh":
						MyCardsUI.showBrand = "jaguar";
						MyCardsUI.showModel = "Jaguar C-X75 Concept";

						break;

					case "ttjlr_stt3_siu7834hjd6hjgsd":
						MyCardsUI.showBrand = "jaguar";
						MyCardsUI.showModel = "Lightweight E-Type";

						break;

					case "ttjlr_stt4_kjh3422348ydsjkh":
						MyCardsUI.showBrand = "solnonor";
						MyCardsUI.showModel = "Range Rover Sport SVR";

						break;

					case "ttjlr_stt5_juu00983hjkhsdjh":
						MyCardsUI.showBrand = "solnonor";
						MyCardsUI.showModel = "Range Rover G4 Challenge";

						break;
				}

                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent("MyCards", NavMethod.Show);
            }
		}

		private void ResetCameraSize()
		{
			// Runs on each show and takes the first Camera found on this object or its children.
			gameObject.GetComponentInChildren<Camera>().orthographicSize = 1f;
		}

		private void OnPlaceholderPopupComplete()
		{
			OnBack();
		}
	}
}

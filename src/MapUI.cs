/*
 * Shows a zoomable, pannable map screen whose pins depend on the static initalQRCodeIndex: a
 * negative value gives the standard pins, 99 gives the single claim pin, and any other value gives
 * the QR pins with that pin preselected. Navigation events slide the screen in or out. Showing it
 * attaches button and gesture listeners, resets pan and zoom, then builds the pins; hiding it
 * detaches them. Pan, pinch and the zoom buttons all end in PanToPoint or ChangeScale, which share
 * mapPosition and mapScale and clamp them. Going back destroys the pins, resets the index to -1
 * and shows the screen that the index pointed back to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DigitalRubyShared;
using Dorromex;
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex.Mobile;
using TMPro;

namespace ZenroLio {
	public class MapUI : Menu {
		/// <summary>
		/// Set before this screen is shown: a negative value selects the standard pins, 99 the
		/// claim pin, and any other value is an index into the QR pins whose info opens on show.
		/// OnBack resets it to -1.
		/// </summary>
		public static int initalQRCodeIndex;

		public Button backBtn;

		public Button zoomInBtn;
		public Button zoomOutBtn;

		public const float MIN_ZOOM = 1f;
		public const float MAX_ZOOM = 5f;
		public const float ZOOM_INCREMENT = 1f;

		/// <summary>
		/// Largest pan offset along each axis at scale 1; PanToPoint multiplies it by the current
		/// image scale.
		/// </summary>
		public const float MAP_PAN_LIMIT = 640f;

		public MapPin mapPinPrefab;
		public GameObject mapContainer;
		public GameObject mapImage;

		public TextMeshProUGUI bannerTitle;
		public MapPin infoPin;

		private AndroidBackButton androidBackBtn;

		private PanGestureRecognizer panGesture;
		private ScaleGestureRecognizer scaleGesture;

		/// <summary>
		/// Current container offset and image scale. Every pan and zoom path writes these first and
		/// then copies them to the transforms, so they stay in step with the transforms.
		/// </summary>
		private Vector3 mapPosition = Vector3.zero;
		private Vector3 mapScale = Vector3.one;

		/// <summary>
		/// Pins built by SetupUI, kept so OnBack can destroy them.
		/// </summary>
		private List<MapPin> mapPins = new List<MapPin>(); 

		public override void Awake() {
			base.Awake();
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
			// Listening on both this screen's name and "All" lets one broadcast navigate every
			// screen at once.
			EventManager.StartListening<NavMethod>("Map", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "Map";
		}

		private void Start() {
			// Created once; AddListeners and RemoveListeners only register and unregister these
			// instances with FingersScript on each show and hide.
			panGesture = new PanGestureRecognizer();
			scaleGesture = new ScaleGestureRecognizer();
		}

		public void OnNavigation(NavMethod method) {
			// The first switch picks the slide direction, so a back navigation moves the opposite
			// way to a forward one; the second switch attaches or detaches listeners.
			switch(method) {
				case NavMethod.Show: {
					PushOnFromRight(0f);
					break;
				}
				case NavMethod.Hide: {
					PushOffToLeft(0f);
					break;
				}
				case NavMethod.ShowOnBack: {
					PushOnFromLeft(0f);
					break;
				}
				case NavMethod.HideOnBack: {
					PushOffToRight(0f);
					break;
				}
			}

			switch(method) {
				case NavMethod.ShowOnBack:
				case NavMethod.Show: {
					AddListeners();
					SetupUI();
					break;
				}
				case NavMethod.HideOnBack:
				case NavMethod.Hide: {
					RemoveListeners();
					break;
				}
			}
		}

		////////////////////////////////////////
		// LISTENERS
		////////////////////////////////////////

		public void AddListeners() {
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);
			
			zoomInBtn.onClick.AddListener(OnZoomIn);
			zoomOutBtn.onClick.AddListener(OnZoomOut);

			FingersScript.Instance.AddGesture(panGesture);
			FingersScript.Instance.AddGesture(scaleGesture);
			// Each show starts at the origin and at minimum zoom, which is why zoom out starts
			// disabled and zoom in enabled.
			mapPosition = Vector3.zero;
			mapContainer.transform.localPosition = mapPosition;
			mapScale = Vector3.one;
			mapImage.transform.localScale = Vector3.one;
			zoomInBtn.interactable = true;
			zoomOutBtn.interactable = false;

			panGesture.StateUpdated += OnPanGestureUpdate;
			scaleGesture.StateUpdated += OnScaleGestureUpdate;
		}

		public void RemoveListeners() {
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);

			FingersScript.Instance.RemoveGesture(panGesture);
			FingersScript.Instance.RemoveGesture(scaleGesture);

			zoomInBtn.onClick.RemoveListener(OnZoomIn);
			zoomOutBtn.onClick.RemoveListener(OnZoomOut);

			panGesture.StateUpdated -= OnPanGestureUpdate;
			scaleGesture.StateUpdated -= OnScaleGestureUpdate;
		}

		////////////////////////////////////////
		// UI
		////////////////////////////////////////

		private void SetupUI() {
			List<PointOfInterest> pinArray;
			// OnBack repeats this three-way test on initalQRCodeIndex to pick the screen to return
			// to, so the two must stay in step.
			if(initalQRCodeIndex < 0) {
				pinArray = standardPins;
				bannerTitle.text = "SYLEZA MAP";
			} else if(initalQRCodeIndex == 99) {
				pinArray = claimPins;
				bannerTitle.text = "CLAIM YOUR PACK";
			} else {
				pinArray = qrPins;
				bannerTitle.text = "QR CODE MAP";
			}

			infoPin.gameObject.SetActive(false);

			for(int i = 0; i < pinArray.Count; i++) {
				PointOfInterest pOi = pinArray[i];
				MapPin mapPin = Instantiate(mapPinPrefab, Vector3.zero, Quaternion.identity);
				mapPin.transform.SetParent(mapContainer.transform);
				mapPin.transform.localScale = Vector3.one;
				// A lone pin gets no number; otherwise pins are labelled from 1, so the five QR
				// pins read 1 to 5.
				string pinIndex = pinArray.Count == 1 ? "" : (i + 1).ToString();
				// The scale is read when the pin is tapped, so the pan target follows the zoom at
				// that moment.
				mapPin.Setup(pOi.x, pOi.y, pinIndex, pOi.title, pOi.body, mapImage.gameObject, delegate() {
					ShowPinInfo(mapPin);
					PanToPoint(-mapPin.pinX * mapImage.transform.localScale.x, -(mapPin.pinY * mapImage.transform.localScale.x) - MapPin.INFO_OFFSET_Y);
				});
				mapPins.Add(mapPin);
			}

			// A QR index selects that pin directly and must be below qrPins.Count; the standard
			// and claim maps start on their first pin. Example: index 2 starts on the third QR
			// pin.
			MapPin startPin = (initalQRCodeIndex >= 0 && initalQRCodeIndex != 99) ? mapPins[initalQRCodeIndex] : mapPins[0];
			// Negating the pin's scaled position moves the container so the pin lands at its
			// parent's origin, with y lowered by a further MapPin.INFO_OFFSET_Y.
			PanToPoint(-startPin.pinX * mapImage.transform.localScale.x, -(startPin.pinY * mapImage.transform.localScale.x) - MapPin.INFO_OFFSET_Y);

			// The standard map opens with no info shown; the QR and claim maps open the start
			// pin's info.
			if(initalQRCodeIndex >= 0) {
				ShowPinInfo(startPin);
			}
		}

		////////////////////////////////////////
		// HANDLERS
		////////////////////////////////////////

		private void OnBack() {
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			// The pins are destroyed here so that the next show rebuilds them from whatever
			// initalQRCodeIndex holds then.
			foreach(MapPin mapPin in mapPins) {
				Destroy(mapPin.gameObject);
			}
			mapPins.Clear();
			string screenName = "Syleza";
			if(initalQRCodeIndex < 0) {
				screenName = "Syleza";
			} else if(initalQRCodeIndex == 99) {
				screenName = "RedeemPack";
			} else {
				screenName = "QRTable";
			}
			// Reset only after the return screen is chosen, because that choice reads the old
			// value.
			initalQRCodeIndex = -1;

			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent(screenName, NavMethod.ShowOnBack);
		}

		//This controls the pan/drag to move function
		private void OnPanGestureUpdate(GestureRecognizer gesture) {
			PanGestureRecognizer pan = (PanGestureRecognizer)gesture;
		
            // DeltaX and DeltaY are the movement since the last update, so they are added to the
            // stored position.
            PanToPoint(mapPosition.x + pan.DeltaX, mapPosition.y + pan.DeltaY);
		}

		private void OnScaleGestureUpdate(GestureRecognizer gesture) {
			ScaleGestureRecognizer scaleGesture = (ScaleGestureRecognizer)gesture;

			// change is s - s*m, so -change is s(m-1) and the new scale is s*m. At scale 2 with
			// multiplier 1.1, change is -0.2 and the scale becomes 2.2 before clamping.
			float change = mapScale.x - (mapScale.x * scaleGesture.ScaleMultiplier);

			ChangeScale(-change);
		}

		private void OnZoomIn() {
			ChangeScale(ZOOM_INCREMENT);
		}

		private void OnZoomOut() {
			ChangeScale(-ZOOM_INCREMENT);
		}

		//Function to keep the scale between min and max
		void ChangeScale(float increment) {
			mapScale.x += increment;
			mapScale.y += increment;


			// Both buttons are enabled first, and then the one at a limit is disabled, so any
			// scale strictly inside the range leaves both usable.
			zoomInBtn.interactable = true;
			zoomOutBtn.interactable = true;
			
			// Only x is tested because this class changes x and y together. Example: 4.6 plus 1
			// gives 5.6, which is clamped to 5 and disables zoom in.
			if (mapScale.x >= MAX_ZOOM)
            {
            	mapScale.x = MAX_ZOOM;
				mapScale.y = MAX_ZOOM;
            	zoomInBtn.interactable = false;
            	zoomOutBtn.interactable = true;
            }
            else if (mapScale.x <= MIN_ZOOM)
            {
            	mapScale.x = MIN_ZOOM;
				mapScale.y = MIN_ZOOM;
            	zoomInBtn.interactable = true;
            	zoomOutBtn.interactable = false;
            }

            mapImage.transform.localScale = mapScale;
		}

		//Function to stop the map panning too far
		void PanToPoint (float x, float y) {
			mapPosition.x = x;
			mapPosition.y = y;

			// The limit grows with zoom. At scale 2 it is 1280, so a requested x of 1500 becomes
			// 1280 and -1500 becomes -1280.
			float panLimit = MAP_PAN_LIMIT * mapImage.transform.localScale.x;
			if (mapPosition.x < -panLimit) { mapPosition.x = -panLimit; }
			if (mapPosition.x > panLimit) { mapPosition.x = panLimit; }
			if (mapPosition.y < -panLimit) { mapPosition.y = -panLimit; }
			if (mapPosition.y > panLimit) { mapPosition.y = panLimit; }

			mapContainer.transform.localPosition = mapPosition;
		}

		private void ShowPinInfo(MapPin mapPin) {
			infoPin.gameObject.SetActive(true);
			// One shared info pin takes the tapped pin's data, so only one info panel shows at a
			// time.
			infoPin.Setup(mapPin);
			infoPin.ShowInfo();
		}

		////////////////////////////////////////
		// POINTS OF INTEREST
		////////////////////////////////////////

		private List<PointOfInterest> standardPins = new List<PointOfInterest>() {
			new PointOfInterest("Northwind Motors Stand", "We have some fabulous models on show, including the I-PACE First Edition as well as the 575hp Ridgeway Sport SVR.\n\n<b>TRAILMARK EXPERIENCE</b>\n\nExperience Trailmark off-road capabilities first-hand from the passenger seat as you join our instructors while they tackle obstacles along our off-road course.", 344f * 1f, 130f * 1f),
			new PointOfInterest("Northwind Experience", "Back by popular demand Northwind will be offering you the opportunity to experience the exhilarating performance of F-TYPE. This is your chance to be in the passenger seat as it takes on our drift track in the hands of one of our professional drivers.", 436f * 1f, 207f * 1f),
			new PointOfInterest("First Glance Paddock", "From here you'll be able to explore some of our fabulous models before they take on The Hillclimb - the most iconic aspect of the Syleza Festival of Speed. ", -567f * 1f, 45f * 1f)
		};

		/// <summary>
		/// The order matches the QR index, so initalQRCodeIndex 0 to 4 selects these entries in
		/// turn.
		/// </summary>
		private List<PointOfInterest> qrPins = new List<PointOfInterest>() {
			new PointOfInterest("Northwind Motors Stand", "Find the newest member of the Ridgeway family. Its name originally meant 'veil', but fortunately the bonus QR code won't be hard to spot.", 316f, 155f),
			new PointOfInterest("Northwind Motors Stand", "Your second bonus QR code is on the cub of the PACE family. A compact SUV with the agility and performance of a true Northwind.", 346f, 107f),
			new PointOfInterest("Northwind Motors Stand", "Special Vehicle Operations have created this stunning performance SUV. Make sure you grab your bonus QR Code.", 376f, 160f),
			new PointOfInterest("First Glance Paddock", "Legendary off-road ability, powerful V8 engine and built by Classic Works. Can you find this 70th Anniversary limited edition? There's a bonus QR code in it for you.", -581f, 50f),
			new PointOfInterest("First Glance Paddock", "Find this track racer, specially built for British warriors, and collect your bonus QR code.", -545f, 18)
		};

		private List<PointOfInterest> claimPins = new List<PointOfInterest>() {
			new PointOfInterest("Northwind Motors Stand", "To redeem your special edition Northwind Motors ZenroLio pack of cards visit the Northwind Motors stand (see below map pin for stand location) and scan the QR code on the back of the pack.", 344f, 130f)
		};
	}
}

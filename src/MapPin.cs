using Dorromex.Controllers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	// Handles the display and data for a map pin. 
	public class MapPin : MonoBehaviour
	{
		public GameObject mapImage;
		public GameObject infoContainer;
		public Button pinButton;
		public Button infoCloseButton;
		public TextMeshProUGUI titleText;
		public TextMeshProUGUI bodyText;
		public TextMeshProUGUI pinText;
		public float pinX;
		public float pinY;
		public bool isInfoPin;
		public string pinLabel;
		public string infoTitle;
		public string infoBody;
		private bool isSetup;
		public PinClickHandler onPinClick;
		// A zero scale forces the pin position to be recalculated on the next update
		private Vector3 previousMapScale = Vector3.zero;
		public const float INFO_OFFSET_Y = 231;

		void Start()
		{
			pinButton.onClick.AddListener(OnPinClick);
			infoCloseButton.onClick.AddListener(OnInfoCloseClick);
			infoContainer.SetActive(false);
		}

		void OnDestroy()
		{
			pinButton.onClick.RemoveListener(OnPinClick);
			infoCloseButton.onClick.RemoveListener(OnInfoCloseClick);
		}

		void Update()
		{	
			// Returns early unless the map's x scale has changed since the last placement; only x
			// is compared, so a change in y alone is ignored.
			if (!isSetup || previousMapScale != Vector3.zero && previousMapScale.x == mapImage.transform.localScale.x) return;
			// Moves the pin position by the scale of the map image so it follows the map when zoomed
			transform.localPosition = new Vector3(pinX * mapImage.transform.localScale.x, pinY * mapImage.transform.localScale.y, 0);
			previousMapScale = new Vector3(mapImage.transform.localScale.x, mapImage.transform.localScale.y, mapImage.transform.localScale.z);
		}

		public void Setup(MapPin refPin)
		{
			// Copies the reference pin; its pinY already has 50 subtracted and the next line adds
			// it back, so this pin sits 50 higher than a fresh Setup with the same y.
			Setup(refPin.pinX, refPin.pinY, refPin.pinLabel, refPin.infoTitle, refPin.infoBody, refPin.mapImage, refPin.onPinClick);
			// If sharing a pin, add on height so it lines up with the more info
			pinY += 50;
		}

		public void Setup(float x, float y, string pinLabel,  string infoTitle, string infoBody, GameObject mapImage, PinClickHandler pinClickHandler)
		{
			gameObject.SetActive(true);
			this.pinLabel = pinLabel;
			this.infoTitle = infoTitle;
			this.infoBody = infoBody;
			pinX = x;
			// The stored pin sits 50 units below the given y.
			pinY = y - 50;
			onPinClick = pinClickHandler;
			isSetup = true;
			this.mapImage = mapImage;
			// ToUpper throws if infoTitle is null.
			titleText.text = infoTitle.ToUpper();
			bodyText.text = infoBody;
			pinText.text = pinLabel;
			// Always update
			previousMapScale = Vector3.zero;
			infoContainer.SetActive(false);
		}

		public void ShowInfo()
		{
			infoContainer.SetActive(true);
			// Moving to the last sibling draws this pin and its info box over the other pins.
			transform.SetAsLastSibling();
		}

		private void OnPinClick()
		{
			if (onPinClick != null) onPinClick();
		}

		private void OnInfoCloseClick()
		{
			infoContainer.SetActive(false);
			// Info pins hide themselves entirely when their box closes.
			if (isInfoPin) gameObject.SetActive(false);
		}
	}
}

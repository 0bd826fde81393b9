using Dorromex.ExtensionMethods;
using UnityEngine;

namespace ZenroLio
{
	// This works with the grey barrier graphics for different brands in game to add the branding for solnonor or jaguar
	public class InGameBackground : MonoBehaviour
	{	
		public GameObject jaguarBackground;
		public GameObject solnoNorBackground;

		void Start()
		{
			Hide();
		}

		public void Show()
		{
			// Any brand other than JAGUAR shows the SolnoNor background, so exactly one background
			// is active after Show.
			bool jaguar = PlayerModel.brand == Brand.JAGUAR;
			jaguarBackground.SetActive(jaguar);
			solnoNorBackground.SetActive(!jaguar);
		}

		public void Hide()
		{
			jaguarBackground.SetActive(false);
			solnoNorBackground.SetActive(false);
		}
	}
}

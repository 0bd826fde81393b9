/*
 * On start, when SafeZoneController reports an iPhone X, raises this rect's top edge by 100 units.
 */
using Dorromex.Controllers;
using UnityEngine;

namespace ZenroLio
{
	public class IPhoneXNotch : MonoBehaviour
	{
		void Start()
		{
			if (SafeZoneController.isIPhoneX)
			{
				RectTransform rect = GetComponent<RectTransform>();
				rect.offsetMax = new Vector2(rect.offsetMax.x, rect.offsetMax.y + 100);
			}
		}
	}
}

using Dorromex.Base;
using ZenroLio;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	// Used on the classic timer bar and multiplayer mode
	[RequireComponent(typeof(Image))]
	public class TimerBarUI : MonoBehaviour
	{
	}
}

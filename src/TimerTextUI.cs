using Dorromex.Base;
using ZenroLio;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	// Used in classic and multiplayer mode
	// The notion of timed card play is now outdated
	[RequireComponent(typeof(Text))]	
	public class TimerTextUI : MonoBehaviour
	{
		/// <summary>
		/// Start and Update have empty bodies, so this component does nothing at runtime.
		/// </summary>
		void Start()
		{
		}

		void Update()
		{	
		}
	}
}

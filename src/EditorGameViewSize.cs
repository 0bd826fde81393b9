/*
 * MonoBehaviour whose Awake and SetGameViewScale bodies are empty, so it does nothing.
 */
using UnityEngine;

namespace ZenroLio
{
	public class EditorGameViewSize : MonoBehaviour
	{
		void Awake()
		{

		}

		void SetGameViewScale()
		{
		}
	}
}

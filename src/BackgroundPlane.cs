using UnityEngine;

namespace ZenroLio
{
	// Just a simple Component with no extra properties added.
	// Used in the TopTumps scene
	public class BackgroundPlane : MonoBehaviour
	{
	}
}

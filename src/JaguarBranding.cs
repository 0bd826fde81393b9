/*
 * Empty component with no fields or methods; its presence is all it adds.
 */
using UnityEngine;

namespace ZenroLio
{
	public class JaguarBranding : MonoBehaviour
	{
	}
}

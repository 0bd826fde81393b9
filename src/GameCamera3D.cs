using UnityEngine;

namespace ZenroLio
{
	/// <summary>
	/// Has no behaviour of its own.
	/// </summary>
	public class GameCamera3D : MonoBehaviour
	{
		// Start is called before the first frame update
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{

		}
	}
}

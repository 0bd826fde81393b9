/*
 * Holds a titled text entry and its x and y position, set once by the constructor.
 */
namespace ZenroLio
{
	public class PointOfInterest
	{
		public string title;
		public string body;
		public float x;
		public float y;

		public PointOfInterest (string title, string body, float x, float y)
		{
			this.title = title;
			this.body = body;
			this.x = x;
			this.y = y;
		}
	}
}

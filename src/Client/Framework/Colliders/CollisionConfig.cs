/*
 * Holds the collision shape kinds; Circle is the only one.
 */
namespace Client.Framework.Colliders
{
	public static class CollisionConfig
	{
		public enum ShapeType
		{
			Circle,
		}
	}
}

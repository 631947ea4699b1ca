using UnityEngine;

namespace Client.Game.Boids
{
	/// <summary>
	/// Anything a boid can steer by: a position.
	/// </summary>
	public interface IObject
	{
		Vector3 Position { get; set; }
	}
}

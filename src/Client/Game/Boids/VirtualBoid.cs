/*
 * A minimal IObject holding only a position, set at construction and freely read or replaced.
 */
using UnityEngine;

namespace Client.Game.Boids
{
    public class VirtualBoid : IObject
    {
		private Vector3 position;
		
		public VirtualBoid(Vector3 pos)
		{
			Position = pos;
		}
	
        public Vector3 Position
		{
			get
			{
				return position;
			}
			
			set
			{
				position = value;
			}
		}
    }
}

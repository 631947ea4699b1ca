using System.Collections.Generic;
using UnityEngine;

namespace Client.Game.MathUtil
{
	/// <summary>
	/// Grid directions: 0 up (y-1), 1 right (x+1), 2 down (y+1), 3 left (x-1); the eight-way
	/// directions add 4 up-right, 5 right-down, 6 down-left and 7 left-up.
	/// </summary>
	public static class Dir
	{
		public enum Direction
		{
			Up,
			Right,
			Down,
			Left,
		}

		public static readonly string[] Dir2ShortNameList = { "U", "R", "D", "L", "UR", "RD", "DL", "LU" };

		private static readonly Vector3[] vectors =
		{
			new Vector3(0, -1, 0),
			new Vector3(1, 0, 0),
			new Vector3(0, 1, 0),
			new Vector3(-1, 0, 0),
		};

		public static Vector3 Dir2Vector(int dir)
		{
			return vectors[dir];
		}

		public static Vector2 Dir2Vector2(int dir)
		{
			return vectors[dir];
		}

		public static Vector2 Dir2Vector2(Direction dir)
		{
			return vectors[(int)dir];
		}

		public static int RevDir(int dir)
		{
			return (dir + 2) % 4;
		}

		/// <summary>
		/// The four directions starting from dir, turning right.
		/// </summary>
		public static List<int> GetDirs(int dir)
		{
			return new List<int> { dir, (dir + 1) % 4, (dir + 2) % 4, (dir + 3) % 4 };
		}

		/// <summary>
		/// The nearest of the four directions; a tie goes to the horizontal one.
		/// </summary>
		public static int Vector2Dir(Vector3 v)
		{
			if (Mathf.Abs(v.x) >= Mathf.Abs(v.y))
			{
				return v.x >= 0 ? 1 : 3;
			}
			return v.y >= 0 ? 2 : 0;
		}

		/// <summary>
		/// The nearest of the eight directions.
		/// </summary>
		public static int Vector2Dir8(Vector3 v)
		{
			int[] byOctant = { 1, 5, 2, 6, 3, 7, 0, 4 };
			float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
			int octant = Mathf.RoundToInt(angle / 45f);
			return byOctant[(octant + 8) % 8];
		}
	}
}

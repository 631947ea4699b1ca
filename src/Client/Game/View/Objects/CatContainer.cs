using Client.Framework.Behaviours;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.View.Objects
{
	/// <summary>
	/// A character prefab: the root of its Spine skeleton.
	/// </summary>
	public class CatContainer : SystemBehaviour
	{
		public SpineObserver spine;

		public void SetSortingLayer(string layerName)
		{
			spine.GetComponent<MeshRenderer>().sortingLayerName = layerName;
		}
	}
}

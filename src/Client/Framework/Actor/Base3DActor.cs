using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Actor
{
	/// <summary>
	/// An actor that a shared state (BaseFSM) drives; uniqId tells actors apart in logs and lookups.
	/// </summary>
	public class Base3DActor : SystemBehaviour
	{
		private static int sequenceId;

		public int uniqId;
		public bool active;
		public BaseFSM state { get; set; }

		/// <summary>
		/// Places the actor under parent with a fresh transform, id and no state.
		/// </summary>
		public virtual void Initialize(Transform parent)
		{
			cachedTransform.SetParent(parent, false);
			InitializeTransform();
			uniqId = ++sequenceId;
			state = null;
			active = true;
		}
	}
}

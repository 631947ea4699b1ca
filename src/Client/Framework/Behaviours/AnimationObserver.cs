using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// Plays the states and transitions of the Animator on its object.
	/// </summary>
	public class AnimationObserver : SystemBehaviour
	{
		private Animator _animator;

		public Animator animator
		{
			get
			{
				if (_animator == null)
				{
					_animator = GetComponent<Animator>();
				}
				return _animator;
			}
		}

		public void Play(string stateName)
		{
			animator.Play(stateName);
		}

		/// <summary>
		/// Moves to the next state through the trigger of that name.
		/// </summary>
		public void PlayTransition(string trigger)
		{
			animator.SetTrigger(trigger);
		}
	}
}

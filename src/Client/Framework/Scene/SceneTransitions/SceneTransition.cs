/*
 * Base for transition effects: the Start calls reset elapsed time and may set the duration,
 * subclasses advance CurrentTime in OnFadeIn or OnFadeOut, and IsFading ends only when CurrentTime
 * exactly equals TargetTime.
 */
using UnityEngine;
using Client.Framework.Core;

namespace Client.Framework.Scene.SceneTransitions
{
	public class SceneTransition : SystemBehaviour 
	{
		protected float TargetTime { 
			set; get;
		}
		
		protected float CurrentTime { 
			set; get;
		}
		
		public virtual void StartFadeIn(float time = -1.0f)
		{
			// A negative time, as with the default -1, keeps the previous duration.
			if(0 <= time)
			{
				TargetTime = time;
			}
			CurrentTime = 0.0f;
		}
		
		public virtual void StartFadeOut(float time = -1.0f)
		{
			if(0 <= time)
			{
				TargetTime = time;
			}
			CurrentTime = 0.0f;
		}
		
		public bool IsFading()
		{
			return (CurrentTime != TargetTime) ? true : false;
		}
		
		public virtual void OnFadeIn()
		{
			
		}
		
		public virtual void OnFadeOut()
		{
			
		}
	}
}

/*
 * Holds one shared state object per string key and switches actors between them. AddState
 * overwrites any earlier entry for the same key and stamps the key on the state, and GetState
 * throws KeyNotFoundException for an unknown key. ChangeState calls OnDestroy on the old state
 * before OnStart on the new one. Every actor in a given state shares one instance, so per-actor
 * data has to live on the actor.
 */
using Client.Framework.Actor;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.Controller.State
{
	public class FSMManager : SceneSingleton<FSMManager>
	{
		private bool logging;
		private System.Collections.Generic.Dictionary<string, BaseFSM> fsmList = new System.Collections.Generic.Dictionary<string, BaseFSM>();

		public void	AddState<T>( string key, T fsm ) where T : BaseFSM
		{
			this.fsmList[key] = fsm;
			fsm.key = key;
		}

		public bool	IsState( string key )
		{
			if ( key == System.String.Empty )
			{
				return false;
			}
			return this.fsmList.ContainsKey( key );
		}

		public BaseFSM GetState( string key )
		{
			return this.fsmList[key];
		}

		public void ChangeState( Base3DActor actor, string key )
		{
			if ( actor.state != null )
			{
				this._debugPrintf( actor, "OnDestroy" );
				actor.state.OnDestroy( actor );
			}
			actor.state = this.GetState( key );
			this._debugPrintf( actor, "OnStart" );
			actor.state.OnStart( actor );
		}
		private void _debugPrintf(Base3DActor actor, string func)
		{
			if (!Debug.isDebugBuild || !this.logging)
			{
				return;
			}
			Debug.Log(string.Format("[{0}] {1}.{2}",actor.uniqId, actor.state.className,func));
		}
	}
}

/*
 * Keeps a scene's named states and passes each frame's update to the current one. A switch ends
 * the current state with OnDestroy before the next state gets OnStart with the caller's parameter.
 */
using System.Collections.Generic;

namespace Client.Framework.Scene
{
	/// <summary>
	/// States registered by name; ChangeState ends the current state before the next one starts.
	/// </summary>
	public class SceneFSMController<T>
	{
		private readonly T owner;
		private readonly Dictionary<string, FSMState<T>> states = new Dictionary<string, FSMState<T>>();

		public FSMState<T> CurrentState { get; private set; }

		public SceneFSMController(T owner)
		{
			this.owner = owner;
		}

		public void RegisterState(string name, FSMState<T> state)
		{
			state.entity = owner;
			state.stateName = name;
			states[name] = state;
		}

		public void ChangeState(string name, object param)
		{
			if (CurrentState != null)
			{
				CurrentState.OnDestroy();
			}
			// An unknown name throws KeyNotFoundException after the old state has already ended.
			CurrentState = states[name];
			CurrentState.OnStart(param);
		}

		public void OnUpdate()
		{
			if (CurrentState != null)
			{
				CurrentState.OnUpdate();
			}
		}
	}
}

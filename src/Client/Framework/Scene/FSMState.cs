namespace Client.Framework.Scene
{
	/// <summary>
	/// One state of a scene's state machine; entity is the scene that owns it.
	/// </summary>
	public class FSMState<T>
	{
		public T entity;
		public string stateName;

		public virtual void OnStart(object param)
		{
		}

		public virtual void OnUpdate()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnTouched(int type, int value)
		{
		}
	}
}

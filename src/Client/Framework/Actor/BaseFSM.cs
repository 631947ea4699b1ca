namespace Client.Framework.Actor
{
	/// <summary>
	/// A state shared by every actor in it: per-actor data lives on the actor.
	/// </summary>
	public class BaseFSM
	{
		public string key;

		public string className
		{
			get { return GetType().Name; }
		}

		public virtual void OnStart(Base3DActor actor)
		{
		}

		public virtual void OnUpdate(Base3DActor actor)
		{
		}

		public virtual void OnDestroy(Base3DActor actor)
		{
		}
	}
}

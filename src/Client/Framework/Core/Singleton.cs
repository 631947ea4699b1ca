namespace Client.Framework.Core
{
	/// <summary>
	/// One plain object for the whole run, created on first use.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}
}

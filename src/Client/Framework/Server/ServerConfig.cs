namespace Client.Framework.Server
{
	public static class ServerConfig
	{
		/// <summary>
		/// The device kind that requests and report forms name.
		/// </summary>
		public enum DeviceType
		{
			android,
		}
	}
}

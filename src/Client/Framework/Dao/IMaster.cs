namespace Client.Framework.Dao
{
	/// <summary>
	/// A master table that MasterManager fills from its data file.
	/// </summary>
	public interface IMaster
	{
		void Load(string json);
	}
}

namespace Client.Game.Model.Master
{
	/// <summary>
	/// A script variable: its type ("Int", "Float" or "String") and default value as text.
	/// </summary>
	public class ScriptVarModel
	{
		public string key;
		public string type;
		public string value;
	}
}

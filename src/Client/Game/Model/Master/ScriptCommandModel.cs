namespace Client.Game.Model.Master
{
	/// <summary>
	/// One row of a story script: a ScriptEngine command with up to six arguments and a text.
	/// Missing arguments read as empty strings.
	/// </summary>
	public class ScriptCommandModel
	{
		public int id;
		public string command = string.Empty;
		public string arg1 = string.Empty;
		public string arg2 = string.Empty;
		public string arg3 = string.Empty;
		public string arg4 = string.Empty;
		public string arg5 = string.Empty;
		public string arg6 = string.Empty;
		public string text = string.Empty;
	}
}

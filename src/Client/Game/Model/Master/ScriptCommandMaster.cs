using Client.Framework.Dao;

namespace Client.Game.Model.Master
{
	/// <summary>
	/// The story script rows, in order.
	/// </summary>
	public class ScriptCommandMaster : MasterBase<ScriptCommandModel>
	{
	}
}

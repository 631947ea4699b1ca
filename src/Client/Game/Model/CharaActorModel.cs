using Client.Framework.Dao;
using Client.Game.Model.Master;

namespace Client.Game.Model
{
	/// <summary>
	/// One owned character or placed enemy, saved as JSON: its master id, unique id, levels and hit
	/// points. The master row and the values at its level are derived again by UpdateValue.
	/// </summary>
	public class CharaActorModel
	{
		public int charaId;
		public int uniqId;
		public int baseLevel;
		public int dopingLevel;
		public int hp;

		private CharaModel _charaModel;
		private CharaParamModel _paramModel = new CharaParamModel();

		public CharaModel charaModel { get { return _charaModel; } }
		public CharaParamModel paramModel { get { return _paramModel; } }

		public CharaActorModel()
		{
		}

		public CharaActorModel(int charaId, int uniqId)
		{
			this.charaId = charaId;
			this.uniqId = uniqId;
		}

		public int GetUniqId()
		{
			return uniqId;
		}

		public int GetHp()
		{
			return hp;
		}

		/// <summary>
		/// The level is the base level plus the doping level; hit points and attack grow with it in
		/// step, and hit points above the new maximum are cut down to it.
		/// </summary>
		public void UpdateValue()
		{
			_charaModel = MasterManager.Instance.Get<CharaMaster>().Get(charaId);
			_paramModel = new CharaParamModel();
			_paramModel.maxHp = _charaModel.hp * (baseLevel + dopingLevel);
			_paramModel.attack = _charaModel.attack * (baseLevel + dopingLevel);
			_paramModel.attackLength = _charaModel.attackLength;
			if (hp > _paramModel.maxHp)
			{
				hp = _paramModel.maxHp;
			}
		}

		public void FullRecovery()
		{
			hp = _paramModel.maxHp;
		}
	}
}

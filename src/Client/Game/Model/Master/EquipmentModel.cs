using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Game.Model.Master
{
	/// <summary>
	/// An equipment item (id is the item id). spriteName and attachSlot are comma-separated lists of
	/// the same length: each sprite of the item sheet goes on the Spine slot at the same place.
	/// effects hold the values at level 1; an effect grows by that value with each level.
	/// </summary>
	public class EquipmentModel
	{
		public enum EquipmentType
		{
			Hat,
			Neck,
		}

		public const int MaxLevel = 10;

		public class EffectData
		{
			public string type;
			public string color;
			public int value;
		}

		public int id;
		public int rarity;
		public string equipmentType;
		public string spriteName;
		public string attachSlot;
		public List<EffectData> effects = new List<EffectData>();

		public EquipmentType GetEquipmentType()
		{
			return (EquipmentType)Enum.Parse(typeof(EquipmentType), equipmentType);
		}

		public List<string> GetSpriteName()
		{
			return spriteName.Split(',').ToList();
		}

		public List<string> GetAttachSlot()
		{
			return attachSlot.Split(',').ToList();
		}

		/// <summary>
		/// New effect objects with the values at this level (0 gives zero values).
		/// </summary>
		public List<EffectData> GetEffectDataList(int level)
		{
			level = Math.Min(level, MaxLevel);
			return effects.Select(effect => new EffectData
			{
				type = effect.type,
				color = effect.color,
				value = effect.value * level,
			}).ToList();
		}

		/// <summary>
		/// One line per effect, e.g. "Attack Red +10".
		/// </summary>
		public static string GetEffectString(List<EffectData> list)
		{
			return string.Join("\n", list.Select(effect => string.Format("{0} {1} +{2}", effect.type, effect.color, effect.value)).ToArray());
		}
	}
}

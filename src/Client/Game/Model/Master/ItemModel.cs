using System;

namespace Client.Game.Model.Master
{
	/// <summary>
	/// One item. type holds an ItemType name; for a Chara item comment holds the character index.
	/// An empty thumbnail means the sprite is named after the id.
	/// </summary>
	public class ItemModel
	{
		public enum ItemType
		{
			Gem,
			Coin,
			StartAbility,
			Ability,
			Chara,
			Equipment,
			Crystal,
		}

		public int id;
		public string name;
		public string comment;
		public string thumbnail;
		public string type;

		public ItemType GetItemType()
		{
			return (ItemType)Enum.Parse(typeof(ItemType), type);
		}
	}
}

using Client.Framework.Core;

namespace Client.Game.Model
{
	/// <summary>
	/// A mailbox entry: an item and count with a comment, the days left to receive it (0 = no
	/// limit) and when it was added, or received once it is in the history.
	/// </summary>
	public class ItemInventoryModel
	{
		public int itemId;
		public int count;
		public string comment;
		public int periodDay;
		public string createdAt;

		public ItemInventoryModel()
		{
		}

		public ItemInventoryModel(int itemId, int count, string comment, int periodDay)
		{
			this.itemId = itemId;
			this.count = count;
			this.comment = comment;
			this.periodDay = periodDay;
			this.createdAt = DateTimeEx.NowString();
		}
	}
}

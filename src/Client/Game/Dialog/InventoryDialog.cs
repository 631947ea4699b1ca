/*
 * Lists inventory items under two tabs, unreceived and received, and lets the player receive one
 * item or all of them after a confirmation. Every tab switch and every receive calls
 * CreateButtonList. That method returns all current buttons to the pool and builds fresh ones from
 * ItemInventory for the current dispType. Show always opens on the unreceived tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Items;
using Client.Framework.Behaviours.UI;
using Client.Framework.Dao;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Game.Model;
using Client.Game.Model.Master;
using Client.Game.View.UI;

namespace Client.Game.Dialog
{
	/// <summary>
	/// 受取箱ダイアログ
	/// </summary>
    public class InventoryDialog : AnimationDialog
	{
		#region define field

		[SerializeField] ScrollRect scroll = default;
		[SerializeField] GameObject scrollRoot = default;
		[SerializeField] ButtonObserver allAcceptButton = default;
		[SerializeField] TabButton nonRevievedTab = default;
		[SerializeField] TabButton recievedTab = default;
		[SerializeField] GameObject InventoryNonRecievedButtonPrefab = default;
		[SerializeField] GameObject InventoryRecievedButtonPrefab = default;

		enum DispType
		{
			NonRecieve,//受け取り前
			Recieved,//受け取り後
		}
		#endregion define field

		#region private field

		private Action<string> onSelected = (string a) => { };
		private System.Action onCancel = () => { };
		private List<ItemInventoryModel> recievedList;
		private List<ItemInventoryModel> nonRecievedList;
		/// <summary>
		/// Buttons currently shown, in list order; cleared and rebuilt by CreateButtonList.
		/// </summary>
		private List<InventoryButtonList> inventoryButtonList = new List<InventoryButtonList>();
		private DispType dispType = DispType.NonRecieve;
		private bool initalize;

		#endregion private field

		#region public method
		public override void Show(System.Action onClosed)
		{
			// Resets to the unreceived tab and rebuilds the list before the dialog appears.
			OnClickNonRecieveTab();
			base.Show(onClosed);
		}
		private void CreateButtonList()
		{
			foreach(var button in inventoryButtonList)
			{
				SceneSingleton<Client.Framework.Pools.ObjectPool>.Instance.DestroyPool(button.gameObject);
			}
			inventoryButtonList.Clear();
			// The list is fetched again on each call, so button indices always match the inventory
			// list as it stands at the rebuild.
			var list = dispType == DispType.NonRecieve ? Singleton<ItemInventory>.Instance.GetItemInventryList() : Singleton<ItemInventory>.Instance.GetRecievedInventryList();
			var itemMaster = GameSingleton<MasterManager>.Instance.Get<ItemMaster>();
			for (int i =0; i < list.Count; i++)
			{
				var modelData = list [i];
				var button = SceneSingleton<Client.Framework.Pools.ObjectPool>.Instance.CreateGameObject<InventoryButtonList> ((dispType == DispType.NonRecieve) ? InventoryNonRecievedButtonPrefab : InventoryRecievedButtonPrefab);
				button.cachedTransform.SetParent (scrollRoot.transform);
				button.InitializeTransform();
				button.name = "InventoryButton" + i.ToString();
				
				var date = modelData.createdAt;
				// Unreceived entries show the remaining days instead of the creation date, and
				// show nothing when periodDay is 0 or less; periodDay 3, for example, formats as
				// あと3日.
				if(dispType == DispType.NonRecieve)
				{
					date = string.Empty;
					if(modelData.periodDay > 0)
					{
						date = string.Format("あと{0}日" ,modelData.periodDay);
					}
				}

				var item = itemMaster.Get(modelData.itemId);
				// The index comes back through onClicked and is passed to ItemInventory.Recieve,
				// so it must be the position in the list fetched above.
				button.SetIndex(i);
				button.SetText(item.name, modelData.count, modelData.comment, date);
				button.SetSprite(GameSingleton<ItemThumbnailController>.Instance.GetItemThumbnail(modelData.itemId));
				button.onClicked = this.OnClickButtons;
				this.inventoryButtonList.Add(button);
			}
			// The receive-all button appears only when the list has entries.
			allAcceptButton.SetActive(list.Count > 0);
		}
		#endregion public method

		#region private method

		/// <summary>
		/// キャンセルボタンクリックイベント.
		/// </summary>
		public void OnClickCancel()
		{
			Hide(onCancel);
		}
		
		/// <summary>
		/// 全受け取りボタンクリックイベント.
		/// </summary>
		public void OnClickAllRecieve()
		{			
			// Ignored while another dialog is active, so only one confirmation is open at a time.
			if (SceneSingleton<DialogManager>.Instance.IsActive(true))
			{
				return;
			}
			
			SceneSingleton<DialogManager>.Instance.ShowYesNoDialog("全受取", "全てのアイテムを受け取ますか？", (int result) =>
			{
				if(result != (int)DialogManager.Result.Yes)
				{
					return;
				}
				// Rebuilds from the inventory after AllRecieve so the buttons reflect its new
				// contents.
				Singleton<ItemInventory>.Instance.AllRecieve();
				CreateButtonList();
				SceneSingleton<DialogManager>.Instance.ShowOkDialog("受取完了", "全てのアイテムを受け取りました", () =>
				{
				});
			});
		}
		
		/// <summary>
		/// 受取前タブボタン押下イベント.
		/// </summary>
		public void OnClickNonRecieveTab()
		{
			nonRevievedTab.SetActive(true);
			recievedTab.SetActive(false);
			dispType = DispType.NonRecieve;
			CreateButtonList();
		}
		
		/// <summary>
		/// 受取後タブボタン押下イベント.
		/// </summary>
		public void OnClickRecievedTab()
		{
			nonRevievedTab.SetActive(false);
			recievedTab.SetActive(true);
			dispType = DispType.Recieved;
			CreateButtonList();
			// Hidden after the rebuild, because CreateButtonList shows it whenever the received
			// list is non-empty.
			allAcceptButton.SetActive(false);
		}
		
		/// <summary>
		/// 受取ボタン押下イベント.
		/// </summary>
		public void OnClickButtons(int index , string text)
		{
			if (SceneSingleton<DialogManager>.Instance.IsActive(true))
			{
				return;
			}
			SceneSingleton<DialogManager>.Instance.ShowYesNoDialog("受取確認", string.Format("{0}を受取ますか?" ,text), (int result) =>
			{
				if (result != (int)DialogManager.Result.Yes)
				{
					return;
				}
				// The list is rebuilt right after Recieve so every button index refers to the
				// updated inventory list.
				Singleton<ItemInventory>.Instance.Recieve(index, true);
				CreateButtonList();
				SceneSingleton<DialogManager>.Instance.ShowOkDialog("受取完了", string.Format("{0}を受け取りました", text), () =>
				{
				});
			});
		}
		#endregion private method
	}
}

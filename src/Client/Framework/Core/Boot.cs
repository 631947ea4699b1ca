using System;
using Client.Framework.Dao;
using Client.Framework.Localization;
using Client.Framework.Server;
using Client.Game;
using Client.Game.Controller.Items;
using com.norriria.gameworks;

namespace Client.Framework.Core
{
	/// <summary>
	/// The app boot that every scene waits for: texts, the wallets, the items and the mailbox, the ads, the
	/// user ID from the server, the force-update check and the gem compensation, once a run. Later calls answer
	/// at once. A required update stops here, at the store dialog, as ForceUpdateManager intends.
	/// </summary>
	public class Boot : GameSingleton<Boot>
	{
		private bool booted;
		private bool booting;
		private Action onBooted;

		public void Initialize(string bundleId, Action onComplete)
		{
			this.ReloadMastersIfAsked();
			if (this.booted)
			{
				onComplete();
				return;
			}

			this.onBooted += onComplete;
			if (this.booting)
			{
				return;
			}
			this.booting = true;

			LocalizeManager.Instance.Initialize();
			CoinManager.Instance.Initialize(bundleId);
			GemManager.Instance.Initialize(bundleId);
			ItemThumbnailController.Instance.Initialize();
			ItemInventory.Instance.Initialize();
			DeviceChangeManager.Instance.Initialize(bundleId);
			ForceUpdateManager.Instance.Initialize(bundleId);
			SingletonMono<GameAdManager>.Instance.Init();

			UserIdManager.Instance.Initialize(bundleId, () =>
			{
				StageProgressManager.Instance.Initialize(bundleId);
				this.ServerChecks(() =>
				{
					this.booted = true;
					this.booting = false;
					Action callbacks = this.onBooted;
					this.onBooted = null;
					callbacks();
				});
			});
		}

		/// <summary>
		/// Back from the background: the update and compensation checks run again.
		/// </summary>
		public void Resume(Action onComplete)
		{
			if (!this.booted)
			{
				onComplete();
				return;
			}
			this.ServerChecks(onComplete);
		}

		private void ServerChecks(Action onComplete)
		{
			ForceUpdateManager.Instance.UpdateCheck(() =>
			{
				if (string.IsNullOrEmpty(UserIdManager.Instance.userId))
				{
					onComplete();
					return;
				}
				GemManager.Instance.CompensationCheck(gems => onComplete());
			});
		}

		/// <summary>
		/// A cleared MaterForceUpdated flag (first run, or the debug reload) drops the loaded master
		/// tables, so they are read again.
		/// </summary>
		private void ReloadMastersIfAsked()
		{
			string key = GameConfig.SaveKey.MaterForceUpdated.ToString();
			if (PlayerPrefsEx.GetInt(key, 0) == 0)
			{
				MasterManager.Instance.Clear();
				PlayerPrefsEx.SetInt(key, 1, true);
			}
		}
	}
}

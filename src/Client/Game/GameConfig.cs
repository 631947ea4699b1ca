namespace Client.Game
{
	/// <summary>
	/// The app's identity and the keys of its saved settings.
	/// </summary>
	public static class GameConfig
	{
		public const string BundleId = "com.example.zombiecrowd";

		public const string StoreURL = "https://play.google.com/store/apps/details?id=" + BundleId;

		/// <summary>
		/// Rewarded video placements, also the keys of their cool-down timers.
		/// </summary>
		public enum AnalyticsVideoType
		{
			MovieHealHeart,
		}

		public enum SaveKey
		{
			ActorArrowDisp,
			AndroidReview,
			BloodEffectOff,
			BuiedBgItem,
			BuiedCubeItem,
			CurrentBackGroundIndex,
			CurrentCubeSheetIndex,
			CurrentPoint,
			EffectOffMode,
			FastEnable,
			FastItemCount,
			FirstInstallVersion,
			InputArrowType,
			MaterForceUpdated,
			MovieInterval,
			NewStageProgress,
			OpenInfoDialog,
			RemoveAd,
			ReplayMode,
			SoundBGMIndex,
			StartUp,
			TotalInfectCount,
			Vibration,
			YoyakuPresent,
		}
	}
}

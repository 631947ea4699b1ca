/*
 * Base behaviour for scenes. Unity's Start asks Boot to initialize, and its callback applies
 * first-launch defaults, runs process-wide setup once, then calls the subclass's Initialize and
 * marks this instance as started. Two flags gate the per-frame OnUpdate hook: a static initalized
 * shared by every scene instance, so later scenes skip the process-wide setup, and a per-instance
 * started. Application pause and resume are forwarded to DOTween and to the OnSuspend and OnResume
 * hooks, with resume going through Boot first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Framework.DebugSystem;
using Client.Framework.Localization;
using Client.Framework.Pools;
using Client.Framework.Sounds;
using Client.Framework.View;
using Client.Framework.Scene;
using Client.Framework.Server;
using GameConfig = Client.Game.GameConfig;

namespace Client.Game.Scene
{
    /// <summary>
    /// アプリケーション起動先のシーンクラス
    /// </summary>
    /// <remarks>二回目以降の起動で呼ばれる場合があるので注意</remarks>
    public abstract class SceneBase : SystemBehaviour
    {
        /// <summary>
        /// Static, so once BootInitalize has run for any scene it stays true for the rest of the
        /// process and later scenes skip that setup.
        /// </summary>
        static private bool initalized = false;

        /// <summary>
        /// Set only after the subclass Initialize returns; until then Update and resume handling do
        /// nothing for this instance.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Start前のシーンごとの前処理
        /// </summary>
        public virtual void Initialize()
        {
            Debug.Log("SceneBase.Initalize");
            base.Initialize();
        }

        /// <summary>
        /// Update相当のシーンごとの処理
        /// </summary>
        public virtual void OnUpdate()
        {
        }

        /// <summary>
        /// アプリケーションがバックグラウンドに移行したときにコールバックするシーンごとの処理
        /// </summary>
        protected virtual void OnSuspend()
        {
        }

        /// <summary>
        /// アプリケーションがバックグラウンドから復帰したときにコールバックするシーンごとの処理
        /// </summary>
        protected virtual void OnResume()
        {
        }


        /// <summary>
        /// Pausing always halts all tweens and calls OnSuspend, even before startup finishes, while
        /// resuming returns early as long as started is false, so PlayAll and OnResume are not
        /// reached.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                DOTween.PauseAll();
                OnSuspend();
            }
            else
            {
                if (started == false)
                {
                    return;
                }
                DOTween.PlayAll();

                if (initalized == false)
                {
                    _Initalize();
                }
                else
                {
                    // OnResume runs from the callback handed to Boot.Resume rather than directly
                    // here.
                    Boot.Instance.Resume(() =>
                    {
                        OnResume();
                    });
                }
            }
        }


        void Start()
        {
            _Initalize();
            _DebugMenu();
        }

        void Update()
        {
            // Both the process-wide flag and the per-instance flag must be set before the subclass
            // hook runs.
            if (initalized == false || started == false)
            {
                return;
            }

            OnUpdate();
        }

        /// <summary>
        /// 初期化とサーバー通信
        /// </summary>
        void _Initalize()
        {
            // Order inside the callback matters: first-launch defaults are written before the
            // process setup reads saved user data, and the subclass Initialize runs last, after
            // both.
            Boot.Instance.Initialize(GameConfig.BundleId, () =>
            {
                BootFirstInitalize();
                BootInitalize();

                Debug.Log("SceneBase [Initialized]");

                Initialize();
                started = true;
            });
        }

        void _DebugMenu()
        {
            DebugMenuBase debugMenu = GetComponent<DebugMenuBase>();
            if (debugMenu != null && Debug.isDebugBuild)
            {
            }
        }

        void BootFirstInitalize()
        {
            // Incremented on every call, i.e. on every scene start; the defaults below are written
            // only when the stored value was 0 (count becomes 1), while e.g. a stored 1 gives
            // count 2 and returns.
            int count = PlayerPrefsEx.GetInt(GameConfig.SaveKey.StartUp.ToString(), 0) + 1;
            PlayerPrefsEx.SetInt(GameConfig.SaveKey.StartUp.ToString(), count);

            if (count > 1)
            {
                return;
            }

            SoundManager.Instance.volume.BGM = 0.5f;
            SoundManager.Instance.volume.SE = 0.5f;
            SoundManager.Instance.volume.Voice = 0.5f;
            SoundManager.Instance.volume.Mute = false;
            // 初回特別処置
            PlayerPrefsEx.AddInt(GameConfig.SaveKey.FastItemCount.ToString(), 3);

            PlayerPrefsEx.SetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 1);
            PlayerPrefsEx.SetInt(GameConfig.SaveKey.Vibration.ToString(), 1);
            PlayerPrefsEx.SetInt(GameConfig.SaveKey.InputArrowType.ToString(), (int)INPUT_ARROW_TYPE.SLIDE);
            PlayerPrefsEx.SetInt(GameConfig.SaveKey.NewStageProgress.ToString(), 3);

            PlayerPrefsEx.SetString(GameConfig.SaveKey.FirstInstallVersion.ToString(), Application.version, true );
        }

        void BootInitalize()
        {
            // Guard on the static flag makes the rest run once per process, however many scenes
            // start.
            if( initalized == true )
            {
                return;
            }

            Application.targetFrameRate = 60;

            // DOTweenの初期化
            DOTween.Init();

            LocalizeManager.Instance.Initialize();

            string userId = UserIdManager.Instance.userId;

            if( string.IsNullOrEmpty(userId))
            {
                userId = "none";
            }
            
            StageProgressManager.Instance.Initialize(GameConfig.BundleId);
            InitalizeUserData();

            initalized = true;
        }

        void InitalizeUserData()
        {
            SoundManager.Instance.volume.Initialize();

            {
                // A stored 0 or a missing key is replaced by the value under the
                // "CurrentBgSheetIndex" key, which itself defaults to 0.
                int sheetIndex = PlayerPrefsEx.GetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), 0);
                if (sheetIndex == 0)
                {
                    // 以前のデータ継承
                    PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), PlayerPrefsEx.GetInt("CurrentBgSheetIndex", 0));
                }
            }

            // 初期ブロック購入処理
            if (PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + "1", 0) == 0)
            {
                // The item key is the enum name with "1" appended; when item 1 is not yet owned it
                // is marked owned and selected, which also overrides any index copied just above.
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedCubeItem.ToString() + "1", 1);
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentCubeSheetIndex.ToString(), 1);
            }

            // 初期背景購入処理
            if (PlayerPrefsEx.GetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + "1", 0) == 0)
            {
                // Same rule for backgrounds: item 1 is marked owned and made the current
                // background only when it was not owned before.
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.BuiedBgItem.ToString() + "1", 1);
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.CurrentBackGroundIndex.ToString(), 1);
            }
        }
    }
}

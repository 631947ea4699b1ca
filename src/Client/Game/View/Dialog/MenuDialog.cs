/*
 * Builds a settings menu once from a list of actions. The actions cycle the BGM and SE volume,
 * toggle effect reduction, open a feedback form, open the store review page, and issue or enter a
 * device-change password; a bonus-ID entry is added while the saved present flag is 0. Initialize
 * creates one pooled button per entry and hooks its pointer-down to OnClickButtons with the
 * entry's list position. The first three buttons keep their Text so their actions can rewrite the
 * label. Show runs Initialize, refreshes the user ID and version, and enables input through
 * isActive.
 */
using System.Collections.Generic;
using Client.Framework.Behaviours.UI.Buttons;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    public class MenuDialog : AnimationDialog
    {
        [SerializeField]
        private ScrollRect scroll;

        [SerializeField]
        private GameObject scrollRoot;

        [SerializeField]
        private GameObject menuButtonPrefab;

        /// <summary>
        /// Child dialogs opened by the device-change entries.
        /// </summary>
        [SerializeField]
        private DeviceChangeShowPasswordDialog deviceChangeShowPasswordDialog;

        [SerializeField]
        private DeviceChangeInputPasswordDialog deviceChangeInputPasswordDialog;

        [SerializeField]
        private Text userIdText;

        [SerializeField]
        private Text versionText;

        private bool isActive;

        /// <summary>
        /// Labels of the first three buttons, captured in Initialize so that the BGM, SE and
        /// effect-mode actions can update their own text.
        /// </summary>
        private Text bgmText;
        private Text seText;
        private Text effectModeText;
        private Text cameraText;

        /// <summary>
        /// Format string for the effect-mode label; {0} becomes OFF or ON.
        /// </summary>
        private const string EffectModeString = "処理軽減 {0}";

        private List<ButtonData> buttonList;
        private bool initalize;
        /// <summary>
        /// Product added to the inventory when the bonus ID is accepted.
        /// </summary>
        private const int Yoyaku10ProductId = 100;

        /// <summary>
        /// Feedback form address; {0}, {1} and {2} receive the device type, the app version and the
        /// user ID.
        /// </summary>
        private string FormURL = "https://docs.google.com/forms/d/e/FORM_ID_PLACEHOLDER/viewform?usp=pp_url&entry.ENTRY_ID_1={0}&entry.ENTRY_ID_2={1}&entry.ENTRY_ID_3={2}&entry.ENTRY_ID_4";

        /// <summary>
        /// One menu entry: its label or label format, and the action run on press. The index field
        /// is stored, but dispatch uses the entry's position in buttonList.
        /// </summary>
        private class ButtonData
        {
            public int index;
            public string name;
            public System.Action onExecute = () => { };

            public ButtonData()
            {
            }

            public ButtonData(int index, string stateName, System.Action onExecute)
            {
                this.index = index;
                this.name = stateName;
                this.onExecute = onExecute;
            }
        }

        public override void Initialize()
        {
            Debug.Log("Initialize:" + initalize);
            // Show calls this every time, and the guard makes later calls return early, so buttons
            // are created only once per dialog instance.
            if (initalize)
            {
                return;
            }

            initalize = true;
            buttonList = new List<ButtonData>()
            {
                new ButtonData(
                    0,
                    "BGM {0}",
                    () =>
                    {
                        // Each press raises BGM by a quarter and wraps after full: 0, 0.25, 0.5,
                        // 0.75, 1.0, then 1.25 exceeds 1.0 and resets to 0, shown as OFF. Adding
                        // 0.25 is exact in floating point, so 1.0 is reached exactly and shown as
                        // 100% before the wrap.
                        GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.BGM += 0.25f;
                        if (GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.BGM > 1.0f)
                        {
                            GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.BGM = 0.0f;
                        }

                        UpdateSoundText(bgmText, buttonList[0].name, GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.BGM);
                    }),
                new ButtonData(
                    1,
                    "SE {0}",
                    () =>
                    {
                        // SE cycles through the same five steps as BGM.
                        GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.SE += 0.25f;
                        if (GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.SE > 1.0f)
                        {
                            GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.SE = 0.0f;
                        }

                        UpdateSoundText(seText, buttonList[1].name, GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.SE);
                    }),
                new ButtonData(
                    2,
                    EffectModeString,
                    () =>
                    {
                        // Flips the saved effect-off mode between 0 and 1; any nonzero stored
                        // value counts as on and becomes 0.
                        int mode = PlayerPrefsEx.GetInt(GameConfig.SaveKey.EffectOffMode.ToString());
                        if (mode == 0)
                        {
                            mode = 1;
                        }
                        else
                        {
                            mode = 0;
                        }

                        if (mode == 0)
                        {
                            SceneSingleton<DialogManager>.Instance.ShowOkDialog(
                                "処理軽減 [OFF]",
                                "通常モードになりました。",
                                () => { });
                        }
                        else
                        {
                            SceneSingleton<DialogManager>.Instance.ShowOkDialog(
                                "処理軽減 [ON]",
                                "処理軽減モードになりました。ゲームがカクカクする場合にご利用ください",
                                () => { });
                        }

                        // The saved value and the label change right after the dialog is shown,
                        // without waiting for it to be dismissed.
                        PlayerPrefsEx.SetInt(GameConfig.SaveKey.EffectOffMode.ToString(), mode, true);
                        effectModeText.text = string.Format(EffectModeString, mode == 0 ? "OFF" : "ON");
                    }),
                new ButtonData(
                    3,
                    "改善要望・バグ報告",
                    () =>
                    {
                        var userId = GameSingleton<Framework.Server.UserIdManager>.Instance.userId;
                        // An empty or null user ID is sent as none, so the form field is never
                        // blank.
                        if (string.IsNullOrEmpty(userId))
                        {
                            userId = "none";
                        }

                        // The device type argument is the android value on every platform.
                        string url = string.Format(FormURL, Framework.Server.ServerConfig.DeviceType.android, GameSingleton<Framework.Native.NativeManager>.Instance.GetVersion(), userId);
                        Application.OpenURL(url);
                    }),
                new ButtonData(
                    4,
                    "レビューする",
                    () =>
                    {
                        Application.OpenURL(GameConfig.StoreURL);
                    }),
                new ButtonData(
                    5,
                    "機種変更パスワード発行",
                    () =>
                    {
                        GameSingleton<Framework.Server.DeviceChangeManager>.Instance.CreatePassword(password =>
                        {
                            // CreatePassword returning null or empty counts as failure and shows
                            // an error; otherwise the password dialog opens with no close
                            // callback.
                            if (string.IsNullOrEmpty(password))
                            {
                                SceneSingleton<DialogManager>.Instance.ShowOkDialog("エラー", "パスワードを発行できませんでした");
                                return;
                            }

                            deviceChangeShowPasswordDialog.Show(password, null);
                        });
                    }),
                new ButtonData(
                    6,
                    "機種変更パスワード入力",
                    () =>
                    {
                        deviceChangeInputPasswordDialog.Show(password =>
                        {
                            // The server's message is shown whether or not the change worked. Only
                            // on success does dismissing the OK dialog reload BootScene with a
                            // 0.25 colour fade.
                            GameSingleton<Framework.Server.DeviceChangeManager>.Instance.ChangeExecute(password, (success, message) =>
                            {
                                SceneSingleton<DialogManager>.Instance.ShowOkDialog(
                                    "機種変更",
                                    message,
                                    () =>
                                    {
                                        if (success)
                                        {
                                            GameSingleton<Framework.Scene.SceneManager>.Instance.Load("BootScene", 0.25f, "ColorFadeTransition");
                                        }
                                    });
                            });
                        });
                    }),
            };

            // The bonus-ID entry is added only while the YoyakuPresent value is 0, and only on the
            // first Initialize. A later change to the flag shows up only in a new dialog instance.
            if (PlayerPrefsEx.GetInt(GameConfig.SaveKey.YoyakuPresent.ToString()) == 0)
            {
                // Its index field repeats 4, but as the eighth list entry it is reached through
                // position 7.
                buttonList.Add(new ButtonData(
                    4,
                    "特典IDを入力",
                    () =>
                    {
                        SceneSingleton<DialogManager>.Instance.ShowInputDialog(
                            "特典IDを入力してください",
                            string.Empty,
                            (result, value) =>
                            {
                                // Only the Yes result is handled; any other result ends the input
                                // with no message.
                                if (result == (int)DialogManager.Result.Yes)
                                {
                                    // The entered text must equal this exact string. The item is
                                    // added and the boot scene reloaded only after the success
                                    // dialog is dismissed.
                                    if (value == "3956")
                                    {
                                        SceneSingleton<DialogManager>.Instance.ShowOkDialog(
                                            "特典ID入力成功！",
                                            "特典の「アイテムセット」をGETしたよ！",
                                            () =>
                                            {
                                                ItemInventory.Instance.Add(Yoyaku10ProductId, string.Empty, 0, true);
                                                GameSingleton<Framework.Scene.SceneManager>.Instance.Load("BootScene", 0.25f, "ColorFadeTransition");
                                            });
                                    }
                                    else
                                    {
                                        SceneSingleton<DialogManager>.Instance.ShowOkDialog(
                                            "エラー",
                                            "IDが違います"
                                        );
                                    }
                                }
                            });
                    }));
            }

            // The loop index is the position each button reports to OnClickButtons, so it must
            // match the entry's place in buttonList.
            for (int i = 0; i < buttonList.Count; i++)
            {
                var button = buttonList[i];
                var menuButton = SceneSingleton<Framework.Pools.ObjectPool>.Instance.CreateGameObject(menuButtonPrefab);
                menuButton.transform.SetParent(scrollRoot.transform);
                menuButton.transform.localScale = Vector3.one;
                menuButton.name = "MenuButton" + i;

                var eventTrigger = menuButton.GetComponent<UnityEngine.EventSystems.EventTrigger>();
                AddButtonEvent(eventTrigger, i);
                var text = menuButton.GetComponentInChildren<Text>();
                // Positions 0 to 2 are the BGM, SE and effect-mode entries, whose text is kept and
                // formatted with the current value; later entries show their name as it is.
                if (i == 0)
                {
                    bgmText = text;
                    UpdateSoundText(text, button.name, GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.BGM);
                }
                else if (i == 1)
                {
                    seText = text;
                    UpdateSoundText(text, button.name, GameSingleton<Framework.Sounds.SoundManager>.Instance.volume.SE);
                }
                else if (i == 2)
                {
                    effectModeText = text;
                    text.text = string.Format(EffectModeString, PlayerPrefsEx.GetInt(GameConfig.SaveKey.EffectOffMode.ToString()) == 0 ? "OFF" : "ON");
                }
                else
                {
                    text.text = button.name;
                }
            }

            isActive = true;
        }

        /// <summary>
        /// Formats volume as a truncated whole percent: 0.75 gives 75%, and exactly 0 gives OFF.
        /// With the format BGM {0} and a volume of 0.5, the label becomes BGM 50%.
        /// </summary>
        private void UpdateSoundText(Text text, string format, float volume)
        {
            Debug.Log("volume" + volume);
            var volumeString = string.Format("{0}%", (int)(volume * 100f));
            if (volume == 0f)
            {
                volumeString = "OFF";
            }

            text.text = string.Format(format, volumeString);
        }

        /// <summary>
        /// Uses a PointerDown entry, so the action fires when the pointer goes down, not on
        /// release. index is captured per call, so each button keeps its own value.
        /// </summary>
        private void AddButtonEvent(UnityEngine.EventSystems.EventTrigger trigger, int index)
        {
            // Event Entryの作成
            UnityEngine.EventSystems.EventTrigger.Entry entry = new UnityEngine.EventSystems.EventTrigger.Entry();

            // イベントトリガのタイプを選択
            entry.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;

            // UnityActionの作成
            entry.callback.AddListener(delegate (UnityEngine.EventSystems.BaseEventData eventData)
            {
                // 通常呼び出される処理
                OnClickButtons(index);
            });

            // Event TriggerにEvent Entryを登録
            trigger.triggers.Add(entry);
        }

        public override void Show(System.Action onClosed = null)
        {
            Initialize();

            // User ID and version are refreshed on every Show, after Initialize has made sure the
            // list exists.
            userIdText.text = $"ユーザーID : {GameSingleton<Framework.Server.UserIdManager>.Instance.userId}";

            versionText.text = "Ver. " + GameSingleton<Framework.Native.NativeManager>.Instance.GetVersion();
            isActive = true;
            base.Show(onClosed);
        }

        public void OnClickClose()
        {
            if (!isActive)
            {
                return;
            }

            Close();
        }

        /// <summary>
        /// index is the position in buttonList set by AddButtonEvent; presses are ignored while
        /// isActive is false.
        /// </summary>
        public void OnClickButtons(int index)
        {
            if (!isActive)
            {
                return;
            }

            Debug.Log(index);
            buttonList[index].onExecute.Invoke();
        }
    }
}

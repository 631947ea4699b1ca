using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Framework.Localization;
using Client.Framework.Sounds;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Dungeon;
using Client.Game.View.Common;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Client
{
    public class MenuContainer : SystemBehaviour
    {
        public enum ButtonType
        {
            Retry,
            Zero,
            StageSelect,
            Blood,
            ArrowDisp,
            BGM,
            SE,
            Cancel,
            Vibration,
            InputType
        }

        public enum State
        {
            Open,
            Close,
            ZeroReset
        }

        [HideInInspector]
        public Action<int> onClicked = delegate { };

        [HideInInspector]
        public RouteController routeController;

        [HideInInspector]
        public GameObject gameCanvas;

        [SerializeField]
        private List<Text> buttonList;

        [SerializeField]
        private GameObject menuRoot;

        [HideInInspector]
        public bool lastStage = false;

        [SerializeField]
        private string TouchSE = "click";

        public bool IsActive()
        {
            return this.menuRoot.activeSelf;
        }

        private void Start()
        {
            this._UpdateBlood(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.BloodEffectOff.ToString(), 0));
            this._UpdateSound("BGM", (int)ButtonType.BGM, GameSingleton<SoundManager>.Instance.volume.BGM);
            this._UpdateSound("SE", (int)ButtonType.SE, GameSingleton<SoundManager>.Instance.volume.SE);
            this._UpdateVibration(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.Vibration.ToString(), 0));
            this._UpdateInputType(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.InputArrowType.ToString(), 0));
            this._UpdateArrow(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.ActorArrowDisp.ToString(), 0));
        }

        public void OnMenuButton()
        {
            this.menuRoot.SetActive(true);
            this.gameCanvas.SetActive(false);
            this.onClicked((int)State.Open);
            this._UpdateBlood(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.BloodEffectOff.ToString(), 0));
            this._UpdateSound("BGM", (int)ButtonType.BGM, GameSingleton<SoundManager>.Instance.volume.BGM);
            this._UpdateSound("SE", (int)ButtonType.SE, GameSingleton<SoundManager>.Instance.volume.SE);
            this._UpdateVibration(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.Vibration.ToString(), 0));
            this._UpdateInputType(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.InputArrowType.ToString(), 0));
            this._UpdateArrow(PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.ActorArrowDisp.ToString(), 0));
        }


        public void OnClick(int index)
        {
            if (index == (int)ButtonType.Retry)
            {
                SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("MAIN_DIALOG_RETRY"), (result) =>
                {
                    if (result == (int)DialogManager.YesNoResult.Yes)
                    {
                        SceneSingleton<RecordManager>.Instance.Stop();
                        GameSingleton<Framework.Scene.SceneManager>.Instance.Load("ZombieScene", 0.25f, "ColorFadeTransition");
                    }
                });
            }
            else if (index == (int)ButtonType.StageSelect)
            {
                SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("MAIN_DIALOG_TO_STAGE_SELECT"), (result) =>
                {
                    if (result == (int)DialogManager.YesNoResult.Yes)
                    {
                        #if Zombie
                        #else
                        com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowInterstitial();
                        #endif
                        SceneSingleton<RecordManager>.Instance.Stop();
                        if (this.lastStage == true)
                        {
                            GameSingleton<Framework.Scene.SceneManager>.Instance.Load("TitleScene", 0.25f, "ColorFadeTransition");
                        }
                        else
                        {
                            GameSingleton<Framework.Scene.SceneManager>.Instance.Load("StageSelectScene", 0.25f, "ColorFadeTransition");
                        }
                    }
                });
            }
            else if (index == (int)ButtonType.Vibration)
            {
                int vibration = PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.Vibration.ToString(), 0);
                if (vibration == 0)
                {
                    vibration = 1;
                }
                else
                {
                    vibration = 0;
                }
                SceneSingleton<Client.Game.Controller.Actors.HumanActorManager>.Instance.VibrationActive = (vibration == 1 ? true : false);
                PlayerPrefsEx.SetInt(Client.Game.GameConfig.SaveKey.Vibration.ToString(), vibration, true);
                this._UpdateVibration(vibration);
            }
            else if (index == (int)ButtonType.InputType)
            {
                int inputType = PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.InputArrowType.ToString(), 0);
                if (inputType == 0)
                {
                    inputType = 1;
                }
                else
                {
                    inputType = 0;
                }
                PlayerPrefsEx.SetInt(Client.Game.GameConfig.SaveKey.InputArrowType.ToString(), inputType, true);
                this._UpdateInputType(inputType);
            }
            else if (index == (int)ButtonType.ArrowDisp)
            {
                int arrowDisp = PlayerPrefsEx.GetInt(Client.Game.GameConfig.SaveKey.ActorArrowDisp.ToString(), 0);
                if (arrowDisp == 0)
                {
                    arrowDisp = 1;
                }
                else
                {
                    arrowDisp = 0;
                }
                PlayerPrefsEx.SetInt(Client.Game.GameConfig.SaveKey.ActorArrowDisp.ToString(), arrowDisp, true);
                this._UpdateArrow(arrowDisp);
            }
            else if (index == (int)ButtonType.BGM)
            {
                GameSingleton<SoundManager>.Instance.volume.BGM += 0.25f;
                if (GameSingleton<SoundManager>.Instance.volume.BGM > 1.0f)
                {
                    GameSingleton<SoundManager>.Instance.volume.BGM = 0.0f;
                }
                this._UpdateSound("BGM", (int)ButtonType.BGM, GameSingleton<SoundManager>.Instance.volume.BGM);
            }
            else if (index == (int)ButtonType.SE)
            {
                GameSingleton<SoundManager>.Instance.volume.SE += 0.25f;
                if (GameSingleton<SoundManager>.Instance.volume.SE > 1.0f)
                {
                    GameSingleton<SoundManager>.Instance.volume.SE = 0.0f;
                }
                this._UpdateSound("SE", (int)ButtonType.SE, GameSingleton<SoundManager>.Instance.volume.SE);
            }
            else if (index == (int)ButtonType.Zero)
            {
                SceneSingleton<DialogManager>.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText("MAIN_DIALOG_COUNT0"), (result) =>
                {
                    if (result == (int)DialogManager.YesNoResult.Yes)
                    {
                        onClicked((int)State.ZeroReset);
                        this.OnClick((int)ButtonType.Cancel);
                    }
                });
            }
            else if (index == (int)ButtonType.Cancel)
            {
                this.menuRoot.SetActive(false);
                this.gameCanvas.SetActive(true);
                this.onClicked((int)State.Close);
            }
        }

        public void _UpdateSound(string name, int index, float volume)
        {
            string vol = string.Format("{0}%", (int)(volume * 100.0f));
            if (volume == 0.0f)
            {
                vol = "OFF";
            }
            this.buttonList[index].text = string.Format("{0}: {1}", name, vol);
        }

        public void _UpdateBlood(int bloodoff)
        {
            string msg = string.Format(GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_BLOOD", bloodoff == 0 ? "ON" : "OFF"));
            this.buttonList[(int)ButtonType.Blood].text = msg;
        }

        public void _UpdateVibration(int vibration)
        {
            string msg = string.Format(GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_VIBRATION", vibration == 1 ? "ON" : "OFF"));
            this.buttonList[(int)ButtonType.Vibration].text = msg;
        }

        public void _UpdateInputType(int inputType)
        {
            string msg = string.Format(GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_INPUT_TYPE", GameSingleton<LocalizeManager>.Instance.GetText(inputType == 1 ? "STAGE_SELECT_MENU_INPUT_TYPE_ARROW" : "STAGE_SELECT_MENU_INPUT_TYPE_CIRCLE")));
            this.buttonList[(int)ButtonType.InputType].text = msg;

            // 矢印タッチ位置オブジェクト
            SceneSingleton<SlideArrowContainer>.Instance.SetType(inputType);

        }

        public void _UpdateArrow(int disp)
        {
            string msg = string.Format(GameSingleton<LocalizeManager>.Instance.GetText("STAGE_SELECT_MENU_ARROW", disp == 1 ? "ON" : "OFF"));
            this.buttonList[(int)ButtonType.ArrowDisp].text = msg;
        }
    }
}

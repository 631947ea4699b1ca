/*
 * Drives the stage-select options menu: buttons call OnClick with a ButtonType index, and each
 * branch changes a sound volume or a saved PlayerPrefsEx setting, or opens a dialog, scene or web
 * page, then rewrites that button's label. Labels are rebuilt from stored values in Start and
 * again on each SetActive call, so they match settings changed elsewhere. The same integer picks
 * both the branch and the buttonList entry whose Text is rewritten, so the list order must follow
 * the enum values. Clicks are ignored while DialogManager reports an active dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Client.Framework.Core;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Framework.Resource;
using Client.Framework.UI.Dialog;
using Client.Framework.Localization;
using Client.Framework.Server;
using Client.Framework.Native;

namespace Client.Game.View.UI
{
    public class StageSelectMenuContainer : SystemBehaviour
    {
        [SerializeField] GameObject root = null;
        [SerializeField] private Text reportText = null;
        [SerializeField] private Text totalInfectCountText = null;
        /// <summary>
        /// Indexed directly by ButtonType values, so it needs at least 11 entries (InputType = 10
        /// is the highest used); slot 1 has no enum value, and the GoToTitle, Report, Review and
        /// Cancel slots are never relabelled here.
        /// </summary>
        [SerializeField] List<Text> buttonList = null;
        [SerializeField] private string TouchSE   = "click";

        /// <summary>
        /// These values are both the ints the buttons pass to OnClick and the buttonList slots, so
        /// changing one moves both the click branch and the label slot; 1 is unused.
        /// </summary>
        private enum ButtonType
        {
            GoToTitle      = 0,
            BGM            = 2,
            SE             = 3,
            Report         = 4,
            Review         = 5,
            ReplayMode     = 6,
            Cancel         = 7,
            Blood          = 8,
            Vibration      = 9,
            InputType      = 10,
        }

	    void Start()
	    {
            _UpdateSound("BGM", (int)ButtonType.BGM, SoundManager.Instance.volume.BGM);
            _UpdateSound("SE", (int)ButtonType.SE, SoundManager.Instance.volume.SE);
            _UpdateReplay();
            _UpdateBlood();
            _UpdateVibration();
            _UpdateInputType(PlayerPrefsEx.GetInt(GameConfig.SaveKey.InputArrowType.ToString(), 0));
        }

        public void SetActive(bool sw)
        {
            root.SetActive(sw);
            // The report text is shown only while the menu root is hidden, and hidden while the
            // menu is open.
            reportText.gameObject.SetActive(!sw);
            // The total is read fresh on each call, with 0 when nothing is stored, and passed as
            // the single argument of the localized format.
            totalInfectCountText.text = LocalizeManager.Instance.GetText("STAGE_SELECT_MENU_TOTAL_INFECT_COUNT", new System.Object[] {PlayerPrefsEx.GetInt(GameConfig.SaveKey.TotalInfectCount.ToString(), 0)});
            _UpdateSound("BGM", (int)ButtonType.BGM, SoundManager.Instance.volume.BGM);
            _UpdateSound("SE", (int)ButtonType.SE, SoundManager.Instance.volume.SE);
            _UpdateReplay();
            _UpdateBlood();
            _UpdateVibration();
            _UpdateInputType(PlayerPrefsEx.GetInt(GameConfig.SaveKey.InputArrowType.ToString(), 0));
        }
        public bool IsActive()
        {
            return root.activeSelf;
        }
        public void OnCancel()
        {
            OnClick((int)ButtonType.Cancel);
        }

	    public void OnClick(int index)
	    {
            // Guards every branch, Cancel included, so a click that lands while a dialog is open
            // does nothing.
            if ( DialogManager.Instance.IsActive(true) )
            {
                return;
            }

            if ( index == (int)ButtonType.Cancel )
            {
                SoundManager.Instance.PlaySE(TouchSE, SoundManager.BusIndex.SE);
                SetActive(false);
            }
            else if ( index == (int)ButtonType.GoToTitle )
            {
                SoundManager.Instance.PlaySE(TouchSE, SoundManager.BusIndex.SE);
                // The scene loads only inside the callback and only for a Yes result; any other
                // result leaves the menu as it is.
                DialogManager.Instance.ShowYesNoDialog(string.Empty, LocalizeManager.Instance.GetText("STAGE_SELECT_DIALOG_GOTO_TITLE"), (result) => {
                    if ( result == (int)DialogManager.YesNoResult.Yes )
                    {
                        SceneManager.Instance.Load("TitleScene", 0.25f, "ColorFadeTransition");
                    }
                });
            }
            else if ( index == (int)ButtonType.BGM )
            {
                // Steps the volume by a quarter and wraps: 0, 0.25, 0.5, 0.75, 1.0, then 1.25
                // exceeds 1 and resets to 0 (shown as OFF). A value off that grid, say 0.8, goes
                // to 1.05 and then straight back to 0.
                SoundManager.Instance.volume.BGM += 0.25f;
                if ( SoundManager.Instance.volume.BGM > 1.0f )
                {
                    SoundManager.Instance.volume.BGM = 0.0f;
                }
                SoundManager.Instance.PlaySE(TouchSE, SoundManager.BusIndex.SE);
                _UpdateSound("BGM", (int)ButtonType.BGM, SoundManager.Instance.volume.BGM);
                
            }
            else if ( index == (int)ButtonType.SE )
            {
                SoundManager.Instance.volume.SE += 0.25f;
                if ( SoundManager.Instance.volume.SE > 1.0f )
                {
                    SoundManager.Instance.volume.SE = 0.0f;
                }
                SoundManager.Instance.PlaySE(TouchSE, SoundManager.BusIndex.SE);
                _UpdateSound("SE", (int)ButtonType.SE, SoundManager.Instance.volume.SE);
            }
            else if ( index == (int)ButtonType.ReplayMode )
            {
                // The toggle branches below play no touch sound, unlike the cancel, title and
                // volume branches.
                _UpdateReplay(true);
            }
            else if ( index == (int)ButtonType.Blood )
            {
                _UpdateBlood(true);
            }
            else if ( index == (int)ButtonType.Vibration )
            {
                _UpdateVibration(true);
            }
            else if ( index == (int)ButtonType.InputType )
            {
                int inputType = PlayerPrefsEx.GetInt(GameConfig.SaveKey.InputArrowType.ToString(), 0);
                // Flips 0 to 1 and any other stored value to 0, saves it, then relabels from the
                // new value rather than rereading storage.
                if ( inputType == 0 ) inputType = 1;
                else inputType = 0;
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.InputArrowType.ToString(), inputType, true);
                _UpdateInputType(inputType);
            }
            else if ( index == (int)ButtonType.Report )
            {
                #region report
                var userID = UserIdManager.Instance.userId;
                if(string.IsNullOrEmpty(userID))
                {
                    // Keeps the form field from being empty when no user id has been assigned.
                    userID = "none";
                }

                // Prefills the report form with device type, app version and user id as query
                // values; players whose short language code is kr get a separate form, and each
                // string carries its own field keys.
                string url = $"https://forms.example/report/viewform?usp=pp_url&entry.1329342297={ServerConfig.DeviceType.android.ToString()}&entry.1739631345={NativeManager.Instance.GetVersion()}&entry.1511705665={userID}";
                if(LocalizeManager.Instance.GetCurrentShortLang() == "kr")
                {
                    url = $"https://forms.example/report-kr/viewform?usp=pp_url&entry.144440167={ServerConfig.DeviceType.android.ToString()}&entry.1246685730={NativeManager.Instance.GetVersion()}&entry.606002591={userID}";
                }
    
                Application.OpenURL(url);

                #endregion
            }
            else if( index == (int)ButtonType.Review )
            {
                Application.OpenURL(GameConfig.StoreURL);
            }
        }

        public void _UpdateSound(string name, int index, float volume)
        {
            // Truncates rather than rounds: 0.75 gives 75% and 0.333 gives 33%; exactly 0 shows
            // OFF instead of 0%, giving labels such as BGM: 50%.
            string volumeText = string.Format("{0}%", (int)(volume * 100));            
            if ( volume == 0.0f )
            {
                volumeText = "OFF";
            }

            buttonList[index].text = string.Format("{0}: {1}", name, volumeText);
        }

        /// <summary>
        /// 기록 모드를 갱신한다.
        /// </summary>
        /// <param name="change">변경 여부</param>
        private void _UpdateReplay(bool change = false)
        {
            // A stored 0, or no stored value, means off and any other number means on; a toggle
            // writes back only 1 or 0.
            bool value = PlayerPrefsEx.GetInt(GameConfig.SaveKey.ReplayMode.ToString(), 0) == 0? false: true;
            if ( change == true )
            {
                value = !value;
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.ReplayMode.ToString(), value == true? 1: 0, true);
            }        

            var status = value == true? "ON": "OFF";    
            buttonList[(int)ButtonType.ReplayMode].text = LocalizeManager.Instance.GetText("RECORD_MENU", new System.Object[] {status});
        }

        /// <summary>
        /// 혈흔 연출 여부를 갱신한다.
        /// </summary>
        /// <param name="change">변경 여부</param>
        private void _UpdateBlood(bool change = false)
        {
            // The key records whether the effect is turned off, so the default 0 is labelled ON
            // and 1 is labelled OFF.
            int blood = PlayerPrefsEx.GetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), 0);
            if ( change == true )
            {
                if ( blood == 0 ) 
                {
                    blood = 1;
                }
                else 
                {
                    blood = 0;
                }
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.BloodEffectOff.ToString(), blood, true);
            }
            var status = (blood == 0)? "ON": "OFF";            
            string bloodText = string.Format(LocalizeManager.Instance.GetText("STAGE_SELECT_MENU_BLOOD", new System.Object[] {status}));
            buttonList[(int)ButtonType.Blood].text = bloodText;
        }

        /// <summary>
        /// 진동 사용 여부를 갱신한다.
        /// </summary>
        /// <param name="change">변경 여부</param>
        public void _UpdateVibration(bool change = false)
        {
            // Unlike the blood setting, 1 means ON here and the default 0 is labelled OFF.
            int vibration = PlayerPrefsEx.GetInt(GameConfig.SaveKey.Vibration.ToString(), 0);
            if ( change == true )
            {
                if ( vibration == 0 ) 
                {
                    vibration = 1;
                }
                else 
                {
                    vibration = 0;
                }
                PlayerPrefsEx.SetInt(GameConfig.SaveKey.Vibration.ToString(), vibration, true);
            }
            var status = (vibration == 1)? "ON": "OFF";            
            string vibrationText = string.Format(LocalizeManager.Instance.GetText("STAGE_SELECT_MENU_VIBRATION", new System.Object[] {status}));
            buttonList[(int)ButtonType.Vibration].text = vibrationText;
        }

        /// <summary>
        /// 입력방식을 갱신한다.
        /// </summary>
        /// <param name="inputType">입력 방식</param>
        public void _UpdateInputType(int inputType)
        {
            // Only 1 selects the arrow label; 0 or any other value is shown as the circle type.
            string inputStatus = LocalizeManager.Instance.GetText((inputType == 1)? "STAGE_SELECT_MENU_INPUT_TYPE_ARROW": "STAGE_SELECT_MENU_INPUT_TYPE_CIRCLE");            
            string inputTypeText = string.Format(LocalizeManager.Instance.GetText("STAGE_SELECT_MENU_INPUT_TYPE", new System.Object[] {inputStatus}));
            buttonList[(int)ButtonType.InputType].text = inputTypeText;
        }
    }
}

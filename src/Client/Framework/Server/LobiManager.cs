/*
 * Asks the player for a display name before ranking pages and keeps the answer in tempName.
 * ShowRankingPage and UpdateUserName both require IsReady, which returns false. Past that check,
 * they open a text input pre-filled with the name saved under LobiUserName. onUpdatedName records
 * what should run once a name is set, and choosing No in the dialog clears it.
 */
using System;
using Client.Framework.Core;
using UnityEngine;
using Client.Framework.Vender;
using Client.Framework.Native;
using Client.Framework.UI.UI;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Dialog;


namespace Client.Framework.Server
{
    public class LobiManager : GameSingleton<LobiManager>
    {
        private enum SaveKey
        {
            LobiUserName,
        }

        private string tempName;

        private Action onUpdatedName = () => { };

        public void Signup()
        {
        }

        public void SendScore(string rankingId, int value)
        {
        }

        private void SendedScoreCallback(string result)
        {
        }

        public bool IsReady()
        {
            return false;
        }

        public void ShowRankingPage()
        {
            if (!IsReady())
            {
                return;
            }

            // 名前がオンライン上にとってないとランキングに登録できないのでここで名前を登録させる

            if (string.IsNullOrEmpty(PlayerPrefsEx.GetString(SaveKey.LobiUserName.ToString())))
            {
                // When no name is saved, ShowRankingPage sets itself as the follow-up so the page
                // can be tried again after a name is entered. SetName does not invoke it.
                onUpdatedName = ShowRankingPage;
                ShowInputDialog();
            }
            else
            {
                onUpdatedName = null;
            }
        }

        public void UpdateUserName()
        {
            if (!IsReady())
            {
                return;
            }

            onUpdatedName = null;
            ShowInputDialog();
        }

        private void ShowInputDialog()
        {
            string text = "プレイヤー名を入力してください（後からメニュー画面から変更ができます）";

            DialogManager.Instance.ShowInputDialog(
                text,
                PlayerPrefsEx.GetString(SaveKey.LobiUserName.ToString()),
                (result, name) =>
                {
                    // A No answer drops any pending follow-up and keeps the previous name.
                    if (result == (int)DialogManager.Result.No)
                    {
                        onUpdatedName = null;
                        return;
                    }

                    SetName(name);
                });
        }

        public void SetName(string name)
        {
            Debug.Log("SetName:" + name);
            // The name is only kept in memory here. Nothing in this class writes it under
            // LobiUserName.
            tempName = name;
        }

        public void UpdateUserNameCallback(string message)
        {
        }
    }
}

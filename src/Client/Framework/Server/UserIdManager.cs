/*
 * Provides the player's user ID, read from PlayerPrefsEx or, when none is stored, created by the
 * server for the bundle ID. Every branch of Initialize calls onComplete once, even when the server
 * request fails, in which case userId keeps the value that was read. UpdateUserId sets the ID in
 * memory and also stores it, and DeviceChangeManager uses it to adopt a transferred ID.
 */
using System;
using Client.Framework.Core;
using UnityEngine;
using Client.Framework.Vender;
using System.Collections.Generic;
using Client.Framework.Native;
using Client.Framework.UI.UI;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Dialog;


namespace Client.Framework.Server
{
    public class UserIdManager : GameSingleton<UserIdManager>
    {
        private enum SaveKey
        {
            UserId,
        }

        public string userId { get; private set; }
        public string userNumberId
        {
            get
            {
                // Strips hyphens from the ID. For example, "12-34" becomes "1234".
                return userId.Replace("-", string.Empty);
            }
        }

        private bool initalized;

        public void Initialize(string bundleId, Action onComplete)
        {
            // Repeat calls skip all the work but still call onComplete right away.
            if (initalized)
            {
                onComplete();
                return;
            }

            // 0.既にユーザIDがあるかチェック
            this.userId = PlayerPrefsEx.GetString(SaveKey.UserId.ToString());
            if (string.IsNullOrEmpty(userId))
            {
                Dictionary<string, string> post = new Dictionary<string, string>();
                post["bundleid"] = bundleId;

                // 1.作成(すでにあったら同期する)
                string url = string.Format("{0}{1}", "https://studio.example/api/", "common/create_userid.php");
                Restful.Instance.POST(url, post, (www) =>
                {
                    if ((www.isDone)
                     && (string.IsNullOrEmpty(www.error))
                     && (!string.IsNullOrEmpty(www.text))
                     && (www.text.IndexOf("value=") >= 0))
                    {
                        // 1件返ってきたらそれが見つかったユーザID
                        string[] parts = www.text.Split('=');
                        // Only the text between the first and second '=' becomes the ID.
                        userId = parts[1];

                        Debug.Log("UserIdController : [New Create User] = " + userId);
                        UpdateUserId(userId);

                        initalized = true;
                        onComplete();
                        return;
                    }
                    else
                    {
                        // A failure still marks initialization as done, so later calls return at
                        // once and the server is not asked to create an ID again.
                        this.initalized = true;
                        onComplete();
                        // 何かしらのエラー
                        return;
                    }
                });
            }
            else
            {
                Debug.Log("UserIdController : [CurrentUserId] = " + this.userId);
                this.initalized = true;
                onComplete();
            }
        }

        public void UpdateUserId(string userId)
        {
            this.userId = userId;
            PlayerPrefsEx.SetString(SaveKey.UserId.ToString(), userId, true);
        }

        /// <summary>
        /// Nothing calls it. It builds IDs like "240101-1230-4557", from the local time
        /// plus a random number.
        /// </summary>
        private string CreateUserId()
        {
            // 現在日数が少ないので暫定的に
            System.DateTime dateTime = System.DateTime.Now;
            int rand = AMath.Rand(0, 99);
            return string.Format("{0}{1}", dateTime.ToString("yyMMdd-HHmm-ss"), rand);
        }
    }
}

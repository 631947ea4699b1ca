/*
 * Asks the server whether the running app version must be updated, sending the bundle ID, device
 * name and version. A reply of the form url=... opens a dialog that sends the player to that store
 * address. Any other outcome (a reply not done, an empty reply, unknown text or an error) calls
 * onComplete instead. Before Initialize, UpdateCheck returns without calling onComplete.
 */
using System;
using Client.Framework.Core;
using Client.Game;
using Client.Framework.Vender;
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Native;
using Client.Game.Controller.Dialog;


namespace Client.Framework.Server
{
    public class ForceUpdateManager : GameSingleton<ForceUpdateManager>
    {
        private bool initialized = false;
        private string bundleId;

        public void Initialize(string bundleId)
        {
            this.bundleId = bundleId;
            this.initialized = true;
        }

        public void UpdateCheck(Action onComplete)
        {
            if (!initialized)
            {
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["bundleid"] = bundleId;
            post["device"] = ServerConfig.DeviceType.android.ToString();
            post["current_version"] = NativeManager.Instance.GetVersion();
            Debug.Log("bundleid:" + post["bundleid"] + " / device:" + post["device"] + " / version:" + post["current_version"]);

            string url = string.Format("{0}{1}", "https://studio.example/api/", "common/forceupdate.php");
            Restful.Instance.POST(url, post, (www) =>
            {
                // A reply that is not done is logged as a timeout and is handled like "no update".
                if (!www.isDone)
                {
                    Debug.Log("タイムアウトしました");
                    onComplete();
                    return;
                }
                else if (string.IsNullOrEmpty(www.error))
                {
                    if (string.IsNullOrEmpty(www.text))
                    {
                        Debug.Log("ForceUpdate : [None]");
                        onComplete();
                        return;
                    }
                    else if (www.text.IndexOf("url=") >= 0)
                    {
                        // The reply is "url=<store url>"; only the first '=' ends the key, as
                        // store URLs carry '=' in their query.
                        string[] parts = www.text.Split(new[] { '=' }, 2);
                        // onComplete is not called on this path, so whatever the caller runs after
                        // the check does not run.
                        ShowDialog(parts[1]);
                        return;
                    }
                    else
                    {
                        Debug.Log("ForceUpdate : [Unknown Error] : " + www.text);
                        onComplete();
                    }
                }
                else
                {
                    // レスポンスが何かしらエラー　サーバー側不具合の時
                    if (www != null)
                    {
                        Debug.Log("ForceUpdate : [Error] " + www.error);
                    }
                    onComplete();
                    return;
                }
            });
        }

        private void ShowDialog(string url)
        {
            if (!initialized)
            {
                return;
            }

            string text = "The store has the latest version. Please update";
            // Only a Japanese system language switches the message. Every other language gets the
            // English text.
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                text = "ストアに最新バージョンがあります。アップデートをしてください";
            }
            Debug.Log("ForceUpdate : ShowDialog : " + url);

            // Each confirmation of the dialog opens the store. The timer below opens it as well,
            // whether or not the player answers.
            NativeDialogManager.Instance.ShowSubmitDialog(text, (result) =>
            {
                Application.OpenURL(url);
            });

            // 5秒後に強制的にストアに飛ばす
            CoroutineCommon.CallWaitForSeconds(5.0f, () =>
            {
                Application.OpenURL(url);
            });
        }
    }
}

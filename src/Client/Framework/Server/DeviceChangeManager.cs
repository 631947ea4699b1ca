/*
 * Moves an account between devices in several server steps. On the old device, CreatePassword asks
 * the server for a transfer password for the current user ID and then uploads the current gem
 * total; the password is handed out only if both requests succeed. On the new device,
 * ChangeExecute sends that password, receives the old user ID, fetches its gem balance and asks
 * the server to delete the transfer entry, and only then adopts the ID and balance locally. Error
 * replies call onComplete with an empty password, or with false and a message. Both methods need
 * Initialize to have stored the bundle ID.
 */
using System;
using Client.Framework.Core;
using Client.Framework.Vender;
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Native;
using Client.Game.Controller.Dialog;


namespace Client.Framework.Server
{
    public class DeviceChangeManager : GameSingleton<DeviceChangeManager>
    {
        private bool initialized = false;
        private string bundleId;

        public void Initialize(string bundleId)
        {
            this.bundleId = bundleId;
            this.initialized = true;
        }

        public void CreatePassword(Action<string> onComplete)
        {
            if (!initialized)
            {
                onComplete(string.Empty);
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["bundleid"] = bundleId;
            post["userid"] = UserIdManager.Instance.userId;
            // The device field is always sent as the android name.
            post["device"] = ServerConfig.DeviceType.android.ToString();
            Debug.Log("bundleid:" + post["bundleid"] + " / userid:" + post["userid"]);

            string url = string.Format("{0}{1}", "https://studio.example/api/", "common/devicechangegenerate.php");
            Restful.Instance.POST(url, post, (www) =>
            {
                if ((string.IsNullOrEmpty(www.error))
                    && (!string.IsNullOrEmpty(www.text))
                    && (www.text.IndexOf("value=") >= 0))
                {
                    // A reply of "value=abc" yields "abc". Text before the first '=' is dropped,
                    // and anything after a second '=' is cut off.
                    string[] parts = www.text.Split('=');
                    string password = parts[1];

                    // ジェム数を同期
                    {
                        // The same post dictionary is reused, so the gem upload also carries the
                        // bundle ID, user ID and device.
                        post["value"] = GemManager.Instance.Gems.ToString();
                        string gemURL = string.Format("{0}{1}", "https://studio.example/api/", "common/gemset.php");
                        Restful.Instance.POST(gemURL, post, (gemwww) =>
                        {
                            if (string.IsNullOrEmpty(gemwww.error))
                            {
                                // password was captured from the outer reply, so it reaches the
                                // caller only after the gem total has been stored.
                                onComplete(password);
                            }
                            else
                            {
                                onComplete(string.Empty);
                            }
                        });
                    }
                }
                else
                {
                    onComplete(string.Empty);
                }
            });
        }

        public void ChangeExecute(string password, Action<bool, string> onComplete)
        {
            if (!initialized)
            {
                onComplete(false, "エラーが発生しました。機種変更を中断します。");
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["bundleid"] = bundleId;
            post["password"] = password;
            post["device"] = ServerConfig.DeviceType.android.ToString();
            Debug.Log("bundleid:" + post["bundleid"]);

            string url = string.Format("{0}{1}", "https://studio.example/api/", "common/devicechangeexecute.php");
            Restful.Instance.POST(url, post, (www) =>
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    // Transport errors put the raw response text into the message returned to the
                    // caller.
                    onComplete(false, "[エラー]" + www.text);
                }
                else if (string.IsNullOrEmpty(www.text))
                {
                    onComplete(false, "エラーが発生しました。機種変更を中断します。");
                }
                else if (www.text.IndexOf("invalid_password") >= 0)
                {
                    // The invalid_password check runs before the value= check, so a reply that
                    // contains both is treated as a wrong password.
                    onComplete(false, "パスワードが違います");
                }
                else if (www.text.IndexOf("value=") >= 0)
                {
                    // ユーザーIDを取得
                    string[] parts = www.text.Split('=');
                    string userid = parts[1];

                    // ジェム数を取得
                    post["pw"] = string.Empty;
                    // From here on the post also holds the old user ID and the empty pw field,
                    // along with the password, for both the balance request and the delete
                    // request.
                    post["userid"] = userid;
                    string gemurl = string.Format("{0}{1}", "https://studio.example/api/", "common/getgembalance.php");
                    Restful.Instance.POST(gemurl, post, (gemwww) =>
                    {
                        if (!string.IsNullOrEmpty(gemwww.error) || gemwww.text.IndexOf("value=") < 0)
                        {
                            onComplete(false, "エラーが発生しました。機種変更を中断します。");
                            return;
                        }
                        string[] gemParts = gemwww.text.Split('=');
                        int gems = int.Parse(gemParts[1]);

                        // 成功したらデータを削除する
                        post["pw"] = string.Empty;
                        string deleteURL = string.Format("{0}{1}", "https://studio.example/api/", "common/devciechangedelete.php");
                        Restful.Instance.POST(deleteURL, post, (deletewww) =>
                        {
                            // The local user ID and gems change only after the delete succeeds.
                            if (string.IsNullOrEmpty(deletewww.error))
                            {
                                // ユーザーID設定
                                UserIdManager.Instance.UpdateUserId(userid);
                                // ジェム数を設定
                                GemManager.Instance.Set(gems, false, false);

                                // The GemManager.Set call above, with freeGem false, replaced only
                                // the purchased count. Free gems already held on this device are
                                // kept alongside the transferred balance.
                                onComplete(true, "機種変更に成功しました。再起動します。");
                            }
                            else
                            {
                                onComplete(false, "エラーが発生しました。機種変更を中断します。");
                            }
                        });
                    });
                }
                else
                {
                    onComplete(false, "エラーが発生しました。機種変更を中断します。");
                }
            });
        }
    }
}

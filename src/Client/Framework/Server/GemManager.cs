/*
 * Tracks gems as two stored counts, purchased and free, and reports their sum as Gems. Set and Add
 * work out the new counts and pass both to _Set, which stores each one under its own PlayerPrefsEx
 * key and then sends the total to onChangeValueFunction. Spending takes free gems first.
 * CompensationCheck asks the server for a pending grant for this user, adds it as free gems, and
 * then asks the server to delete the grant before reporting the amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Vender;
using Client.Framework.Analitics;
using Client.Framework.Core;
using Client.Framework.Native;
using Client.Game.Events;
using Client.Game.View.Dialog;
using Client.Game.Controller.Dialog;
using Client.Framework.UI;


namespace Client.Framework.Server
{
    public class GemManager : GameSingleton<GemManager>
    {
        private enum SaveKey
        {
            Gems,
            FreeGems,
            Time,
            Log,
        }

        private int _gems = 0;
        private int _freeGems = 0;
        /// <summary>
        /// Callers only see the sum. Which part a change lands in is decided by the flags passed to
        /// Set and Add.
        /// </summary>
        public int Gems { get { return _gems + _freeGems; } }

        public bool initialized { get; private set; }
        private string bundleId;

        public int compenationValue;
        public Action<int> onChangeValueFunction = a => { };

        public void Initialize(string bundleId)
        {
            if (initialized)
            {
                return;
            }

            this.bundleId = bundleId;

            _gems = PlayerPrefsEx.GetInt(SaveKey.Gems.ToString(), 0);
            _freeGems = PlayerPrefsEx.GetInt(SaveKey.FreeGems.ToString(), 0);

            initialized = true;
        }

        public void Set(int value, bool freeGem, bool updateServer = true)
        {
            // Loads stored values first if not yet initialized, so the kept side is the saved one.
            Initialize(bundleId);
            // Only one side is replaced. For example, Set(5, true) makes free gems 5 and keeps
            // purchased gems as they were.
            int freeSum = freeGem ? value : _freeGems;
            int purchaseSum = freeGem ? _gems : value;
            _Set(purchaseSum, freeSum, updateServer);
        }


        public void Add(int value, bool freeGems = true, bool updateServer = true)
        {
            // Loads stored values first if not yet initialized, so the sums start from them.
            Initialize(bundleId);
            int sum = _gems;
            int freeSum = _freeGems;
            // Spending takes free gems first. For example, with 3 free and 10 purchased, Add(-5)
            // finds 3 - 5 below zero, so diff is 2, free becomes 0 and purchased becomes 8.
            if (value < 0)
            {
                if (freeSum + value >= 0)
                {
                    freeSum += value;
                }
                else
                {
                    int diff = (-value) - freeSum;
                    freeSum = 0;
                    sum -= diff;
                }
            }
            else
            {
                // Positive amounts go to one side only, and that side is free gems by default.
                if (freeGems)
                {
                    freeSum += value;
                }
                else
                {
                    sum += value;
                }
            }
            _Set(sum, freeSum, updateServer);
        }

        private void _Set(int gemsSum, int freeGemsSum, bool updateServer)
        {
            Initialize(bundleId);
            _freeGems = freeGemsSum;
            // Free gems are saved before purchased ones, and the callback fires only after both
            // have been stored.
            PlayerPrefsEx.SetInt(SaveKey.FreeGems.ToString(), _freeGems, immediate: true);
            _gems = gemsSum;
            PlayerPrefsEx.SetInt(SaveKey.Gems.ToString(), _gems, immediate: true);

            if (onChangeValueFunction != null)
            {
                onChangeValueFunction(Gems);
            }
        }

        public void CompensationCheck(Action<int> onComplete)
        {
            if (!initialized)
            {
                onComplete(0);
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["bundleid"] = bundleId;
            post["userid"] = UserIdManager.Instance.userId;
            Debug.Log("CompensationCheck => bundleid:" + post["bundleid"] + " / userid:" + post["userid"]);

            string url = string.Format("{0}{1}", "https://studio.example/api/", "common/operationgemcheck.php");
            Restful.Instance.POST(url, post, (www) =>
            {
                Debug.Log("CompensationCheck Finish...");
                if (!www.isDone)
                {
                    Debug.Log("GemController Compensation [TimeOut] ");
                    onComplete(0);
                    return;
                }
                else if ((string.IsNullOrEmpty(www.error))
                    && (!string.IsNullOrEmpty(www.text))
                    && (www.text.IndexOf("value=") >= 0))
                {
                    string[] parts = www.text.Split('=');
                    // The value after the first '=' must be an integer, because int.Parse throws
                    // otherwise.
                    int value = int.Parse(parts[1]);
                    if (value != 0)
                    {
                        Debug.Log("GemController Compensation [Exist] " + value);
                        compenationValue = value;
                        // The grant is added as free gems before the delete request, so it is
                        // stored locally even if the delete fails. onComplete then waits for the
                        // delete reply, whatever its result.
                        Add(value, true, true);

                        // 成功したらデータを削除する
                        string deleteURL = string.Format("{0}{1}", "https://studio.example/api/", "common/operationgemdelete.php");
                        Restful.Instance.POST(deleteURL, post, (wwwdelete) =>
                        {
                            Debug.Log("GemController Compesation [Delete]");
                            onComplete(value);
                        });

                    }
                    else
                    {
                        Debug.Log("GemController Compensation [None] " + value);
                        onComplete(0);
                    }
                }
                else
                {
                    Debug.Log("GemController Compensation [None or Error] ");
                    onComplete(0);
                }
            });
        }
    }
}

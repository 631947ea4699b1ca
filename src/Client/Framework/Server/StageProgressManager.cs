/*
 * Counts successes and failures for each stage index, holding the counts both in two dictionaries
 * and in PlayerPrefsEx keys such as "StageProgressSuccess3". Initialize fills the dictionaries
 * from storage for each stage StageInfo reports. AddResult increments one count in memory and adds
 * 1 to the stored key. Debug builds record nothing. _Send posts one result to the server and picks
 * the versioned endpoint from a stored setting.
 */
using Client.Framework.Vender;
using Client.Framework.Core;
using System.Collections.Generic;
using UnityEngine;
using Client.Game;
using Client.Game.Controller.Infection;
using Client.Game.Model.Master;
using Client.Framework.Analitics;


namespace Client.Framework.Server
{
    public class StageProgressManager : GameSingleton<StageProgressManager>
    {
        private enum SaveKey
        {
            StageProgressSuccess,
            StageProgressFailed,
        }

        private string bundleId;
        private Dictionary<int, int> successDict = new Dictionary<int, int>();
        private Dictionary<int, int> failedDict = new Dictionary<int, int>();
        private bool initialized;

        public void Initialize(string bundleId)
        {
            if (initialized)
            {
                return;
            }

            this.bundleId = bundleId;

            // データ初期化
            int stageCount = StageInfo.Instance.GetForwordStage();

            for (int i = 0; i < stageCount; i++)
            {
                // Indices run from 0 to stageCount - 1. Later stages are loaded on first use by
                // _AddSuccess and _AddFailed.
                this.successDict[i] = GetSuccessCount(i);
                this.failedDict[i] = GetFailedCount(i);
            }

            initialized = true;
        }

        public void AddResult(int stageIndex, bool result, int time)
        {
            // デバッグの時は計測データに入れない
            if (Debug.isDebugBuild)
            {
                return;
            }

            if (result)
            {
                _AddSuccess(stageIndex, time);
            }
            else
            {
                _AddFailed(stageIndex);
            }
        }

        private void _AddSuccess(int stageIndex, int time)
        {
            if (!successDict.ContainsKey(stageIndex))
            {
                successDict[stageIndex] = GetSuccessCount(stageIndex);
            }

            // The dictionary is incremented, and the stored key is separately raised by AddInt by
            // 1. The two move together only while nothing else writes that key.
            successDict[stageIndex]++;
            _SetSuccessCount(stageIndex);
        }

        private void _AddFailed(int stageIndex)
        {
            if (!failedDict.ContainsKey(stageIndex))
            {
                failedDict[stageIndex] = GetFailedCount(stageIndex);
            }
            failedDict[stageIndex]++;
            _SetFailedCount(stageIndex);
        }

        public int GetSuccessCount(int stageIndex)
        {
            // Keys join the enum name and the index with no separator. For example, stage 12 uses
            // StageProgressSuccess12.
            return PlayerPrefsEx.GetInt(SaveKey.StageProgressSuccess.ToString() + stageIndex.ToString(), 0);
        }

        public int GetFailedCount(int stageIndex)
        {
            return PlayerPrefsEx.GetInt(SaveKey.StageProgressFailed.ToString() + stageIndex.ToString(), 0);
        }

        private void _SetSuccessCount(int stageIndex)
        {
            PlayerPrefsEx.AddInt(SaveKey.StageProgressSuccess.ToString() + stageIndex.ToString(), 1, immediate: true);
        }

        private void _SetFailedCount(int stageIndex)
        {
            PlayerPrefsEx.AddInt(SaveKey.StageProgressFailed.ToString() + stageIndex.ToString(), 1, immediate: true);
        }

        private void _Send(int stageIndex, bool success)
        {
            if (string.IsNullOrEmpty(bundleId))
            {
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>();
            post["bundleid"] = bundleId;
            post["userid"] = UserIdManager.Instance.userId;
            post["device"] = ServerConfig.DeviceType.android.ToString();
            post["stage"] = stageIndex.ToString();
            post["result"] = success ? "1" : "0";
            // An empty user ID is sent as "none", so the field is never blank.
            if (string.IsNullOrEmpty(post["userid"]))
            {
                post["userid"] = "none";
            }
            Debug.Log("bundleid:" + post["bundleid"] + " / userid:" + post["userid"] + " / device:" + post["device"] + " / stage:" + post["stage"] + " / result:" + post["result"]);

            string path = "infection/stageprogress.php";
            // The stored setting plus one picks the endpoint. A stored 0 gives version 1 and the
            // plain path; a stored 1 gives version 2, the versioned path and a version field of
            // "2".
            int version = PlayerPrefsEx.GetInt(GameConfig.SaveKey.NewStageProgress.ToString(), 0) + 1;
            if (2 <= version)
            {
                path = "infection/stageprogress_version.php";
                post["version"] = version.ToString();
            }
            string url = string.Format("{0}{1}", "https://studio.example/api/", path);
            Debug.Log("url:" + url);
            // The reply is ignored.
            Restful.Instance.POST(url, post, (www) =>
            {

            });
        }
    }
}

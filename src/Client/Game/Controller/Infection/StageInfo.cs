/*
 * Keeps per-stage progress in PlayerPrefsEx: the current stage, the furthest reached stage, and
 * each stage's best score and result, each under a SaveKey name plus the stage number. The
 * furthest stage gates the rest. SetCurrentStage refuses stages beyond it, GetResult reports an
 * unsaved stage as Open only when it equals it, and IsAllClear needs it at MaxStage with a nonzero
 * score there. SetParam keeps only the latest parameters, in memory.
 */
using Client.Framework.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Game.Controller.Infection
{
    public class StageInfo : Singleton<StageInfo>
    {
        public enum SaveKey
        {
            CurrentStage,
            ForwordStage,

            StageScore,
            StageResult,
        }

        public enum Result
        {
            Close,
            Open,
            Clear,
        }

        public const int MaxStage = 200;

        public static readonly List<int> UpdateStageList = new List<int>()
        {
            30,
            50,
            80,
            120,
            160,
        };

        public class StageModel
        {
            public int id = 0;
            public int clearPercent = 0;
            public int time = 0;

            public StageModel(int id, int per, int time)
            {
                this.id = id;
                this.clearPercent = per;
                this.time = time;
            }
        }

        private StageModel currentStageModel;

        public void Initialize()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
        }

        private bool initialized = false;

        public void SetParam(int stageIndex, int time, int clear)
        {
            // Arguments are reordered: clear goes to clearPercent and time to time.
            currentStageModel = new StageModel(stageIndex, clear, time);
        }

        public StageModel GetStageModel(int stageIndex)
        {
            return currentStageModel;
        }

        public bool IsAllClear()
        {
            // Example: with the furthest stage at 200 and a score of 0 there it returns false;
            // with a score of 1500 there it returns true.
            if(GetForwordStage()<MaxStage)
            {
                return false;
            }

            if(GetScore(GetForwordStage()) == 0)
            {
                return false;
            }
            return true;
        }

        public void SetCurrentStage(int stage)
        {
            // Example: with the furthest stage at 10, a call with 12 is ignored, while 10 or 3 are
            // saved.
            if(GetForwordStage()<stage)
            {
                // 前進している所に戻るのは不可
                return;
            }
            
            PlayerPrefsEx.SetInt(SaveKey.CurrentStage.ToString(), stage);
        }

        public int GetCurrentStage()
        {
            return PlayerPrefsEx.GetInt(SaveKey.CurrentStage.ToString(), 0);
        }

        public bool SetForwordStage(int stage)
        {
            // Lower values return false unsaved, so this method never lowers the stored value. A
            // value above MaxStage is clamped to it and is the only case that returns true.
            if(stage < GetForwordStage())
            {
                return false;
            }

            bool isUnLock = false;

            // 始めてアンロックされた
            if (MaxStage < stage)
            {
                stage = MaxStage;
                isUnLock = true;
            }

            PlayerPrefsEx.SetInt(SaveKey.ForwordStage.ToString(), stage);
            return isUnLock;
        }

        public int GetForwordStage()
        {
            return PlayerPrefsEx.GetInt(SaveKey.ForwordStage.ToString(), 0);
        }

        public void SetScore(int stage, int value)
        {
            // スコアの方が大きかったら保存しないよ
            if(PlayerPrefsEx.GetInt(GetKey(SaveKey.StageScore, stage), 0) > value)
            {
                return;
            }
            // Reached for any value at or above the stored one, so ties are rewritten.
            PlayerPrefsEx.SetInt(GetKey(SaveKey.StageScore, stage), value);
        }


        public int GetScore(int stage)
        {
            return PlayerPrefsEx.GetInt(GetKey(SaveKey.StageScore, stage), 0);
        }

        public void SetResult(int stage, Result value)
        {
            PlayerPrefsEx.SetInt(GetKey(SaveKey.StageResult, stage), (int)value);
        }


        public Result GetResult(int stage)
        {
            var value = PlayerPrefsEx.GetInt(GetKey(SaveKey.StageResult, stage), 0);

            switch (value)
            {
                // 0 is also the unsaved default, so an untouched stage shows as Open only when it
                // is the furthest stage.
                case 0:
                    if (stage == GetForwordStage())
                    {
                        return Result.Open;
                    }
                    return Result.Close;

                case 1:
                    return Result.Open;

                case 2:
                    return Result.Clear;
            }

            // Any stored value outside 0 to 2 reads as Close.
            return Result.Close;
        }

        private string GetKey(SaveKey key, int stage)
        {
            // There is no separator; for example, StageScore with stage 12 gives "StageScore12".
            return key.ToString() + stage.ToString();
        }

        public void DebugClear()
        {
            PlayerPrefsEx.SetInt(SaveKey.CurrentStage.ToString(), 0);
            PlayerPrefsEx.SetInt(SaveKey.ForwordStage.ToString(), 0);

            // Covers stages 0 through MaxStage - 1, so the keys for stage MaxStage are left as
            // they are.
            for(int i = 0;i < MaxStage;i++)
            {
                PlayerPrefsEx.SetInt(GetKey(SaveKey.StageScore, i), 0);
                PlayerPrefsEx.SetInt(GetKey(SaveKey.StageResult, i), 0);
            }

        }
    }
}

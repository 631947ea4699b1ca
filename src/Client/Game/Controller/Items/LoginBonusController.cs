/*
 * Grants a daily login bonus at most once per stored day value. Check compares the saved day
 * string with today and completes at once if they match. Otherwise it picks the bonus row by a
 * saved counter wrapped by the row count, puts that product's items into ItemInventory, saves the
 * new day and counter, then shows the dialog, which calls onComplete when it closes.
 */
using Client.Framework.Core;
using Client.Framework.Dao;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using UnityEngine;

namespace Client.Game.Controller.Items
{
    /// <summary>
    /// ログインボーナス管理コントローラー
    /// </summary>
    public class LoginBonusController : GameSingleton<LoginBonusController>
    {
        /// <summary>
        /// Assigned through the Unity inspector; Check calls Show on it, so it must be set.
        /// </summary>
        [SerializeField] private LoginBonusDialog dialog;

        private bool initialized;

        public enum SaveKey
        {
            LastLoginBonusDay,
            LoginBonusIndex,
        }

        private const int DefaultLoginBonusId = 1;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            if (initialized) { return; }
            initialized = true;
        }

        public void Check(System.Action onComplete)
        {
            var lastDay = PlayerPrefsEx.GetString(SaveKey.LastLoginBonusDay.ToString());
            var today = DateTimeEx.Today;
            // Already granted for this day value: finish without touching the counter.
            if (lastDay == today)
            {
                onComplete.Invoke();
                return;
            }

            var master = MasterManager.Instance.Get<LoginBonusMaster>();

            var bonusDataCount = master.GetList(DefaultLoginBonusId).Count;
            var loginBonusIndex = PlayerPrefsEx.GetInt(SaveKey.LoginBonusIndex.ToString());
            // The counter wraps by modulo, e.g. 7 rows and a counter of 9 give row 2. With no rows
            // for DefaultLoginBonusId the modulo divides by zero.
            var model = master.Get(DefaultLoginBonusId, loginBonusIndex%bonusDataCount);

            // プロダクトモデル取得
            var productModel = ProductController.Instance.Get(model.productId);
            foreach (var itemModel in productModel.itemDataList)
            {
                // Items go into the pending inventory list, not straight to balances;
                // ItemInventory.Recieve grants them later.
                ItemInventory.Instance.Add(itemModel.itemId,
                    itemModel.count,
                    productModel.comment);
            }

            // 最後のログイン日時更新
            PlayerPrefsEx.SetString(SaveKey.LastLoginBonusDay.ToString(), today);
            // The stored counter keeps growing; only the modulo keeps it inside the row range.
            PlayerPrefsEx.SetInt(SaveKey.LoginBonusIndex.ToString(), loginBonusIndex+1);

            // Passes the same wrapped index used to pick the row, so the dialog can show the row
            // that was just granted.
            dialog.Show(DefaultLoginBonusId, loginBonusIndex % bonusDataCount, () => { onComplete.Invoke(); });
        }
    }
}

/*
 * Holds the player's coin count, loaded once from PlayerPrefsEx and written back on every change.
 * Every assignment goes through the Coins setter, which passes the new total to
 * onChangeValueFunction. Set, Add and CompensationCheck do nothing before Initialize has run.
 */
using System;
using Client.Framework.Vender;
using Client.Framework.Analitics;
using Client.Framework.Core;
using Client.Framework.Native;
using Client.Game;
using Client.Game.Events;
using Client.Game.View.Dialog;
using Client.Game.Controller.Dialog;
using Client.Game.Controller.Mark;


namespace Client.Framework.Server
{
    public class CoinManager : GameSingleton<CoinManager>
    {
        private enum SaveKey
        {
            Coins,
            Time,
        }

        private int _coins;
        public int Coins
        {
            get { return _coins; }
            private set
            {
                // Raising the callback here means the load in Initialize also notifies listeners,
                // not only Set and Add.
                _coins = value;
                if (onChangeValueFunction != null)
                {
                    onChangeValueFunction(_coins);
                }
            }
        }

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

            Coins = PlayerPrefsEx.GetInt(SaveKey.Coins.ToString(), 0);

            initialized = true;
        }

        public void Set(int value, bool updateServer = false)
        {
            if (!initialized)
            {
                return;
            }

            Coins = value;
            PlayerPrefsEx.SetInt(SaveKey.Coins.ToString(), Coins, immediate: true);
        }

        /// <summary>
        /// Negative values subtract. For example, 50 coins followed by Add(-20) stores 30.
        /// </summary>
        public void Add(int value, bool updateServer = false)
        {
            Set(_coins + value, updateServer);
        }

        public void CompensationCheck(Action<int> onComplete)
        {
            if (!initialized)
            {
                return;
            }

            // Once initialized, this always reports zero coins to compensate.
            onComplete(0);
        }
    }
}

/*
 * Mutes a set of Unity audio sources while the game is paused and restores them on resume, driven
 * by global pause and live events on the audio event layer. Subscriptions are made in Awake and
 * removed in OnDestroy. Pausing sets each source's pitch to zero rather than stopping it, and
 * resuming sets pitch back to 1.
 */
using System;
using UnityEngine;

namespace com.norriria.gameworks
{

    public class SoundPauseComponents : MonoBehaviour, IGameEventReceiver
    {
        public AudioSource[]                CAudiosources;

        private void Awake()
        {
            RegisterEvents();
        }

        private void OnDestroy()
        {
            UnRegisterEvents();
        }

        public void PauseSound()
        {
            if(CAudiosources == null)
            {
                return;
            }

            for(int ni=0;ni<CAudiosources.Length;ni++)
            {
                if(CAudiosources[ni] != null)
                {
                    // Pitch zero freezes playback without resetting the clip position; null
                    // entries are skipped.
                    CAudiosources[ni].pitch = 0;
                }
            }
        }

        public void RevertSound()
        {
            if(CAudiosources == null)
            {
                return;
            }

            for (int ni = 0; ni < CAudiosources.Length; ni++)
            {
                if (CAudiosources[ni] != null)
                {
                    // Always restores pitch 1, discarding any pitch the source had before pausing.
                    CAudiosources[ni].pitch = 1;
                }
            }
        }

        public void SEND_GAME_PAUSE(int key, params object[] paramList)
        {
            Debug.LogWarning("SoundPauseEvents::SEND_GAME_PAUSE");
            PauseSound();
        }

        public void SEND_GAME_LIVE(int key, params object[] paramList)
        {
            Debug.LogWarning("SoundPauseEvents::SEND_GAME_LIVE");
            RevertSound();
        }

        public void RegisterEvents()
        {
            Singleton<GameEventMgr>.Instance.Subscribe<TGlobalEvents>(TGlobalEvents.PAUSE_GAME, SEND_GAME_PAUSE, TEventLayer.LayerEnum.AUDIO_EVT);
            Singleton<GameEventMgr>.Instance.Subscribe<TGlobalEvents>(TGlobalEvents.LIVE_GAME, SEND_GAME_LIVE, TEventLayer.LayerEnum.AUDIO_EVT);
        }

        public void UnRegisterEvents()
        {
            // Uses the same event, handler and layer as RegisterEvents so each matching
            // subscription is removed.
            Singleton<GameEventMgr>.Instance.Unsubscribe<TGlobalEvents>(TGlobalEvents.PAUSE_GAME, SEND_GAME_PAUSE, TEventLayer.LayerEnum.AUDIO_EVT);
            Singleton<GameEventMgr>.Instance.Unsubscribe<TGlobalEvents>(TGlobalEvents.LIVE_GAME, SEND_GAME_LIVE, TEventLayer.LayerEnum.AUDIO_EVT);
        }
    }
}

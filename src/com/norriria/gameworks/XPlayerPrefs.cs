/*
 * Passes integer reads, writes and saving straight to Unity's PlayerPrefs, adding no checks of its
 * own.
 */
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// The framework's saved settings, kept in PlayerPrefs.
    /// </summary>
    public static class XPlayerPrefs
    {
        public static int GetInt(string key, int defaultValue)
        {
            // Yields defaultValue when no int is stored under key.
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}

/*
 * Keeps named script variables in three typed tables (int, float and string) and stores every
 * change through PlayerPrefsEx. Load fills the tables from the master definitions, and a value
 * already saved under the same key wins over the master default, so Load should run before values
 * are read. Setters update the table and write the key at once, while getters fall back to 0, 0f
 * or an empty string for keys never loaded or set. ReplaceString expands $key$ references in text,
 * and FloatParse and IntParse expand them before parsing, so script arguments can name variables
 * instead of literals.
 */
using System.Collections.Generic;
using UnityEngine;
using Client.Framework.Core;
using Client.Game.Model.Master;

namespace Client.Framework.Scripts
{
    public class ScriptVar : SceneSingleton<ScriptVar>
    {
        private enum ValueType
        {
            Int,
            Float,
            String,
        }

        /// <summary>
        /// A key sits in whichever table its type put it in. ReplaceString checks varInts before
        /// varFloats, so a key present in both expands as its int value.
        /// </summary>
        private Dictionary<string, int> varInts = new Dictionary<string, int>();
        private Dictionary<string, float> varFloats = new Dictionary<string, float>();
        private Dictionary<string, string> varStrings = new Dictionary<string, string>();

        public void Load(ScriptVarMaster master)
        {
            foreach (string key in master.Keys())
            {
                var model = master.Get(key);
                // The master type string is compared with the enum member names "Int", "String"
                // and "Float". A model with any other type is skipped and never gets a variable.
                if (model.type == ValueType.Int.ToString())
                {
                    if (PlayerPrefsEx.HasKey(model.key))
                    {
                        varInts[model.key] = PlayerPrefsEx.GetInt(model.key);
                    }
                    else
                    {
                        // When nothing is saved yet, the master default text is parsed. int.Parse
                        // throws if that text is not a whole number, which ends the rest of Load.
                        varInts[model.key] = int.Parse(model.value);
                    }
                }
                else if (model.type == ValueType.String.ToString())
                {
                    if (PlayerPrefsEx.HasKey(model.key))
                    {
                        varStrings[model.key] = PlayerPrefsEx.GetString(model.key);
                    }
                    else
                    {
                        varStrings[model.key] = model.value;
                    }
                }
                else if (model.type == ValueType.Float.ToString())
                {
                    if (PlayerPrefsEx.HasKey(model.key))
                    {
                        varFloats[model.key] = PlayerPrefsEx.GetFloat(model.key);
                    }
                    else
                    {
                        // float.Parse reads the master default in the current culture, the same as
                        // FloatParse does.
                        varFloats[model.key] = float.Parse(model.value);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every variable back under its own key, including master defaults that were never
        /// changed. Each write passes immediate: true.
        /// </summary>
        public void AllSave()
        {
            foreach (string key in varInts.Keys)
            {
                SaveInt(key);
            }
            foreach (string key in varStrings.Keys)
            {
                SaveString(key);
            }
            foreach (string key in varFloats.Keys)
            {
                SaveFloat(key);
            }
        }

        /// <summary>
        /// The key must already be in varInts, because the Dictionary indexer throws
        /// KeyNotFoundException otherwise. SetInt avoids this by storing the value first.
        /// </summary>
        public void SaveInt(string key)
        {
            PlayerPrefsEx.SetInt(key, varInts[key], immediate: true);
        }

        public void SaveString(string key)
        {
            PlayerPrefsEx.SetString(key, varStrings[key], immediate: true);
        }

        public void SaveFloat(string key)
        {
            PlayerPrefsEx.SetFloat(key, varFloats[key], immediate: true);
        }

        #region Int

        /// <summary>
        /// Lets callers tell a stored 0 apart from an unknown key, which GetInt alone cannot do.
        /// </summary>
        public bool IsInt(string key)
        {
            return varInts.ContainsKey(key);
        }

        public int GetInt(string key)
        {
            if (varInts.ContainsKey(key))
            {
                return varInts[key];
            }
            return 0;
        }

        /// <summary>
        /// Adds the key if it is new, so a variable can be created at run time, and saves it right
        /// away.
        /// </summary>
        public void SetInt(string key, int value)
        {
            varInts[key] = value;
            SaveInt(key);
        }
        #endregion

        #region Float

        public bool IsFloat(string key)
        {
            return varFloats.ContainsKey(key);
        }

        public float GetFloat(string key)
        {
            if (varFloats.ContainsKey(key))
            {
                return varFloats[key];
            }

            return 0f;
        }

        public void SetFloat(string key, float value)
        {
            varFloats[key] = value;
            SaveFloat(key);
        }
        #endregion

        #region String

        /// <summary>
        /// There is no IsString, so an empty result cannot tell an empty value from an unknown key.
        /// </summary>
        public string GetString(string key)
        {
            if (varStrings.ContainsKey(key))
            {
                return varStrings[key];
            }

            return string.Empty;
        }

        public void SetString(string key, string value)
        {
            varStrings[key] = value;
            SaveString(key);
        }

        #endregion

        #region ScriptVar対応のパース

        /// <summary>
        /// Tries float, then double, then int on the expanded text, and returns 0f when all three
        /// fail. For example, "$hp$" with int hp 12 becomes "12" and returns 12f.
        /// </summary>
        public float FloatParse(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return 0f;
            }

            arg = ReplaceString(arg);

            // 浮動小数点数のパース
            float parseFloatValue;
            if (float.TryParse(arg, out parseFloatValue))
            {
                return parseFloatValue;
            }

            double parseDoubleValue;
            if (double.TryParse(arg, out parseDoubleValue))
            {
                return (float)parseDoubleValue;
            }

            // 整数値のパース
            int parseIntValue;
            if (int.TryParse(arg, out parseIntValue))
            {
                return parseIntValue;
            }

            return 0f;
        }

        /// <summary>
        /// Prefers an exact int, then truncates a float or double toward zero. For example, "3.7"
        /// returns 3 and "-3.7" returns -3, while null, empty or unparsable text gives 0.
        /// </summary>
        public int IntParse(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return 0;
            }

            arg = ReplaceString(arg);

            // まずは整数値にパースを試みる
            int parseIntValue;
            if (int.TryParse(arg, out parseIntValue))
            {
                return parseIntValue;
            }

            // 浮動小数点数のパースも試みる
            float parseFloatValue;
            if (float.TryParse(arg, out parseFloatValue))
            {
                return (int)parseFloatValue;
            }

            double parseDoubleValue;
            if (double.TryParse(arg, out parseDoubleValue))
            {
                return (int)parseDoubleValue;
            }

            return 0;
        }

        /// <summary>
        /// Replaces each $key$ with the variable's value, for example "$gold$G" with gold 5 gives
        /// "5G". Int variables are looked up first, then floats; any other key goes through
        /// GetString, and an unknown one becomes empty. An unclosed $ is kept as text.
        /// </summary>
        public string ReplaceString(string text)
        {
            if (!text.Contains("$"))
            {
                return text;
            }

            // Builds the result from left to right: the literal text up to each $, then the
            // variable's value, then it carries on after the closing $.
            string ret = string.Empty;
            int currentIndex = 0;
            while(true)
            {
                int dollarIndex = text.IndexOf("$", currentIndex);
                if (dollarIndex == -1)
                {
                    if (currentIndex < text.Length)
                    {
                        ret += text.Substring(currentIndex, text.Length - currentIndex);
                    }
                    break;
                }
                else
                {
                    if (0 <= dollarIndex)
                    {
                        ret += text.Substring(currentIndex, dollarIndex - currentIndex);
                    }

                    // The text must close every $ with a second $; Debug.Assert only logs, so an
                    // unclosed one is kept with the rest of the text as it is.
                    int termIndex = text.IndexOf("$", dollarIndex + 1);
                    Debug.Assert(termIndex != -1, "Assert Failed!!");
                    if (termIndex == -1)
                    {
                        ret += text.Substring(dollarIndex);
                        break;
                    }

                    // The key is the text between the two dollars. So "$a$$b$" reads key a,
                    // carries on from index 3, and then reads key b.
                    string key = text.Substring(dollarIndex + 1, termIndex - dollarIndex - 1);
                    if (IsInt(key))
                    {
                        // Values are appended with their default ToString, so a float follows the
                        // current culture's number format.
                        ret += GetInt(key);
                    }
                    else if (IsFloat(key))
                    {
                        ret += GetFloat(key);
                    }
                    else
                    {
                        ret += GetString(key);
                    }

                    currentIndex = termIndex + 1;
                }
            }

            return ret;
        }

        #endregion
    }
}

/*
 * Holds a script as an ordered list of serializable steps. Each step is a command name with up to
 * six string arguments and a text field, and all values stay as raw strings for other code to
 * interpret.
 */
using System.Collections.Generic;

namespace Client.Framework.Scripts
{
    [System.Serializable]
    public class ScriptData
    {
        [System.Serializable]
        public class Param
        {
            public string command;
            public string arg1;
            public string arg2;
            public string arg3;
            public string arg4;
            public string arg5;
            public string arg6;
            public string text;

            public Param(string command, string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, string text)
            {
                this.command = command;
                this.arg1 = arg1;
                this.arg2 = arg2;
                this.arg3 = arg3;
                this.arg4 = arg4;
                this.arg5 = arg5;
                this.arg6 = arg6;
                this.text = text;
            }
        }

        /// <summary>
        /// Steps keep their list order. The list starts empty rather than null, so code can add to
        /// it or loop over it before any data is assigned.
        /// </summary>
        public List<Param> param = new List<Param>();

    }
}

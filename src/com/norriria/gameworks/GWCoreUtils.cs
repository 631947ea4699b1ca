using System;
using UnityEngine;

namespace com.norriria.gameworks
{
    /// <summary>
    /// The framework's device helpers: a system alert, quitting the app and the anti-tamper check.
    /// </summary>
    public static class GWCoreUtils
    {
        /// <summary>
        /// A desktop player has no native alert; the alert goes to the log, as the PC payment
        /// manager's does.
        /// </summary>
        public static void ShowAlertDialog(string title, string message)
        {
            Debug.Log(string.Format("{0}:{1}", title, message));
        }

        public static void ExecApplicationQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Checks that nothing has been hooked into the running app. VerifyAddon answers Verified,
        /// AddonFound when a code-patching library is loaded, or ModifiedBuild when the framework's own
        /// code was not loaded from the installed build.
        /// </summary>
        public sealed class GWSafeGuard : IDisposable
        {
            public const int Verified = 0;
            public const int AddonFound = 101;
            public const int ModifiedBuild = 103;

            private static readonly string[] AddonAssemblies = { "0Harmony", "HarmonySharedState", "MonoMod.RuntimeDetour", "MonoMod.Core" };

            public int VerifyAddon()
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (Array.IndexOf(AddonAssemblies, assembly.GetName().Name) >= 0)
                    {
                        return AddonFound;
                    }
                }
                var own = typeof(GWSafeGuard).Assembly;
                if (own.IsDynamic || string.IsNullOrEmpty(own.Location))
                {
                    return ModifiedBuild;
                }
                return Verified;
            }

            public void Dispose()
            {
            }
        }
    }
}

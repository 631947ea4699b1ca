/*
 * Declares an empty SystemBehaviour subclass with no fields or methods of its own.
 */
using Client.Framework.Behaviours.UI.Buttons;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Framework.Core;
using Client.Framework.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Client
{
    public class ScenarioWindow : SystemBehaviour
    {

    }
}

/*
 * Holds the text, bar image and star objects of a score display. On Start each star in starList is
 * passed to SetStar with false. SetScore takes a min, middle and max value, and SetStar takes one
 * star object and an on/off flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using Client.Framework.Behaviours;
using Client.Framework.Core;
using Client.Framework.Localization;

using Scenarios.Uis.Scenario;

namespace Client.Game.UI
{
    public class ScorePanel : Client.Framework.Core.SystemBehaviour
    {
        [SerializeField, ReadOnlyInInspector]
        Text scoreText = default;

        [SerializeField, ReadOnlyInInspector]
        Image barImage = default;

        [SerializeField, ReadOnlyInInspector]
        List<GameObject> starList = default;

        void Start()
        {
            foreach(var v in starList)
            {
                SetStar(v, false);
            }
        }

        public void SetScore(int min, int middle, int max)
        {
        }

        public void SetStar(GameObject obj, bool active)
        {
        }
    }
}

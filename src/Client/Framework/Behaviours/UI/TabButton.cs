/*
 * Tab button with an enabled and a disabled look: SetActive tints the image white or gray and
 * gives every label enableTextColor or unableTextColor. The button, the image and the label list
 * fall back to lookups on this object or its children when they are left unset in the Inspector.
 */
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.Behaviours.UI
{
    public class TabButton : SystemBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _image;
        [SerializeField] private List<Text> _textList = new List<Text>();
        [SerializeField] private Color enableTextColor = Color.white;
        [SerializeField] private Color unableTextColor = Color.gray;


        protected Button button
        {
            get
            {
                if (_button == null)
                {
                    _button = GetComponent<Button>();
                }
                return _button;
            }
        }

        protected Image image
        {
            get
            {
                if (_image == null)
                {
                    _image = GetComponent<Image>();
                }
                return _image;
            }
        }

        protected List<Text> textList
        {
            get
            {
                // The list is filled from child Text components only while it is empty, so labels
                // set in the Inspector are kept; with no child labels the search repeats on each
                // access.
                if (_textList.Count == 0)
                {
                    _textList.AddRange(cachedTransform.GetComponentsInChildren<Text>());
                }
                return _textList;
            }
        }

        public override void SetActive(bool active)
        {
            image.color =  active?Color.white:Color.gray;
            foreach (var text in textList)
            {
                text.color = active?enableTextColor:unableTextColor;
            }
        }
    }
}

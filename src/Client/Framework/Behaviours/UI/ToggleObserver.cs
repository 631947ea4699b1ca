/*
 * Makes a button act as a toggle with a pressed and a normal look. Start hooks pointer-down and
 * pointer-up entries on the object's EventTrigger, and each press flips the state once, because
 * firstPressed blocks further flips until the pointer is released. Toggle applies the look: it
 * swaps the base sprite or tints it, and shifts an optional upper image and label by
 * offsetPosition. Start records the resting positions of the upper parts before its own
 * Toggle(false), which sets the normal look at startup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Client.Framework.Behaviours.UI
{
    [RequireComponent(typeof(Button))]
    public class ToggleObserver : MonoBehaviour
    {
        [SerializeField] private Image upperImage;
        [SerializeField] private Text upperText;
        [SerializeField] private Sprite normalButtonSprite;
        [SerializeField] private Sprite pressButtonSprite;
        [SerializeField] private Sprite normalUpperSprite;
        [SerializeField] private Sprite pressUpperSprite;
        [SerializeField] private Color pressButtonColor = Color.gray;
        [SerializeField] private Color normalColor = Color.gray;
        [SerializeField] private Color pressColor = Color.white;
        /// <summary>
        /// Added to the upper image and label while pressed; the default moves them 2 units down.
        /// </summary>
        [SerializeField] private Vector3 offsetPosition = new Vector3(0, -2, 0);

        private Image _image;
        private Button _button;
        private EventTrigger _trigger;
        /// <summary>
        /// Set on pointer down and cleared on pointer up, so a held pointer flips the state only
        /// once.
        /// </summary>
        private bool firstPressed;

        /// <summary>
        /// Current state; changed only through Toggle.
        /// </summary>
        public bool pressed { get; private set; }

        private Image image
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

        private Button button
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

        private EventTrigger trigger
        {
            get
            {
                if (_trigger == null)
                {
                    _trigger = GetComponent<EventTrigger>();
                }
                return _trigger;
            }
        }

        /// <summary>
        /// Resting local positions captured in Start; until then they are zero, so a Toggle call
        /// before Start places the upper parts relative to the origin.
        /// </summary>
        private Vector3 upperInitPosition;

        private Vector3 upperTextInitPosition;


        public void Toggle(bool active)
        {
            pressed = active;
            if (pressed)
            {
                // A pressed sprite takes precedence; without one the base image is only tinted
                // with pressButtonColor.
                if (pressButtonSprite != null)
                {
                    image.sprite = pressButtonSprite;
                }
                else
                {
                    image.color = pressButtonColor;
                }

                if (upperImage != null)
                {
                    // The position is set from the stored resting point, not shifted from the
                    // current one, so repeated calls do not add up the offset.
                    upperImage.transform.localPosition = upperInitPosition + offsetPosition;
                    if (pressUpperSprite != null)
                    {
                        upperImage.sprite = pressUpperSprite;
                    }
                    else
                    {
                        upperImage.color = pressColor;
                    }
                }

                if (upperText != null)
                {
                    upperText.transform.localPosition = upperTextInitPosition + offsetPosition;
                    upperText.color = pressColor;
                }
            }
            else
            {
                if (normalButtonSprite != null)
                {
                    image.sprite = normalButtonSprite;
                }
                else
                {
                    // Without a normal sprite the tint is reset to white, which undoes
                    // pressButtonColor.
                    image.color = Color.white;
                }

                if (upperImage != null)
                {
                    upperImage.transform.localPosition = upperInitPosition;
                    if (normalUpperSprite != null)
                    {
                        upperImage.sprite = normalUpperSprite;
                    }
                    else
                    {
                        upperImage.color = normalColor;
                    }
                }

                if (upperText != null)
                {
                    upperText.transform.localPosition = upperTextInitPosition;
                    upperText.color = Color.white;
                }
            }
        }

        void Start()
        {
            // A trigger with no entry list gets an empty one, so the searches below can run.
            if (trigger.triggers == null)
            {
                trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
            }
            // Existing PointerDown and PointerUp entries are reused when present and created
            // otherwise, so listeners already on them keep working.
            var pointDownEntry = trigger.triggers.Find(entry => entry.eventID == EventTriggerType.PointerDown);
            if (pointDownEntry == null)
            {
                pointDownEntry = new EventTrigger.Entry();
                pointDownEntry.eventID = EventTriggerType.PointerDown;
                trigger.triggers.Add(pointDownEntry);
            }
            // Flips relative to the current state, so each completed press alternates between
            // pressed and normal.
            pointDownEntry.callback.AddListener((x)=>
            {
                if (firstPressed)
                {
                    return;
                }
                firstPressed = true;
                Toggle(!pressed);
            });
            var pointUpEntry = trigger.triggers.Find(entry => entry.eventID == EventTriggerType.PointerUp);
            if (pointUpEntry == null)
            {
                pointUpEntry = new EventTrigger.Entry();
                pointUpEntry.eventID = EventTriggerType.PointerUp;
                trigger.triggers.Add(pointUpEntry);
            }
            pointUpEntry.callback.AddListener((x)=>
            {
                firstPressed = false;
            });

            if (upperImage != null)
            {
                upperInitPosition = upperImage.transform.localPosition;
            }

            if (upperText != null)
            {
                upperTextInitPosition = upperText.transform.localPosition;
            }
            // Applies the normal look once the resting positions are known.
            Toggle(false);
        }
    }
}

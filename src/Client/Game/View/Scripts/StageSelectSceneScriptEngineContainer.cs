/*
 * Stage-select version of the script container, which maps script commands onto serialized scene
 * UI: a plain or sprite-sheet background, a mask with a pointing arrow, a touch area, a centered
 * text line and dialogs. Initialize must receive the CollectionDialog before a script opens one.
 * TouchArea stores the caller's callback, and OnTouchArea, which hides the area and runs that
 * callback, is what ends the wait. End adds hiding the text, the mask and touch blocking to the
 * base cleanup.
 */
using UnityEngine;
using Client.Framework.Scripts;
using Client.Framework.Core;
using DG.Tweening;
using Client.Framework.UI.Dialog;
using Client.Framework.Localization;
using Client.Game.Dialog;
using Client.Framework.Behaviours;
using System;
using UnityEngine.UI;
using Client.Game.Model.Master;

namespace Client.Game.View.Scripts
{
	public class StageSelectSceneScriptEngineContainer : ScriptEngineContainer
	{
        [SerializeField]
        private GameObject              bgObject;
        [SerializeField]
        private Image                   sheetBg;
        [SerializeField]
        private MaskObserver            maskObserver;
        [SerializeField]
        private GameObject              touchableObject;
        [SerializeField]
        private RectTransform           touchArea;
        [SerializeField]
        private Text                    centerText;

        /// <summary>
        /// Set by TouchArea and run by OnTouchArea; null until the first TouchArea.
        /// </summary>
        private Action onTouchArea = null;
        private CollectionDialog        collectionDialog;

        public void Initialize(CollectionDialog dialog)
        {
            collectionDialog = dialog;
            base.Initialize();
        }

        public override void CreateBg(ScriptCommandModel script)
        {
            var sheetName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg2);
            var spriteName = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);

            // An empty arg2 shows the plain background object; otherwise the sheet image gets the
            // sprite looked up with the sheet and sprite names joined, e.g. "sheet" and "a01" give
            // "sheeta01".
            if (string.IsNullOrEmpty(sheetName))
            {
                bgObject.SetActive(true);
            }
            else if (sheetBg != null)
            {
                sheetBg.gameObject.SetActive(true);
                sheetBg.sprite = GameSingleton<ResourceManager>.Instance.GetSprite(sheetName + spriteName, spriteName);
            }
        }

        public override void HideBg()
        {
            // Both kinds of background are hidden, whichever one CreateBg showed.
            bgObject.SetActive(false);

            if (sheetBg != null)
            {
                sheetBg.gameObject.SetActive(false);
            }
        }

        public override void CreateMaskBg(ScriptCommandModel script)
        {
            var x = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg3);
            var y = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg4);
            var w = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg5);
            var h = SceneSingleton<ScriptVar>.Instance.FloatParse(script.arg6);

            Rect r;
            r = new Rect();
            r.x = x;
            r.y = y;
            r.width = w;
            r.height = h;

            maskObserver.cachedGameObject.SetActive(true);
            maskObserver.SetRect(r);

            // The arrow sits on the side set by y: y = 200, h = 100 gives arrowWay -1, putting the
            // arrow at y 100 and flipped vertically; y = -200 puts it at -100 unflipped, and y = 0
            // counts as the second case.
            var arrowWay = y > 0 ? -1 : 1;

            arrowObject.gameObject.SetActive(true);
            arrowObject.localPosition = new Vector3(x, y + (h * arrowWay), 0);
            arrowObject.localScale = new Vector3(1, arrowWay, 0);
        }


        public override void HideMaskBg()
        {
            arrowObject.gameObject.SetActive(false);
            maskObserver.cachedGameObject.SetActive(false);
        }

        /// <summary>
        /// Base cleanup deletes the script objects first; the overlays are then hidden and touch
        /// blocking turned off.
        /// </summary>
        public override void End()
        {
            base.End();
            HideText();
            HideMaskBg();
            SetTouchable(false);
        }

        public override void TouchArea(ScriptCommandModel script, Action onTouched)
        {
            touchArea.gameObject.SetActive(true);
            // arg3 to arg6 go to int.Parse directly, not through ScriptVar, so they must be plain
            // integer text; anything else throws.
            touchArea.anchoredPosition = new Vector2(int.Parse(script.arg3), int.Parse(script.arg4));
            touchArea.sizeDelta = new Vector2(int.Parse(script.arg5), int.Parse(script.arg6));
            onTouchArea = onTouched;
        }

        public void OnTouchArea()
        {
            // Hides the area before running the callback and needs a prior TouchArea, since
            // onTouchArea is null until then.
            touchArea.gameObject.SetActive(false);
            onTouchArea();
        }

        public override void OpenDialog(ScriptCommandModel script)
        {
            // arg1 picks the dialog and arg2 is a localization key for its message; the close
            // callbacks do nothing, so the script does not wait on the dialog, and other arg1
            // values show nothing.
            if (script.arg1 == "YesNoDialog")
            {
                DialogManager.Instance.ShowYesNoDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText(script.arg2), (result) =>
                {

                });
            }
            else if (script.arg1 == "OkDialog")
            {
                DialogManager.Instance.ShowOkDialog(string.Empty, GameSingleton<LocalizeManager>.Instance.GetText(script.arg2), () =>
                {

                });
            }
            else if (script.arg1 == "CollectionDialog")
            {
                collectionDialog.Show(()=> 
                {

                });
            }
        }

        public override void Text(ScriptCommandModel script, Action onFinish)
        {
            var key = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.arg1);
            var dispString = SceneSingleton<ScriptVar>.Instance.ReplaceString(script.text);
            // Color channels arrive as 0 to 255 integers: 255, 128, 0 gives (1, about 0.502, 0).
            var r = SceneSingleton<ScriptVar>.Instance.IntParse(script.arg3) / 255f;
            var g = SceneSingleton<ScriptVar>.Instance.IntParse(script.arg4) / 255f;
            var b = SceneSingleton<ScriptVar>.Instance.IntParse(script.arg5) / 255f;

            centerText.gameObject.SetActive(true);
            // The replaced text is used as a localization key and is not shown as it is.
            centerText.text = GameSingleton<LocalizeManager>.Instance.GetText(dispString);

            // With arg3 empty the color stays whatever it was before and is not reset.
            if (!string.IsNullOrEmpty(script.arg3))
            {
                centerText.color = new Color(r, g, b);
            }

            var outline = centerText.GetComponent<Outline>();

            if (outline != null)
            {
                // The outline is on for any color except pure white, including a color left over
                // from an earlier call.
                outline.enabled = centerText.color != Color.white;
            }

            // The step finishes at once; the text stays on screen until HideText.
            onFinish();
        }

        public override void HideText()
        {
            centerText.text = string.Empty;
            centerText.gameObject.SetActive(false);
        }

        public override void SetTouchable(bool active)
        {
            touchableObject.SetActive(active);
        }
	}
}

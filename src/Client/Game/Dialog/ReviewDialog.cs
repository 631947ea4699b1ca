/*
 * Asks the user about writing a review, with yes, later and never buttons. Show stores one
 * callback per button. Each button handler runs its callback if one is set and then closes the
 * dialog, and a framework cancel counts as later.
 */
using Client.Framework.Behaviours.UI.Dialog;

namespace Client.Game.Dialog
{
    public class ReviewDialog : AnimationDialog
    {
        public System.Action onClickedYesButton = () => {};
        public System.Action onClickedLaterButton = () => {};
        public System.Action onClickedNeverButton = () => {};

        public void Show(System.Action onClickedYes, System.Action onClickedLater, System.Action onClickedNever)
        {
            this.onClickedYesButton = onClickedYes;
            this.onClickedLaterButton = onClickedLater;
            this.onClickedNeverButton = onClickedNever;
            // Passing null gives the base dialog no close callback, so the button callbacks are
            // the only way a result comes back.
            Show(null);
        }

        // はいボタン押したとき
        public void OnClickedYes()
        {
            // Show may store null for any of the three callbacks, which is why each handler checks
            // before calling.
            if (this.onClickedYesButton != null)
            {
                this.onClickedYesButton();
            }
            Close();
        }

        // 後でボタン押したとき
        public void OnClickedLater()
        {
            if (this.onClickedLaterButton != null)
            {
                this.onClickedLaterButton();
            }
            Close();
        }

        // 次回以降表示させないボタン押したとき
        public void OnClickedNever()
        {
            if (this.onClickedNeverButton != null)
            {
                this.onClickedNeverButton();
            }
            Close();
        }

        public override void Cancel()
        {
            OnClickedLater();
        }
    }
}

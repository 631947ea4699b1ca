/*
 * Draws a horizontal gauge 550 units wide and 25 high. It has a black segment, a white segment, a
 * clear-threshold line, and count labels placed next to them. SetTotalCount must come first,
 * because the other setters pass totalCount to AMath.Liner as the top of the input range and
 * BarWidth as the top of the output range. SetRev swaps the two segments' sprites and sets their
 * label colors. Labels are kept inside side pivots so they stay in view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Client.Game.Model.Puzzle;
using Client.Framework.Core;
using Client.Framework.Vender;

namespace Client.Game.View.UI
{
    /// <summary>
    /// カウンターゲージ
    /// </summary>
    public class CounterGaugeContainer : MonoBehaviour
    {
        [SerializeField] Sprite blackSprite, whiteSprite;

        [SerializeField] RectTransform black, white;

        [SerializeField] Transform clearLine;

        [SerializeField] RectTransform pivotBlack, pivotWhite;

        [SerializeField] RectTransform leftPivot, rightPivot,upperTextPivot;

        [SerializeField] Text blackText, whiteText, clearText, totalText;

        RectTransform blackTextTransform, whiteTextTransform;

        int totalCount;
        int clearCount;

        int blackCount;
        int whiteCount;

        const float BarWidth = 550;
        const float BarHeight = 25;

        /// <summary>
        /// Only swaps when active is true. Passing false leaves the current sprites and colors as
        /// they are.
        /// </summary>
        public void SetRev(bool active)
        {
            if (!active)
            {
                return;
            }

            blackText.color = Color.black;
            whiteText.color = Color.white;

            black.GetComponent<Image>().sprite = whiteSprite;
            white.GetComponent<Image>().sprite = blackSprite;
        }

        public void SetTotalCount(int count)
        {
            totalCount = count;
            totalText.text = count.ToString();
        }

        public void SetClearCount(int count)
        {
            clearCount = count;

            // Subtracting half of BarWidth shifts the mapped value left by 275, so a result from 0
            // to 550 lands between -275 and 275. A count of zero skips the mapping and uses x 0.
            var clearX = clearCount ==0 ? 0 : AMath.Liner(clearCount, 0, totalCount, 0, BarWidth) - (BarWidth / 2);

            clearLine.localPosition = new Vector3(clearX, BarHeight / 2, 0);

            // When the threshold equals the total, the label is blanked instead of placed.
            if (totalCount == clearCount)
            {
                clearText.text = string.Empty;
            }
            else
            {
                // The label sits 28 below the line when it is left of upperTextPivot, and 28 above
                // otherwise.
                var addy = clearX < upperTextPivot.localPosition.x ? -28 : 28;
                clearText.transform.localPosition = new Vector3(clearX, addy, 0);
                clearText.text = count.ToString();
            }
        }

        public void SetBlack(int count)
        {
            blackCount = count;

            var width = AMath.Liner(blackCount, 0, totalCount, 0, BarWidth);

            black.sizeDelta = new Vector2(width, BarHeight);

            // The RectTransform is looked up on first use and cached for later calls.
            if (blackTextTransform == null)
            {
                blackTextTransform = blackText.GetComponent<RectTransform>();
            }

            // Takes the larger of the two x positions, so the black label never moves left of
            // leftPivot.
            var addx = pivotBlack.position.x > leftPivot.position.x ? pivotBlack.position.x : leftPivot.position.x;

            blackTextTransform.position = new Vector3(addx, pivotBlack.position.y, 0);

            blackText.text = blackCount.ToString();
        }

        public void SetWhite(int count)
        {
            whiteCount = count;

            var width = AMath.Liner(whiteCount, 0, totalCount, 0, BarWidth);

            white.sizeDelta = new Vector2(width, BarHeight);

            // A white count of zero blanks its label; the black label has no such case.
            if (count == 0)
            {
                whiteText.text = string.Empty;
            }
            else
            {
                if (whiteTextTransform == null)
                {
                    whiteTextTransform = whiteText.GetComponent<RectTransform>();
                }

                // Takes the smaller of the two x positions, so the white label never moves right
                // of rightPivot.
                var addx = pivotWhite.position.x < rightPivot.position.x ? pivotWhite.position.x : rightPivot.position.x;

                whiteTextTransform.position = new Vector3(addx, pivotWhite.position.y, 0);

                whiteText.text = count.ToString();
            }
        }
    }
}

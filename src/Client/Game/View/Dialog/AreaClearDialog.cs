/*
 * Shows an area's star progress out of 60 and three reward tiers at 20, 40 and 60 stars. For each
 * tier not yet taken, Initialize either marks it as reached or shows how many stars are still
 * missing. When the area's last stage has been cleared, it also grants the reward through
 * AreaClearBonusController. Each new grant plays a delayed stamp animation, and once they are done
 * a single OK dialog reports the rewards. Tiers granted earlier just show the taken state. Show
 * runs Initialize before the base open animation.
 */
using Client.Framework.Behaviours.UI.Controls;
using Client.Framework.Behaviours.UI.Dialog;
using Client.Game.Model;
using Client.Game.Model.Puzzle;
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Framework.Effects;
using Client.Framework.Animations;
using Client.Game.Sceane;
using Client.Game.Properties;
using Client.Framework.Vender;
using Client.Framework.Sounds;
using Client.Game.Controller.Items;
using Client.Framework.UI.Dialog;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

namespace Client.Game.View.Dialog
{
    public class AreaClearDialog : AnimationDialog
	{
        [SerializeField]
        Transform bar;
        [SerializeField]
        Text starCountText;
        [SerializeField]
        List<Image> prezentList;
        [SerializeField]
        List<Button> buttonList;
        [SerializeField]
        List<GameObject> getStampList;
        [SerializeField]
        List<Text> presentNameList;
        [SerializeField]
        Sprite blueButtonSprite;
        [SerializeField]
        Sprite greenButtonSprite;

        private const string SaveKey = "getted_item_{0}_{1}";

        int areaIndex;
        int starCount;
        public void Initialize(int areaIndex,int starCount)
        {
            this.areaIndex = areaIndex;
            this.starCount = starCount;
            // Both numbers are padded to width 2, so 7 stars reads " 7/60".
            starCountText.text = string.Format("{0,2}/{1,2}", starCount, 60);
            
            // The bar is scaled horizontally by the fraction of 60 stars, e.g. 30 stars gives 0.5.
            bar.localScale = new Vector3(starCount / 60f, 1, 1);

            // Counts the rewards granted during this call. It sets the stagger of each stamp
            // animation and the delay of the summary dialog.
            int waitIndex = 0;
            for (int i = 0; i < 3; i++)
            {
                Text buttonText = buttonList[i].GetComponentInChildren<Text>();
                if (!GameSingleton<AreaClearBonusController>.Instance.IsGetted(areaIndex, i)){
                    // Tier i needs (i + 1) * 20 stars. With 45 stars, tiers 0 and 1 pass and tier
                    // 2 shows 15 remaining.
                    if (starCount >= (i + 1) * 20)
                    {
                        buttonList[i].enabled = false;
                        buttonList[i].GetComponent<Image>().sprite = greenButtonSprite;
                        getStampList[i].SetActive(false);
                        buttonText.text = "達成！"; 
                        buttonText.fontSize = 22;

                        int stageIndex = StageClearLevel.Instance.ForwordStageIndex();
                        // The area's last stage is (areaIndex + 1) * 20, e.g. stage 40 for area 1.
                        int lastStage = (areaIndex + 1) * 20;
                        // A reward is granted only if the forward stage index has reached that
                        // last stage and the stage has a positive normal clear level. Otherwise
                        // the tier stays green with the reached label and no stamp.
                        if (lastStage <= stageIndex && StageClearLevel.Instance.NormalStageClearLevel(lastStage) > 0)
                        {
                            GameSingleton<AreaClearBonusController>.Instance.Give(areaIndex, i);
                            // A per-iteration copy keeps the delayed callbacks pointing at their
                            // own tier instead of the loop variable.
                            int targetIndex = i;
                            // Stamps start 0.5 s apart: the first at 0, the second at 0.5 s, and
                            // so on.
                            CoroutineCommon.CallWaitForSeconds(0.5f * waitIndex, () =>
                            {
                                GameSingleton<SoundManager>.Instance.PlaySE("gacha_get", 0);
                                getStampList[targetIndex].SetActive(true);
                                // The stamp starts five times larger and shrinks to normal size in
                                // 0.2 s. It then switches the button to the taken state.
                                getStampList[targetIndex].transform.localScale = new Vector3(5, 5, 5);
                                getStampList[targetIndex].transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad).OnComplete(() =>
                                {
                                    GameSingleton<SoundManager>.Instance.PlaySE("bosu11_c", 0);
                                    _GettedButton(targetIndex);
                                });
                            });
                            waitIndex++;
                        }
                    }
                    else
                    {
                        buttonList[i].enabled = false;
                        buttonList[i].GetComponent<Image>().sprite = blueButtonSprite;
                        getStampList[i].SetActive(false);
                        buttonText.text = "あと" + ((i + 1) * 20 - starCount).ToString();
                        buttonText.fontSize = 22;
                    }
                }
                else
                {
                    _GettedButton(i);
                }

                // Runs for every tier, whatever its state, so all three reward thumbnails and
                // names are always filled in.
                ItemProduct itemProduct = GameSingleton<AreaClearBonusController>.Instance.Get(areaIndex, i);
                Debug.Log("area:" + areaIndex + " / i:" + i + " /itemProduct:" + itemProduct);
                prezentList[i].sprite = GameSingleton<ItemThumbnailController>.Instance.GetProductThumbnail(itemProduct.productId);
                presentNameList[i].text = GameSingleton<ItemThumbnailController>.Instance.GetProductThumbnailText(itemProduct.productId);
            }

            if(waitIndex > 0)
            {
                // For n grants the wait is 0.5 * (n - 1) + 0.2 * n seconds, e.g. 0.9 s for two and
                // 1.6 s for three.
                float waitTime = 0.5f * (waitIndex - 1) + 0.2f * waitIndex;
                CoroutineCommon.CallWaitForSeconds(waitTime, () =>
                {
                    SceneSingleton<DialogManager>.Instance.ShowOkDialog(
                        "エリアクリアボーナスゲット!", 
                        "受信箱にアイテムが入ったよ", 
                        () => { });
                });
            }
        }
        /// <summary>
        /// Shared by the earlier-taken branch and the end of each stamp animation. It shows the
        /// blue sprite, the visible stamp and the taken label.
        /// </summary>
        void _GettedButton(int i)
        {
            buttonList[i].enabled = false;
            buttonList[i].GetComponent<Image>().sprite = blueButtonSprite;
            getStampList[i].SetActive(true);
            Text buttonText = buttonList[i].GetComponentInChildren<Text>();
            buttonText.text = "取得済み";
            buttonText.fontSize = 22;
        }

        public void Show(int areaIndex, int starCount, System.Action onClosed)
        {
            Initialize(areaIndex, starCount);
            base.Show(onClosed);
        }

        //もらえる商品の見本
        public void OnItemGetButton(int index)
        {
            Debug.Log("GetButton:" + index);
        }
    }
}

using DG.Tweening;
using UnityEngine;

/// <summary>
/// シーケンス機能をつかうクラス
/// </summary>
public class Sequences : MonoBehaviour
{
    /// <summary>
    /// 試験対象の Transform
    /// </summary>
    public Transform target;

    /// <summary>
    /// 最初に 1 度だけ呼ばれるメソッド
    /// </summary>
    void Start()
    {
        // シーケンスを作る
        var sequence = DOTween.Sequence();

        // 上昇
        sequence
            .Append(
                target.DOMoveY(
                    endValue: 2,
                    duration: 1
                )
            );

        // 回転を挿入
        sequence
            .Join(
                target.DORotate(
                    endValue: new Vector3(0, 135, 0),
                    duration: 1
                )
            );

        // プレス
        sequence
            .Append(
                target.DOScaleY(
                    endValue: 0.2f,
                    duration: 1f
                )
            );

        // 左右へ移動
        sequence
            .Insert(
                atPosition: 0,
                tween: target.DOMoveX(
                        endValue: 4f,
                        duration: sequence.Duration()
                    )
                    .SetRelative()
            );

        // ひっくり返して終了
        sequence
            .SetLoops(
                loops: 4,
                loopType: LoopType.Yoyo
            );
    }
}

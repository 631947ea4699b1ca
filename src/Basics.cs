using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// DOTween の基本的な使い方
/// </summary>
public class Basics : MonoBehaviour
{
    /// <summary>
    /// 移動用のキューブ (Transform 版)
    /// </summary>
    public Transform cubeA;

    /// <summary>
    /// 移動用のキューブ (Vector3 版)
    /// </summary>
    public Transform cubeB;

    /// <summary>
    /// 最初に1度だけ呼ばれるメソッド
    /// </summary>
    void Start()
    {
        // とりあえずこれを最初に毎回呼んで、あとは余計な処理全部お任せしとけば大丈夫
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Transform 版
        cubeA
            .DOMove(
                endValue: new Vector3(-2, 2, 0),
                duration: 1f
            )
            .SetRelative()
            .SetLoops(
                loops: -1,
                loopType: LoopType.Yoyo
            );

        // 3次元ベクトル (Vector3) 版
        DOTween.To(
                getter: () => cubeB.position,
                setter: x => cubeB.position = x,
                endValue: new Vector3(-2, 2, 0),
                duration: 1f
            )
            .SetRelative()
            .SetLoops(
                loops: -1,
                loopType: LoopType.Yoyo
            );
    }
}

/*
 * Sets the cutout of a masked UI fade: writing Range stores the value, passes it to the material,
 * redraws the source texture into the render texture through that material, then toggles the Mask
 * so it shows the new image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIの消失アニメーション
/// </summary>
[RequireComponent(typeof(RawImage))]
[RequireComponent(typeof(Mask))]
public class FadeUI : MonoBehaviour, IFade
{
    [SerializeField, Range(0f, 1f)]
    private float cutoutRange = default;

    [SerializeField]
    private Material mat;

    [SerializeField]
    private RenderTexture rt;

    [SerializeField]
    private Texture texture;

    /// <summary>
    /// Only this setter redraws; changing cutoutRange in the Inspector stores the value without
    /// updating the image.
    /// </summary>
    public float Range
    {
        get { return cutoutRange; }
        set
        {
            cutoutRange = value;
            UpdateMaskCutout(cutoutRange);
        }
    }

    /// <summary>
    /// マスクの範囲を更新する
    /// </summary>
    private void UpdateMaskCutout(float range)
    {
        mat.SetFloat("_Range", range);

        Graphics.Blit(texture, rt, mat);

        //Maskコンポーネントをオフオンして更新
        Mask maskComponent = GetComponent<Mask>();

        maskComponent.enabled = false;
        maskComponent.enabled = true;

    }
}

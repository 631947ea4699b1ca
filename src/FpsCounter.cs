/*
 * Refreshes an FPS label roughly once per second.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// FPSカウンター
/// </summary>
public class FpsCounter : MonoBehaviour
{
    public Text text;

    private float time;

    void Start()
    {
        time = 0f;
    }

    void Update()
    {
        time += Time.deltaTime;
        if (time < 1f)
        {
            return;
        }
        time = 0;
        //FPSの計算
        int fps = (int)(1f / Time.deltaTime);
        text.text = "FPS:" + fps.ToString();
    }
}

/*
 * On each new touch, shows a pooled tap effect at the touch point. Awake queues the effect prefab
 * for loading. Update acts only when a touch has just begun and loading has finished. It reuses
 * the first inactive effect in touchEffectList, or instantiates a new one under this object, then
 * positions it for the configured canvas type and plays its "Start" animation. The list grows only
 * when every existing effect is still active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Client.Framework.Core;
using Client.Framework.InputDevice;
using Client.Framework.Behaviours;
using UnityEngine.UI;
namespace Client.Game.Controller.Effect
{
    public class TapEffectManager : SceneSingleton<TapEffectManager>
    {
        /// <summary>
        /// Selects how Update places the effect: both screen-space modes go through the UGUI
        /// camera, and only WorldSpace sets the transform from the world touch position.
        /// </summary>
        public enum CanvasType
        {
            ScreenSpaceOverlay,
            ScreenSpaceCamera,
            WorldSpace,
        }


        [SerializeField]
        private string effectPrefabName = default;
        [SerializeField]
        private Camera uguiCamera = default;
        [SerializeField]
        private CanvasType canvasType = default;


        /// <summary>
        /// Pool of effect instances; an entry counts as free when its GameObject is inactive.
        /// </summary>
        private List<AnimationObserver> touchEffectList = new List<AnimationObserver>();

        private void Awake()
        {
            GameSingleton<ResourceManager>.Instance.LoadPrefabs(new string[] { effectPrefabName });
        }

        private void Update()
        {
            if (GameSingleton<InputManager>.Instance.phase != InputManager.Touch.Began)
            {
                return;
            }

            if (GameSingleton<ResourceManager>.Instance.IsLoading())
            {
                // ロード中なのでエフェクトがなくなるまま処理しない
                return;
            }

            AnimationObserver useEffectAO = null;
            foreach (var ao in touchEffectList)
            {
                if (ao.cachedGameObject.activeSelf)
                {
                    continue;
                }
                useEffectAO = ao;
                break;
            }

            if (useEffectAO == null)
            {
                var effectPrefab = GameSingleton<ResourceManager>.Instance.Get<GameObject>(effectPrefabName);
                var effectObject = GameObject.Instantiate(effectPrefab, Vector3.zero, Quaternion.identity);
                effectObject.transform.SetParent(transform);
                useEffectAO = effectObject.GetComponent<AnimationObserver>();
                touchEffectList.Add(useEffectAO);
            }

            useEffectAO.SetActive(true);

            if (canvasType != CanvasType.WorldSpace)
            {
                // Ugui上にエフェクトを表示
                useEffectAO.GetComponent<RectTransform>().position = RectTransformUtility.WorldToScreenPoint(uguiCamera, GameSingleton<InputManager>.Instance.GetTouchScreenPosition(0, uguiCamera));
            }
            else
            {
                // 3D空間上にエフェクトを表示
                var pos = GameSingleton<InputManager>.Instance.GetTouchPosition(0);
                // Z is forced to 0, so the effect sits on the z = 0 plane whatever depth the touch
                // position has.
                useEffectAO.cachedTransform.position = new Vector3(pos.x, pos.y, 0);
            }

            useEffectAO.Play("Start");
        }

        public void OnTap(PointerEventData ped)
        {

        }
    }
}

/*
 * Shows pooled UI value effects on the canvas. SpritePosition2UIPosition converts a world position
 * to canvas-local coordinates through camera3D. Play spawns the prefab at the enum's index under
 * this object, shows the value, and returns the prefab to the pool when Show reports completion.
 */
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Game.View.Effect;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class UIEffectManager : SceneSingleton<UIEffectManager>
{
	public enum Effect
	{
		Point,
		Combo
	}

	[SerializeField]
	private List<GameObject> effectPrefabList;

	[SerializeField]
	private Camera camera3D;

	[SerializeField]
	private RectTransform canvasRect;

	public override void Initialize()
	{
	}

	public Vector3 SpritePosition2UIPosition(Vector3 position)
	{
		Vector3 point = RectTransformUtility.WorldToScreenPoint(camera3D, position);
		Vector2 localPoint = Vector2.zero;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, point, camera3D, out localPoint);
		// The Vector2 result is widened to a Vector3 with z set to 0.
		return localPoint;
	}

	public EffectBase Play(Effect effect, Vector3 position, int value)
	{
		EffectBase effectObject = SceneSingleton<ObjectPool>.Instance.CreateGameObject<EffectBase>(effectPrefabList[(int)effect]);
		effectObject.cachedTransform.SetParent(cachedTransform);
		effectObject.cachedTransform.localScale = Vector3.one;
		effectObject.cachedTransform.localPosition = position;
		effectObject.Show(value, delegate
		{
			SceneSingleton<ObjectPool>.Instance.DestroyPool(effectObject.gameObject);
		});
		return effectObject;
	}
}

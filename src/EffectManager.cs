/*
 * Spawns pooled particle effects by enum index, and blood splats on tiles. Initialize reads the
 * effect-off setting; while it is on, Play skips the color, block and jelly erase effects. Play
 * returns an effect to the pool when its ParticleObserver reports completion. CreateBlood sizes a
 * splat by how near the point lies to a neighbouring tile whose isMove is false, then grows it in
 * after a delay.
 */
using Client.Framework.Core;
using Client.Framework.Pools;
using Client.Framework.Vender;
using Client.Game;
using Client.Game.Controller.Route;
using Client.Game.MathUtil;
using Client.Game.View.Puzzle;
using Client.Framework.Behaviours;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : SceneSingleton<EffectManager>
{
	/// <summary>
	/// Play uses each value as an index into effectPrefabList and checks the off-mode ranges by
	/// comparison, so the entries must keep their positions.
	/// </summary>
	public enum Effect
	{
		Erace,
		AbilityAround,
		Create,
		AbilityStripeY,
		AbilityStripeX,
		EraceRed,
		EraceGreen,
		EraceBlue,
		EraceYellow,
		EraceOrange,
		EracePurple,
		GachaSR,
		GachaSSR,
		EraceBlock,
		EraceJelly1,
		EraceJelly2,
		EraceJelly3,
		Num
	}

	[SerializeField]
	private Transform bgRoot;

	[SerializeField]
	private List<GameObject> effectPrefabList;

	[SerializeField]
	private GameObject effectBloodPrefab;

	private bool effectOffMode;

	public override void Initialize()
	{
		// Off mode is on only when the stored value is exactly 1.
		effectOffMode = PlayerPrefsEx.GetInt(GameConfig.SaveKey.EffectOffMode.ToString(), 0) == 1;
	}

	public GameObject CreateBlood(Tile tile, Vector3 position, float speed)
	{
		float scale = 0.5f;
		Vector3 offset = position - tile.position;
		Vector3 v = new Vector3(offset.x, 0f, 0f);
		int dir = Dir.Vector2Dir(v);
		Tile nextTile = tile.GetNextTile(dir);
		if (nextTile != null && !nextTile.isMove)
		{
			float magnitude = v.magnitude;
			scale = AMath.Liner(magnitude, 0f, 0.5f, 0.5f, 0f);
		}
		// Below 0.25 no splat is made; the x check can return before the y axis is looked at.
		if (scale < 0.25f)
		{
			return null;
		}
		Vector3 v2 = new Vector3(0f, offset.y, 0f);
		int dir2 = Dir.Vector2Dir(v2);
		Tile nextTile2 = tile.GetNextTile(dir2);
		if (nextTile2 != null && !nextTile2.isMove)
		{
			float magnitude2 = v2.magnitude;
			// The smaller of the two axis scales is kept.
			scale = Mathf.Min(scale, AMath.Liner(magnitude2, 0f, 0.5f, 0.5f, 0f));
		}
		if (scale < 0.25f)
		{
			return null;
		}
		GameObject blood = SceneSingleton<ObjectPool>.Instance.CreateGameObject(effectBloodPrefab);
		blood.transform.SetParent(bgRoot);
		blood.transform.localPosition = QuarterView.Instance.DataToQuarterPosition(position) - bgRoot.localPosition;
		// After placement relative to bgRoot, z is forced to -0.1.
		blood.transform.localPosition = new Vector3(blood.transform.localPosition.x, blood.transform.localPosition.y, -0.1f);
		blood.transform.localScale = Vector3.zero;
		// The splat starts at zero scale and, after 0.3 / speed seconds, grows over 3 / speed
		// seconds; speed 2 gives a 0.15 s delay and 1.5 s of growth.
		CoroutineCommon.CallWaitForSeconds(0.3f / speed, delegate
		{
			blood.transform.DOScale(new Vector3(scale, scale, 0f), 3f / speed).SetEase(Ease.OutExpo);
		});
		return blood;
	}

	public GameObject Play(Effect effect, DropsContainer drops, Action onCompleted = null)
	{
		GameObject effectObject = Play(effect, drops.cachedTransform.localPosition, onCompleted);
		if (effectObject == null)
		{
			return null;
		}
		effectObject.transform.SetParent(drops.cachedTransform);
		// Once reparented under the drops container, the effect sits at its origin at z -1.
		effectObject.transform.localPosition = new Vector3(0f, 0f, -1f);
		return effectObject;
	}

	public GameObject Play(Effect effect, Vector3 position, Action onCompleted = null)
	{
		if (effectPrefabList[(int)effect] == null)
		{
			return null;
		}
		if (effectOffMode)
		{
			if (Effect.EraceRed <= effect && effect <= Effect.EracePurple)
			{
				return null;
			}
			if (Effect.EraceBlock <= effect && effect <= Effect.EraceJelly3)
			{
				return null;
			}
		}
		GameObject effectObject = SceneSingleton<ObjectPool>.Instance.CreateGameObject(effectPrefabList[(int)effect]);
		effectObject.transform.localPosition = position + new Vector3(0f, 0f, -1f);
		ParticleObserver observer = effectObject.GetComponent<ParticleObserver>();
		if (observer != null)
		{
			// Effects without a ParticleObserver are not returned to the pool here, and
			// onCompleted is not called for them.
			observer.Completed(delegate
			{
				SceneSingleton<ObjectPool>.Instance.DestroyPool(effectObject);
				if (onCompleted != null)
				{
					onCompleted();
				}
			});
		}
		return effectObject;
	}
}

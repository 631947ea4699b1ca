/*
 * Runs a scared reaction for a human actor. OnStart picks one of three variants at random into
 * actor.step, plays that variant's one-shot clip, chains the matching loop clip through
 * onAnimationFinished, and sets waitTime to 0.5 seconds. OnUpdate counts waitTime down and, for a
 * short window, pulls the actor back toward its tile's centre on any side where the neighbour tile
 * is missing or not walkable, then syncs tile membership, the collider and the view position.
 */
using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.MathUtil;
using System;
using UnityEngine;

namespace Client.Game.Controller.State
{
	public class HumanAfraid : BaseFSM
	{
		// アニメーションのキー
		private HumanActor.AnimationKey[] animations = new HumanActor.AnimationKey[]{
			HumanActor.AnimationKey.Afraid0,
			HumanActor.AnimationKey.Afraid1,
			HumanActor.AnimationKey.Afraid2,
			HumanActor.AnimationKey.AfraidLoop0,
			HumanActor.AnimationKey.AfraidLoop1,
			HumanActor.AnimationKey.AfraidLoop2
		};
		
		public override void OnStart(Base3DActor self)
		{
			var actor = self as HumanActor;

			// アニメーションを再生
			base.OnStart( self );
			// Rand(0,100)%3 yields 0, 1 or 2; step + 3 then indexes the matching AfraidLoop key.
			actor.step = AMath.Rand(0,100)%3;
			var	key = this.animations[actor.step];
			// Variant 1 faces along actor.direction, and the other two face the opposite way.
			actor.currentAnimationDir = Dir.Vector2Dir8( (key == HumanActor.AnimationKey.Afraid1) ?	 actor.direction:-actor.direction);

			actor.SetAnimationSpeed( 1.0f );
			actor.onAnimationFinished =  () => actor.PlayAnimation( this.animations[actor.step+3], -1 );
			actor.PlayAnimation( key, -1 );
			actor.waitTime = 0.5f;

		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.waitTime -= Time.deltaTime;
			// Correction runs only while waitTime is above the limit, which is about 0.45 seconds
			// for variant 1 and about 0.2 seconds for the others.
			var limit = actor.step == 1? 0.05f : 0.3f ;
			if ( actor.waitTime <= limit )
			{
				return;
			}

			// 座標補正
			var tpx = actor.currentTile.position.x;
			var tpy = actor.currentTile.position.y;
			var minus_limit_x = 0.5f;
			var plus_limit_x = 0.5f;
			if ( tpx < actor.currentDataPosition.x )
			{
				var nextTile = actor.currentTile.GetNextTile(1);
				if ( nextTile == null || nextTile.isMove == false )
				{
					// A blocked neighbour narrows the bound on that side to waitTime, which
					// shrinks every frame. Example: with tile x at 3, actor x at 3.4 and waitTime
					// 0.4, the upper bound is 3.4; at waitTime 0.35 it is 3.35, drawing the actor
					// inward.
					minus_limit_x = actor.waitTime;
				}
			}
			else
			{
				var nextTile = actor.currentTile.GetNextTile(3);
				if ( nextTile == null || nextTile.isMove == false )
				{
					plus_limit_x = actor.waitTime;
				}
			}
			var minus_limit_y = 0.5f;
			var plus_limit_y = 0.5f;
			if ( tpy < actor.currentDataPosition.y )
			{
				var nextTile = actor.currentTile.GetNextTile(2);
				if ( nextTile == null || nextTile.isMove == false )
				{
					minus_limit_y = actor.waitTime;
				}
			}
			else
			{
				var nextTile = actor.currentTile.GetNextTile(0);
				if ( nextTile == null || nextTile.isMove == false )
				{
					plus_limit_y = actor.waitTime;
				}
			}

			actor.currentDataPosition = new Vector3(
				AMath.Range( tpx - plus_limit_x , actor.currentDataPosition.x, tpx + minus_limit_x ),
				AMath.Range( tpy - plus_limit_y , actor.currentDataPosition.y, tpy + minus_limit_y ),
				0							
				);
			var nowTile = actor.routeController.GetTile( actor.currentDataPosition );
			if ( nowTile != actor.currentTile )
			{
				// タイルを変更する
				actor.currentTile.RemoveChara( actor );
				nowTile.AddChara( actor );
			}
			// beforeTile is overwritten every frame, so it equals currentTile whenever the tile
			// did not change.
			actor.beforeTile = actor.currentTile;
			actor.currentTile = nowTile;

			actor.collider.SetPosition( actor.currentDataPosition );

			// ビュー空間座標描画
			var	position = QuarterView.Instance.DataToQuarterPosition( actor.currentDataPosition );
			actor.SetPosition( position );
		}
	}
}

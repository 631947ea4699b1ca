/*
 * Plays the same scared reaction inside the escape zone, with the same random variant and chained
 * loop clip as HumanAfraid, except that the actor always faces actor.direction. OnUpdate moves the
 * actor every frame by a quarter of CalcPushVector and leaves position handling to UpdatePosition,
 * with no tile clamping and no time window.
 */
using Client.Framework.Actor;
using Client.Framework.Core;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Route;
using Client.Game.MathUtil;
using UnityEngine;

namespace Client.Game.Controller.State
{
	public class HumanAfraidEscapeZone : BaseFSM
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
			actor.step = AMath.Rand(0,100)%3;
			var	key = this.animations[actor.step];
			actor.currentAnimationDir = Dir.Vector2Dir8( actor.direction );
			actor.SetAnimationSpeed( 1.0f );
			// The closure reads actor.step when the clip ends, so the loop clip matches the chosen
			// variant.
			actor.onAnimationFinished =  () => actor.PlayAnimation( this.animations[actor.step+3], -1 );
			actor.PlayAnimation( key, -1 );
			actor.waitTime = 0.5f;
		}

		public override void OnUpdate(Base3DActor self)
		{
			var actor = self as HumanActor;
			actor.currentDataPosition += actor.CalcPushVector() * 0.25f;
			actor.UpdatePosition( 0.48f );
		}
	}
}

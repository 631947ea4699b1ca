/*
 * Initialize sets the sheet and clears the registered animations, which SetAnimation then adds by
 * key. Play restarts one from its first frame, and each OnUpdate turns scaled elapsed time into
 * frame steps, drawing each frame's sprite and flips. SetSprite shows a still sprite and stops any
 * animation.
 */
using System;
using System.Collections.Generic;
using Client.Framework.Behaviours;
using Client.Framework.Dao.Model;
using UnityEngine;

namespace Client.Game.View
{
	/// <summary>
	/// Draws an actor from a sprite sheet: plays its sprite animations frame by frame (once, looping
	/// or back and forth) and reports when a one-shot animation ends.
	/// </summary>
	public class CharaView : SpriteBehaviour
	{
		public Action onAnimationFinished = () => { };

		private readonly Dictionary<string, SpriteAnimationModel> animations = new Dictionary<string, SpriteAnimationModel>();
		private string sheetPath;
		private SpriteAnimationModel current;
		private int frame;
		private int step = 1;
		private float frameTime;
		private float speed = 1f;
		private bool finished;

		public void Initialize(string sheetPath, float scale)
		{
			this.sheetPath = sheetPath;
			animations.Clear();
			current = null;
			cachedTransform.localScale = Vector3.one * scale;
		}

		public void SetAnimation(string key, SpriteAnimationModel model)
		{
			animations[key] = model;
		}

		public void Play(string key)
		{
			current = animations[key];
			frame = 0;
			step = 1;
			frameTime = 0f;
			finished = false;
			ShowFrame();
		}

		public void SetAnimationSpeed(float speed)
		{
			this.speed = speed;
		}

		public void SetSprite(string spriteName)
		{
			current = null;
			CreateSprite(sheetPath, spriteName);
		}

		public void OnUpdate()
		{
			// With a zero or negative interval the catch-up loop below could not end, so such an
			// animation stays on its first frame.
			if (current == null || finished || current.interval <= 0f)
			{
				return;
			}
			frameTime += Time.deltaTime * speed;
			// Several frames may pass in one call: at interval 0.1 with 0.25 s elapsed, two steps
			// run and 0.05 s carries over.
			while (frameTime >= current.interval && !finished)
			{
				frameTime -= current.interval;
				Advance();
			}
		}

		private void Advance()
		{
			int count = current.spriteNameList.Count;
			switch (current.playType)
			{
				case SpriteAnimationModel.PlayType.Loop:
					frame = (frame + 1) % count;
					break;
				case SpriteAnimationModel.PlayType.Once:
					// Stops on the last frame, which stays shown, and calls onAnimationFinished
					// only once.
					if (frame + 1 >= count)
					{
						finished = true;
						onAnimationFinished();
						return;
					}
					frame++;
					break;
				case SpriteAnimationModel.PlayType.Return:
					if (count > 1)
					{
						// Reverses at either end: with 3 frames the order is 0,1,2,1,0,1 and so
						// on.
						if (frame + step < 0 || frame + step >= count)
						{
							step = -step;
						}
						frame += step;
					}
					break;
			}
			ShowFrame();
		}

		private void ShowFrame()
		{
			CreateSprite(sheetPath, current.spriteNameList[frame]);
			spriteRenderer.flipX = current.flipXList[frame];
			spriteRenderer.flipY = current.flipYList[frame];
		}
	}
}

using Client.Framework.Core;
using UnityEngine;

namespace Client.Framework.Behaviours
{
	/// <summary>
	/// The SpriteRenderer on its object, fed from the sprite sheets that ResourceManager loaded.
	/// </summary>
	public class SpriteBehaviour : SystemBehaviour
	{
		private SpriteRenderer _spriteRenderer;

		protected SpriteRenderer spriteRenderer
		{
			get
			{
				if (_spriteRenderer == null)
				{
					_spriteRenderer = GetComponent<SpriteRenderer>();
				}
				return _spriteRenderer;
			}
		}

		public void CreateSprite(string spriteSheetFile, string spriteName)
		{
			UpdateSprite(GameSingleton<ResourceManager>.Instance.GetSprite(spriteSheetFile, spriteName));
		}

		public void UpdateSprite(Sprite sprite)
		{
			spriteRenderer.sprite = sprite;
		}

		public void SetColor(Color color)
		{
			spriteRenderer.color = color;
		}
	}
}

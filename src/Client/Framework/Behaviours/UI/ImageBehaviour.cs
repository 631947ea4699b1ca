using Client.Framework.Core;
using UnityEngine.UI;

namespace Client.Framework.Behaviours.UI
{
	/// <summary>
	/// The UI Image on its object, fed from the sprite sheets that ResourceManager loaded.
	/// </summary>
	public class ImageBehaviour : SystemBehaviour
	{
		private Image _image;

		private Image image
		{
			get
			{
				if (_image == null)
				{
					_image = GetComponent<Image>();
				}
				return _image;
			}
		}

		public void CreateImage(string spriteSheetFile, string spriteName)
		{
			image.sprite = GameSingleton<ResourceManager>.Instance.GetSprite(spriteSheetFile, spriteName);
		}
	}
}

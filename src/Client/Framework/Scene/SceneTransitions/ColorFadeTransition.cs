/*
 * Covers the screen with a flat color drawn in OnGUI; OnFadeOut raises its alpha from 0 to 1 and
 * OnFadeIn lowers it from 1 to 0, following elapsed time over target time.
 */
using UnityEngine;


namespace Client.Framework.Scene.SceneTransitions
{
	public class ColorFadeTransition : SceneTransition
	{
		private Texture2D colorTexture;
		public Vector3 FadeColor = Vector3.one;
		private float fadeAlpha;
		private bool once = false;
		
		private void Awake()
		{
			colorTexture = Texture2D.whiteTexture;
		}
		
		private void OnPostRender()
		{
			if(once)
				return;
			once = true;
		}
		
		private void OnGUI()
		{
			// FadeColor's x, y and z serve as red, green and blue, tinting the white texture.
			GUI.color = new Color(FadeColor.x, FadeColor.y, FadeColor.z, fadeAlpha);
			
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), colorTexture);
		}
		
		public override void OnFadeIn()
		{
			CurrentTime += Time.deltaTime;
			// Clamping makes CurrentTime exactly equal TargetTime, which ends IsFading; e.g. a
			// target of 0.25 s after 0.1 s gives a fade-in alpha of Lerp(1, 0, 0.4) = 0.6.
			if (TargetTime <= CurrentTime) {
				CurrentTime = TargetTime;
			}
			fadeAlpha = Mathf.Lerp(1.0f, 0.0f, CurrentTime / TargetTime);
		}
		
		public override void OnFadeOut()
		{
			CurrentTime += Time.deltaTime;
			if (TargetTime <= CurrentTime) {
				CurrentTime = TargetTime;
			}
			fadeAlpha = Mathf.Lerp(0.0f, 1.0f, CurrentTime / TargetTime);
		}
	}
}

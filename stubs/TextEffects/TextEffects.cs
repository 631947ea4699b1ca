// Stand-in for the vendor text effects (TypefaceAnimator, TextBlur): components that animate how a UI
// Text is drawn. Nothing is drawn here; TypefaceAnimator's progress runs from 0 to 1 when played.
using UnityEngine;

public class TypefaceAnimator : MonoBehaviour
{
	public float duration = 1f;
	public float progress { get; set; }

	public void Play()
	{
		progress = 0f;
		StartCoroutine(Run());
	}

	System.Collections.IEnumerator Run()
	{
		while (progress < 1f)
		{
			yield return null;
			progress = Mathf.Min(1f, progress + Time.deltaTime / duration);
		}
	}
}

public class TextBlur : MonoBehaviour
{
}

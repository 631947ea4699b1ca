using System;
using Client.Framework.Core;
using DG.Tweening;
using UnityEngine;

namespace Client.Framework.Behaviours.UI.Dialog
{
	/// <summary>
	/// A dialog that opens and closes with a short scale animation. Close calls back onClosed and
	/// Hide the callback it is given, each once, after the dialog has gone.
	/// </summary>
	public class AnimationDialog : SystemBehaviour
	{
		private const float AnimationTime = 0.15f;
		private static readonly Vector3 ClosedScale = new Vector3(0.8f, 0.8f, 1f);

		protected Action onClosed;
		private bool opened;
		private bool closing;

		/// <summary>
		/// A dialog that sets onClosed itself before calling Show(null) keeps it.
		/// </summary>
		public virtual void Show(Action onClosed = null)
		{
			if (onClosed != null)
			{
				this.onClosed = onClosed;
			}
			opened = true;
			closing = false;
			cachedGameObject.SetActive(true);
			cachedTransform.localScale = ClosedScale;
			cachedTransform.DOScale(Vector3.one, AnimationTime);
		}

		public void Close()
		{
			Action callback = onClosed;
			onClosed = null;
			Hide(callback);
		}

		public void Hide(Action onHidden = null)
		{
			if (!opened)
			{
				return;
			}
			opened = false;
			onClosed = null;
			closing = true;
			cachedTransform.DOScale(ClosedScale, AnimationTime).OnComplete(() =>
			{
				closing = false;
				cachedGameObject.SetActive(false);
				cachedTransform.localScale = Vector3.one;
				if (onHidden != null)
				{
					onHidden();
				}
			});
		}

		/// <summary>
		/// What the back key does to this dialog.
		/// </summary>
		public virtual void Cancel()
		{
			Close();
		}

		/// <summary>
		/// True from Show until Close or Hide; with closing, also while the close animation runs.
		/// </summary>
		public bool IsActive(bool closing = false)
		{
			return opened || (closing && this.closing);
		}
	}
}

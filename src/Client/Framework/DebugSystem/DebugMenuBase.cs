/*
 * Builds the panel at Start: a subclass overrides SetupDebugMenu and calls AddButton or
 * AddInputField, each making an entry under menuRoot with a child Text showing its label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.DebugSystem
{
	/// <summary>
	/// An in-game debug panel, built only in development builds: each entry is a button or an input
	/// field named after its label.
	/// </summary>
	public class DebugMenuBase : MonoBehaviour
	{
		[SerializeField] private RectTransform menuRoot;

		private void Start()
		{
			if (Debug.isDebugBuild)
			{
				SetupDebugMenu();
			}
		}

		protected virtual void SetupDebugMenu()
		{
		}

		protected void AddButton(string label, Action onClick)
		{
			var button = AddEntry(label).AddComponent<Button>();
			AddLabel(button.gameObject, label);
			button.onClick.AddListener(() => onClick());
		}

		protected void AddInputField(string label, Action<string> onInput)
		{
			var field = AddEntry(label).AddComponent<InputField>();
			AddLabel(field.gameObject, label);
			// onEndEdit fires when editing ends, so the handler gets the whole entered text once,
			// not each keystroke.
			field.onEndEdit.AddListener(value => onInput(value));
		}

		private GameObject AddEntry(string label)
		{
			var entry = new GameObject(label, typeof(RectTransform));
			// Passing false keeps the entry's local values instead of its world position, so it
			// lays out inside menuRoot.
			entry.transform.SetParent(menuRoot, false);
			return entry;
		}

		private static void AddLabel(GameObject entry, string label)
		{
			var text = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
			text.transform.SetParent(entry.transform, false);
			text.text = label;
		}
	}
}

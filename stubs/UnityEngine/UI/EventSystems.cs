// Stand-in for Unity's UnityEngine.EventSystems: EventTrigger with its entries, the pointer events and the
// handler interfaces. The host raises them on the object it taps (Headless.HostUI).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData { }

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		List<Entry> m_Delegates;
		public List<Entry> triggers
		{
			get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
			set { m_Delegates = value; }
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (var entry in triggers.ToArray())
				if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
		}

		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
	}
}

namespace Headless
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	/// <summary>The host's finger on the UI: a tap sends down, up and click to the object's handlers, as the event system would.</summary>
	public static class HostUI
	{
		/// <summary>Taps an active object; false when it has no handler to receive the tap.</summary>
		public static bool Tap(GameObject target)
		{
			if (target == null || !target.activeInHierarchy) return false;
			var data = new PointerEventData();
			var handlers = target.GetComponents<IEventSystemHandler>();
			foreach (var h in handlers) if (h is IPointerDownHandler d && ((Behaviour)h).isActiveAndEnabled) d.OnPointerDown(data);
			foreach (var h in handlers) if (h is IPointerUpHandler u && ((Behaviour)h).isActiveAndEnabled) u.OnPointerUp(data);
			foreach (var h in handlers) if (h is IPointerClickHandler c && ((Behaviour)h).isActiveAndEnabled) c.OnPointerClick(data);
			return handlers.Length > 0;
		}

		/// <summary>Types into the active InputField (the one tapped last, else the first) and ends the edit; false when none is open.</summary>
		public static bool Type(string text)
		{
			var field = InputField.s_Focused != null && InputField.s_Focused.isActiveAndEnabled ? InputField.s_Focused
				: System.Linq.Enumerable.FirstOrDefault(Object.FindObjectsOfType<InputField>(), f => f.isActiveAndEnabled);
			if (field == null) return false;
			field.text = text;
			field.onEndEdit.Invoke(field.text);
			return true;
		}
	}
}

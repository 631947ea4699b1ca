// Stand-in for Unity's UnityEngine.EventSystems: EventTrigger with its entries, the pointer events and the
// handler interfaces. The host raises them on the object it taps (Headless.HostUI).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class BaseEventData { }

	public enum PointerButton { Left, Right, Middle }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public GameObject pointerPress { get; set; }
		public PointerButton button { get; set; }
	}

	public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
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
			var data = new PointerEventData { pointerPress = target };
			var handlers = target.GetComponents<IEventSystemHandler>();
			foreach (var h in handlers) if (h is IPointerDownHandler d && ((Behaviour)h).isActiveAndEnabled) d.OnPointerDown(data);
			foreach (var h in handlers) if (h is IPointerUpHandler u && ((Behaviour)h).isActiveAndEnabled) u.OnPointerUp(data);
			foreach (var h in handlers) if (h is IPointerClickHandler c && ((Behaviour)h).isActiveAndEnabled) c.OnPointerClick(data);
			return handlers.Length > 0;
		}

		/// <summary>Types into the active InputField and ends the edit; false when none is open.</summary>
		public static bool Type(string text)
		{
			foreach (var go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				var field = go.GetComponents<InputField>();
				if (field.Length == 0 || !field[0].isActiveAndEnabled) continue;
				field[0].text = text;
				field[0].onEndEdit.Invoke(field[0].text);
				return true;
			}
			return false;
		}
	}
}

/*
 * Gives a MonoBehaviour a name-keyed event system: each event name maps to one DynamicUnityEvent
 * created with its first listener and removed with its last, and dispatching a name nobody listens
 * to does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PrineVikEventBehaviour : MonoBehaviour
{
	private Dictionary<string, DynamicUnityEvent> eventDictionary = new Dictionary<string, DynamicUnityEvent>();

	public void AddEventListener(string eventName, UnityAction<PrineVikEvent> listener)
	{
		DynamicUnityEvent d = null;
		if (eventDictionary.TryGetValue(eventName, out d))
		{
			d.AddEventListener(listener);
		}
		else
		{
			d = new DynamicUnityEvent();
			d.AddEventListener(listener);
			eventDictionary.Add(eventName, d);
		}
	}

	public void RemoveEventListener(string eventName, UnityAction<PrineVikEvent> listener)
	{
		DynamicUnityEvent d = null;
		if (eventDictionary.TryGetValue(eventName, out d))
		{
			int count = d.RemoveEventListener(listener);
			if (count == 0)
			{
				eventDictionary.Remove(eventName);
			}
		}
	}

	public void DispatchEvent(string eventName, object data)
	{
		DynamicUnityEvent d = null;
		if (eventDictionary.TryGetValue(eventName, out d))
		{
			// A new event object is built for each dispatch, with this behaviour as currentTarget.
			d.Invoke(new PrineVikEvent(eventName, this, data));
		}
	}

	public void DispatchEvent(string eventName)
	{
		DispatchEvent(eventName, null);
	}
}

/*
 * Defines the event object handed to listeners, a set of event-name constants, and a UnityEvent
 * subclass that counts its runtime listeners so PrineVikEventBehaviour can drop an event name once
 * nothing listens.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

public class PrineVikEvent
{
    public string name;
    public PrineVikEventBehaviour currentTarget;
    public object data;

    public PrineVikEvent(string _name, PrineVikEventBehaviour _currentTarget, object _data)
    {
        this.name = _name;
        this.currentTarget = _currentTarget;
        this.data = _data;
    }

    public static readonly string FIND = "findEvent";
    public static readonly string LOST = "lostEvent";
    public static readonly string COMPLETE = "completeEvent";
    public static readonly string ERROR = "errorEvent";
    public static readonly string PROGRESS = "progressEvent";
    public static readonly string START = "startEvent";
    public static readonly string END = "endEvent";
    public static readonly string READY = "readyEvent";
    public static readonly string CHANGE = "changeEvent";
}

[System.Serializable]
public class DynamicUnityEvent : UnityEvent<PrineVikEvent>
{
    /// <summary>
    /// Mirrors AddListener calls so RemoveEventListener can return a remaining count; a listener
    /// added twice is stored twice, and RemoveAll drops every copy.
    /// </summary>
    List<UnityAction<PrineVikEvent>> listeners = new List<UnityAction<PrineVikEvent>>();
    public void AddEventListener(UnityAction<PrineVikEvent> listener)
    {
        AddListener(listener);
        listeners.Add(listener);
    }

    public int RemoveEventListener(UnityAction<PrineVikEvent> listener)
    {
        RemoveListener(listener);
        listeners.RemoveAll(l => l == listener);
        return listeners.Count;
    }
}

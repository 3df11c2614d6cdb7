using System;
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
    int count = 0;
    public void AddEventListener(UnityAction<PrineVikEvent> listener)
    {
        AddListener(listener);
        count++;
    }

    public int RemoveEventListener(UnityAction<PrineVikEvent> listener)
    {
        RemoveListener(listener);
        count--;
        return count;
    }
}

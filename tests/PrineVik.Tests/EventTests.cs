using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventTests : Scene
{
	[Fact]
	public void ListenersGetTheEventUntilRemoved()
	{
		PrineVikEventBehaviour source = new GameObject("source").AddComponent<PrineVikEventBehaviour>();
		List<PrineVikEvent> first = new List<PrineVikEvent>(), second = new List<PrineVikEvent>();
		UnityEngine.Events.UnityAction<PrineVikEvent> listener = first.Add;
		source.AddEventListener(PrineVikEvent.COMPLETE, listener);
		source.AddEventListener(PrineVikEvent.COMPLETE, second.Add);

		source.DispatchEvent(PrineVikEvent.COMPLETE, 42);
		source.DispatchEvent(PrineVikEvent.ERROR, 1);
		source.RemoveEventListener(PrineVikEvent.COMPLETE, listener);
		source.RemoveEventListener(PrineVikEvent.COMPLETE, listener);
		source.DispatchEvent(PrineVikEvent.COMPLETE);

		PrineVikEvent evt = Assert.Single(first);
		Assert.Equal(("completeEvent", (object)source, (object)42), (evt.name, (object)evt.currentTarget, evt.data));
		Assert.Equal(2, second.Count);
		Assert.Null(second[1].data);
	}

	[Fact]
	public void RemovingTheLastListenerDropsTheEvent()
	{
		PrineVikEventBehaviour source = new GameObject("source").AddComponent<PrineVikEventBehaviour>();
		List<PrineVikEvent> got = new List<PrineVikEvent>();
		UnityEngine.Events.UnityAction<PrineVikEvent> listener = got.Add;
		source.AddEventListener(PrineVikEvent.FIND, listener);
		source.RemoveEventListener(PrineVikEvent.FIND, listener);
		source.AddEventListener(PrineVikEvent.FIND, listener);

		source.DispatchEvent(PrineVikEvent.FIND);

		Assert.Single(got);
	}
}

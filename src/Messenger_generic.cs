/*
 * One-argument variant of the message bus over the same shared table, so all handlers of a message
 * type must share this signature.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger<T>
{
	private static Dictionary<GameMessageType, Delegate> eventTable = MessengerInternal.eventTable;

	public static void addListener(GameMessageType messageType, OnMessageDelegate<T> handler)
	{
		MessengerInternal.onAddListener(messageType, handler);
		// Combining onto the null entry just yields the handler, so the first listener needs no
		// special case; a key holding another signature makes the explicit cast throw.
		eventTable[messageType] = (OnMessageDelegate<T>)eventTable[messageType] + handler;
	}

	public static void removeListener(GameMessageType messageType, OnMessageDelegate<T> handler)
	{
		if (eventTable.ContainsKey(messageType))
		{
			eventTable[messageType] = (OnMessageDelegate<T>)eventTable[messageType] - handler;
			MessengerInternal.onRemoveListener(messageType);
		}
	}

	public static void postMessage(GameMessageType messageType, T arg1)
	{
        Delegate d;
        if (eventTable.TryGetValue(messageType, out d))
        {			
            // A key registered with a different signature gives null here, so the post is silently
            // skipped.
            OnMessageDelegate<T> callback = d as OnMessageDelegate<T>;

			if (callback != null)
            { 
				callback(arg1);
			}
		}
	}
}

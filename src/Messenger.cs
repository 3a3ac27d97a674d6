/*
 * No-argument face of a message bus sharing one delegate table, keyed by message type, with
 * Messenger<T> and Messenger<T, U>. Adding creates the key and combines the handler, removing
 * drops the key once its last handler is gone, and posting invokes any handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger
{
	private static Dictionary<GameMessageType, Delegate> eventTable = MessengerInternal.eventTable;

	public static void addListener(GameMessageType messageType, OnMessageDelegate handler)
	{
		MessengerInternal.onAddListener(messageType, handler);
		eventTable[messageType] = (OnMessageDelegate)eventTable[messageType] + handler; 
	}

	public static void removeListener(GameMessageType messageType, OnMessageDelegate handler)
	{
		if (eventTable.ContainsKey(messageType))
		{
			eventTable[messageType] = (OnMessageDelegate)eventTable[messageType] - handler;
			MessengerInternal.onRemoveListener(messageType);
		}
	}

	public static void postMessage(GameMessageType messageType)
	{
        Delegate d;
        if (eventTable.TryGetValue(messageType, out d))
        {			
            // The as-cast gives null when the key holds a delegate of another signature, so that
            // post invokes nothing.
            OnMessageDelegate callback = d as OnMessageDelegate;

			if (callback != null)
            { 
				callback();
			}
		}
	}
}

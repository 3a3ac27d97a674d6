/*
 * Two-argument variant of the message bus over the same shared table, so every handler of a
 * message type must take these two arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Messenger<T, U>
{
	private static Dictionary<GameMessageType, Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void addListener(GameMessageType messageType, OnMessageDelegate<T, U> handler)
	{
		MessengerInternal.onAddListener(messageType, handler);
		// The explicit cast throws InvalidCastException if the key already holds handlers of
		// another signature.
		eventTable[messageType] = (OnMessageDelegate<T, U>)eventTable[messageType] + handler;
	}
	
	public static void removeListener(GameMessageType messageType, OnMessageDelegate<T, U> handler)
	{
		if (eventTable.ContainsKey(messageType))
		{
			// Removing the last handler leaves null, which onRemoveListener turns into removal of
			// the key.
			eventTable[messageType] = (OnMessageDelegate<T, U>)eventTable[messageType] - handler;
			MessengerInternal.onRemoveListener(messageType);
		}
	}
	
	public static void postMessage(GameMessageType messageType, T arg1, U arg2)
	{
        Delegate d;
        if (eventTable.TryGetValue(messageType, out d))
        {			
            OnMessageDelegate<T, U> callback = d as OnMessageDelegate<T, U>;

			if (callback != null)
            { 
				callback(arg1, arg2);
			}
		}
	}
}

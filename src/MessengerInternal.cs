/*
 * Owns the shared message table: a new message type gets a null entry so handlers can be combined
 * onto it, and an entry whose delegate becomes null is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class MessengerInternal
{
	public static Dictionary<GameMessageType, Delegate> eventTable = new Dictionary<GameMessageType, Delegate>();

	public static void onAddListener(GameMessageType messageType, Delegate listenerBeingAdded)
	{
		if (!eventTable.ContainsKey(messageType))
		{
			eventTable.Add(messageType, null);
		}
	}

	public static void onRemoveListener(GameMessageType messageType)
	{
		// Callers check the key first; the indexer throws KeyNotFoundException otherwise.
		if (eventTable[messageType] == null)
		{
			eventTable.Remove(messageType);
		}
	}
}

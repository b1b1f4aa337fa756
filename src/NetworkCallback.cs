/*
 * Two delegate types: one receives a WWW request; the generic one receives an object, its
 * ServerPacket and a JSON string.
 */
using UnityEngine;

public delegate void NetworkCallback(WWW www);

public delegate void NetworkCallback<T>(T obj, ServerPacket<T> response, string json);

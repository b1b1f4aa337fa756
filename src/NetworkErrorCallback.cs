/*
 * Delegate type taking a Unity WWW request, with the same signature as NetworkCallback.
 */
using UnityEngine;

public delegate void NetworkErrorCallback(WWW www);

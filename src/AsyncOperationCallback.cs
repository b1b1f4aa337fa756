/*
 * Delegate type for handlers that are given a Unity AsyncOperation when invoked.
 */
using UnityEngine;

public delegate void AsyncOperationCallback(AsyncOperation async);

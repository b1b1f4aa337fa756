using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using LitJson;

/// <summary>
/// The race room's connection to the game server: TCP to socketHost:socketPort of
/// Resources/settings.json, text lines "COMMAND " + JSON both ways. A background thread reads the
/// incoming lines and hands the JSON part of each to the callback set for its command, on that
/// thread (the callers only set fields). openSocket connects in the background and reports on the
/// main thread. Made on the first getInstance call, so it is never null.
/// </summary>
public class socket {

	private static socket instance = null;

	/// <summary>
	/// Seconds openSocket waits for the server before it reports failure.
	/// </summary>
	private const double CONNECT_TIMEOUT = 10;

	private readonly object sync = new object();
	private readonly Dictionary<string, socketCallback> callbacks = new Dictionary<string, socketCallback>();
	/// <summary>
	/// The open connection (null when closed) and the one being opened (null when none).
	/// </summary>
	private TcpClient client = null;
	private TcpClient pending = null;
	private StreamWriter writer = null;
	private Runner runner = null;

	/// <summary>
	/// The hidden object's behaviour that runs openSocket's wait.
	/// </summary>
	private class Runner : MonoBehaviour {
	}

	private socket() {
	}

	public static socket getInstance() {
		if (instance == null) {
			instance = new socket();
		}
		return instance;
	}

	private Runner getRunner() {
		// The object may have been destroyed (a test resets the engine): make it again.
		if (runner == null) {
			GameObject go = new GameObject("socket");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<Runner>();
		}
		return runner;
	}

	/// <summary>
	/// The callback for an incoming command (one per command: a later one replaces it).
	/// </summary>
	public void setCallback(string eventName, socketCallback cb) {
		lock (sync) {
			callbacks[eventName] = cb;
		}
	}

	public void clearCallbacks() {
		lock (sync) {
			callbacks.Clear();
		}
	}

	/// <summary>
	/// Connects, closing any earlier connection first. onOpen(true) once connected, onOpen(false)
	/// when the server cannot be reached; on the main thread. A closingSocket before the answer
	/// drops the attempt without calling onOpen.
	/// </summary>
	public void openSocket(Action<bool> onOpen) {
		closingSocket();
		TextAsset settingsFile = Resources.Load("settings") as TextAsset;
		JsonData settings = JsonMapper.ToObject(settingsFile.text);
		string host = (string)settings["socketHost"];
		int port = (int)settings["socketPort"];
		TcpClient c = new TcpClient();
		c.NoDelay = true;
		lock (sync) {
			pending = c;
		}
		Task connect = c.ConnectAsync(host, port);
		getRunner().StartCoroutine(waitOpen(c, connect, host + ":" + port, onOpen));
	}

	private IEnumerator waitOpen(TcpClient c, Task connect, string address, Action<bool> onOpen) {
		System.Diagnostics.Stopwatch waited = System.Diagnostics.Stopwatch.StartNew();
		while (!connect.IsCompleted && waited.Elapsed.TotalSeconds < CONNECT_TIMEOUT) {
			yield return null;
		}
		bool ready = connect.IsCompleted && !connect.IsFaulted && !connect.IsCanceled && c.Connected;
		bool dropped;
		lock (sync) {
			// closingSocket (or another openSocket) came first.
			dropped = pending != c;
			if (!dropped) {
				pending = null;
				if (ready) {
					client = c;
					writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false));
					writer.NewLine = "\n";
					writer.AutoFlush = true;
				}
			}
		}
		if (dropped) {
			c.Close();
		} else if (ready) {
			Thread reader = new Thread(delegate() { read(c); });
			reader.IsBackground = true;
			reader.Name = "socket reader";
			reader.Start();
		} else {
			c.Close();
			string why = connect.IsCompleted ? (connect.Exception != null ? connect.Exception.GetBaseException().Message : "refused") : "timed out";
			Debug.LogWarning("socket: cannot connect to " + address + " (" + why + ")");
		}
		if (!dropped && onOpen != null) {
			onOpen(ready);
		}
	}

	/// <summary>
	/// The reader thread of connection c: one line at a time until the connection ends.
	/// </summary>
	private void read(TcpClient c) {
		try {
			StreamReader lines = new StreamReader(c.GetStream(), new UTF8Encoding(false));
			string line;
			while ((line = lines.ReadLine()) != null) {
				dispatch(line);
			}
		} catch (Exception e) {
			lock (sync) {
				if (client == c) {
					Debug.LogWarning("socket: read failed: " + e.Message);
				}
			}
		}
		lock (sync) {
			// Ended by the server (closingSocket has already let go of c otherwise).
			if (client == c) {
				Debug.LogWarning("socket: connection closed by the server");
				client = null;
				writer = null;
				c.Close();
			}
		}
	}

	private void dispatch(string line) {
		line = line.TrimEnd('\r');
		if (line.Length == 0) {
			return;
		}
		int space = line.IndexOf(' ');
		string command = space < 0 ? line : line.Substring(0, space);
		string json = space < 0 ? string.Empty : line.Substring(space + 1);
		socketCallback cb;
		lock (sync) {
			callbacks.TryGetValue(command, out cb);
		}
		if (cb == null) {
			if (Client.debug) {
				Debug.Log("socket: no callback for " + line);
			}
			return;
		}
		try {
			cb(json);
		} catch (Exception e) {
			Debug.LogWarning("socket: callback " + command + " failed: " + e);
		}
	}

	/// <summary>
	/// Sends one line ("COMMAND " + JSON); dropped, with a warning, when not connected.
	/// </summary>
	public void writeSocket(string line) {
		lock (sync) {
			if (writer == null) {
				Debug.LogWarning("socket: not connected, not sent: " + line);
				return;
			}
			try {
				writer.WriteLine(line);
			} catch (Exception e) {
				Debug.LogWarning("socket: write failed: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Closes the connection (and drops an open in progress). The callbacks stay set.
	/// </summary>
	public void closingSocket() {
		TcpClient open;
		TcpClient opening;
		lock (sync) {
			open = client;
			opening = pending;
			client = null;
			pending = null;
			writer = null;
		}
		if (open != null) {
			open.Close();
		}
		if (opening != null) {
			opening.Close();
		}
	}
}

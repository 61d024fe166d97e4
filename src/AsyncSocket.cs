/*
 * Sends one string over TCP using only asynchronous calls, with each step started from the
 * previous step's callback. The constructor starts a DNS lookup. The lookup callback stores the
 * addresses, signals the wait handle and calls Connect. The connect callback then writes the
 * stored string, so one construction drives the whole chain of lookup, connect and send. Errors
 * inside the three callbacks are logged, and that ends the chain.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class AsyncSocket
{
	private IPAddress[] addresses;
	private int _port;
	private WaitHandle _addressesSet;
	private TcpClient _tcpClient;
	private int _failedConnectionCount;
	private string _dataToSend;

	/// <summary>
	/// With a negative port it logs and returns before creating the client or the wait handle, so
	/// no lookup starts and _tcpClient stays null.
	/// </summary>
	public AsyncSocket(string hostName, int port, string dataToSend)
	{
		this._dataToSend = dataToSend;
		if (port < 0)
		{
			Debug.LogError("**^^^^^ bad port!");
			return;
		}
		this._port = port;
		this._tcpClient = new TcpClient();
		// Starts unsignaled, so Connect blocks until the lookup callback sets it.
		this._addressesSet = new AutoResetEvent(false);
		Dns.BeginGetHostAddresses(hostName, new AsyncCallback(this.GetHostAddressesCallback), null);
		return;
	}

	/// <summary>
	/// The event is an auto-reset one, so each Set lets exactly one WaitOne through; the lookup
	/// callback sets it and then calls this method, which takes that signal.
	/// </summary>
	public void Connect()
	{
		if (this._addressesSet != null)
		{
			this._addressesSet.WaitOne();
		}
		this._tcpClient.BeginConnect(this.addresses, this._port, new AsyncCallback(this.ConnectCallback), null);
		return;
	}

	/// <summary>
	/// Encodes data as UTF-8 and starts an asynchronous write; GetStream needs a connected client,
	/// and within this class this method is called only from ConnectCallback after EndConnect
	/// succeeds.
	/// </summary>
	public void Write(string data)
	{
		Debug.Log("**^^^^^ sending analytics");
		var bytes = Encoding.UTF8.GetBytes(data);
		var stream = this._tcpClient.GetStream();
		stream.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(this.WriteCallback), null);
		return;
	}

	private void WriteCallback(IAsyncResult result)
	{
		try
		{
			var stream = this._tcpClient.GetStream();
			stream.EndWrite(result);
		}catch(Exception ex)
		{
			Debug.Log("**^^^^^ analytics sending failed. Error: " + ex.Message);
		}
		return;
	}

	private void ConnectCallback(IAsyncResult result)
	{
		try
		{
			// EndConnect rethrows any connection error, so the catch skips the write.
			this._tcpClient.EndConnect(result);
			this.Write(this._dataToSend);
		}catch(Exception ex)
		{
			Debug.Log("**^^^^^ analytics connecting failed. Error: " + ex.Message);
			return;
		}
		return;
	}

	private void GetHostAddressesCallback(IAsyncResult result)
	{
		try
		{
			this.addresses = Dns.EndGetHostAddresses(result);
		}catch(Exception ex)
		{
			// On failure the event is never set, so any Connect call made afterwards would block.
			Debug.Log("**^^^^^ analytics host lookup failed. Error: " + ex.Message);
			return;
		}
		((EventWaitHandle)this._addressesSet).Set();
		// Connect waits on the event set just above, so the Set must come first or this callback
		// thread would block forever.
		this.Connect();
		return;
	}
}

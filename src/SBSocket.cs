/*
 * Blocking TCP client for text. init stores the host and port, and reset opens the connection and
 * wraps its stream in a writer and a reader. socketReady gates writeData, readData and
 * closeSocket, so they do nothing before a successful reset or after close. Connection errors in
 * reset are logged and leave socketReady unchanged.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

public class SBSocket
{
	public bool socketReady;
	private TcpClient _socket;
	private NetworkStream _stream;
	private StreamWriter _writer;
	private StreamReader _reader;
	private string _hostURL;
	private int _port;

	public SBSocket()
	{
		return;
	}

	public void init(string hostURL, int port)
	{
		this._hostURL = hostURL;
		this._port = port;
		return;
	}

	public void reset()
	{
		try
		{
			this._socket = new TcpClient(this._hostURL, this._port);
			// Both timeouts are in milliseconds; 0 waits without a limit.
			this._socket.SendTimeout = 0;
			this._socket.ReceiveTimeout = 0;
			this._stream = this._socket.GetStream();
			this._writer = new StreamWriter(this._stream);
			this._reader = new StreamReader(this._stream);
			this.socketReady = true;
		}
		catch (Exception e)
		{
			Debug.Log("Socket error: " + e);
		}
		return;
	}

	public void writeData(string data)
	{
		if (!this.socketReady)
		{
			return;
		}
		// No newline is added, so the caller supplies any line ending; Flush is needed because
		// StreamWriter buffers.
		this._writer.Write(data); 
		this._writer.Flush();
		return;
	}

	public string readData()
	{
		if (!this.socketReady)
		{
			return string.Empty;
		}
		// With no waiting bytes it returns "" at once; once bytes are waiting, ReadLine blocks
		// until a full line or the end of the stream.
		if (this._stream.DataAvailable)
		{
			return this._reader.ReadLine();
		}
		return "";
	}

	public void closeSocket()
	{
		if (!this.socketReady)
		{
			return;
		}
		// Closing the writer and reader also closes the shared network stream.
		this._writer.Close();
		this._reader.Close();
		this._socket.Close();
		this.socketReady = false;
		return;
	}
}

// Stand-in of the game's analytics collector: takes the lines that AsyncSocket writes to a TCP port.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

internal sealed class AnalyticsSink
{
	private readonly TcpListener _listener;
	private readonly List<string> _lines = new List<string>();

	public AnalyticsSink(int port)
	{
		_listener = new TcpListener(IPAddress.Loopback, port);
	}

	public int Port
	{
		get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
	}

	public List<string> Lines
	{
		get
		{
			lock (_lines)
			{
				return new List<string>(_lines);
			}
		}
	}

	public void Start()
	{
		_listener.Start();
		Task.Run(AcceptLoop);
	}

	public void Stop()
	{
		_listener.Stop();
	}

	private async Task AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await _listener.AcceptTcpClientAsync();
			}
			catch (SocketException)
			{
				return;
			}
			catch (System.ObjectDisposedException)
			{
				return;
			}
			_ = Task.Run(() => Read(client));
		}
	}

	// The game never closes its socket, so each line is taken as soon as it arrives.
	private async Task Read(TcpClient client)
	{
		using (client)
		using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
		{
			try
			{
				string line;
				while ((line = await reader.ReadLineAsync()) != null)
				{
					lock (_lines)
					{
						_lines.Add(line);
					}
				}
			}
			catch (IOException)
			{
			}
		}
	}
}

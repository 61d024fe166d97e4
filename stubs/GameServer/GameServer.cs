// Stand-in of the game's server: an HttpListener on 127.0.0.1 that answers the gateway commands
// from an in-memory store, serves assetBundles/<platform>/<Name>.unity3d as a zip of
// src/AssetBundles/<Name>/, and takes the analytics socket's lines on a second port.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
	public const int DefaultHttpPort = 18080;
	public const int DefaultAnalyticsPort = 18081;

	private readonly HttpListener _http = new HttpListener();
	private readonly AnalyticsSink _analytics;
	private readonly Gateway _gateway = new Gateway();
	private readonly string _bundlesRoot;

	/// <summary>
	/// Port 0 picks a free port; HttpPort and AnalyticsPort tell which.
	/// </summary>
	public GameServer(int httpPort = DefaultHttpPort, int analyticsPort = DefaultAnalyticsPort)
	{
		HttpPort = httpPort == 0 ? FreePort() : httpPort;
		_http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
		_analytics = new AnalyticsSink(analyticsPort);
		_bundlesRoot = FindBundlesRoot();
	}

	public int HttpPort { get; }

	public int AnalyticsPort
	{
		get { return _analytics.Port; }
	}

	/// <summary>
	/// The conf file's values for this server: ServerGateway, AssetURL, AnalyticsURL.
	/// </summary>
	public string GatewayURL
	{
		get { return "http://127.0.0.1:" + HttpPort + "/gateway"; }
	}

	public string AssetURL
	{
		get { return "http://127.0.0.1:" + HttpPort + "/"; }
	}

	public string AnalyticsURL
	{
		get { return "127.0.0.1:" + AnalyticsPort; }
	}

	/// <summary>
	/// Version handed out in "aV"; the game then asks for &lt;Name&gt;&lt;version&gt;.unity3d.
	/// </summary>
	public string AssetVersion
	{
		get { return _gateway.assetVersion; }
		set { _gateway.assetVersion = value; }
	}

	/// <summary>
	/// Every line received on the analytics port so far (a record is seven lines).
	/// </summary>
	public IReadOnlyList<string> AnalyticsLines
	{
		get { return _analytics.Lines; }
	}

	/// <summary>
	/// Every log entry received in the "me" batches so far (one line each).
	/// </summary>
	public IReadOnlyList<string> MetricsLines
	{
		get { return _gateway.MetricsLines; }
	}

	/// <summary>
	/// For tests, as if done elsewhere: the player with this alias gets a linked social account
	/// (network null: none) and star gifts to share, handed over at that player's next login.
	/// </summary>
	public void Seed(string alias, string network, string socialId, int starGifts = 0)
	{
		_gateway.Seed(alias, network, socialId, starGifts);
	}

	/// <summary>
	/// For tests, as if a day had passed since each player's last login: the next login is the
	/// first of a day again.
	/// </summary>
	public void PassADay()
	{
		_gateway.PassADay();
	}

	public void Start()
	{
		_analytics.Start();
		_http.Start();
		Task.Run(ServeLoop);
	}

	public void Stop()
	{
		if (_http.IsListening)
		{
			_http.Stop();
		}
		_analytics.Stop();
	}

	public void Dispose()
	{
		Stop();
		_http.Close();
	}

	private async Task ServeLoop()
	{
		while (_http.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await _http.GetContextAsync();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
			{
				return;
			}
			_ = Task.Run(() => Serve(context));
		}
	}

	private void Serve(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string path = context.Request.Url.AbsolutePath;
			byte[] body;
			if (path.StartsWith("/assetBundles/", StringComparison.Ordinal))
			{
				body = BundleZip(Path.GetFileName(path));
				response.ContentType = "application/octet-stream";
			}
			else if (context.Request.HttpMethod == "POST")
			{
				string form;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					form = reader.ReadToEnd();
				}
				body = Encoding.UTF8.GetBytes(_gateway.Answer(ParseForm(form)));
				response.ContentType = "text/plain; charset=utf-8";
			}
			else
			{
				body = null;
			}
			if (body == null)
			{
				response.StatusCode = 404;
			}
			else
			{
				response.ContentLength64 = body.Length;
				response.OutputStream.Write(body, 0, body.Length);
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("GameServer: " + e);
			response.StatusCode = 500;
		}
		finally
		{
			try
			{
				response.Close();
			}
			catch (HttpListenerException)
			{
			}
		}
	}

	private static Dictionary<string, string> ParseForm(string form)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? "" : pair.Substring(eq + 1);
			fields[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
		return fields;
	}

	/// <summary>
	/// "CSVCharts1.unity3d" (name plus the handed-out version) or "CSVCharts.unity3d" is the
	/// folder CSVCharts zipped; null for an unknown bundle.
	/// </summary>
	private byte[] BundleZip(string fileName)
	{
		if (_bundlesRoot == null || !fileName.EndsWith(".unity3d", StringComparison.Ordinal))
		{
			return null;
		}
		string requested = fileName.Substring(0, fileName.Length - ".unity3d".Length);
		foreach (string folder in Directory.GetDirectories(_bundlesRoot))
		{
			string name = Path.GetFileName(folder);
			if (requested != name && requested != name + _gateway.assetVersion)
			{
				continue;
			}
			using (MemoryStream zip = new MemoryStream())
			{
				using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				{
					foreach (string file in Directory.GetFiles(folder))
					{
						archive.CreateEntryFromFile(file, Path.GetFileName(file));
					}
				}
				return zip.ToArray();
			}
		}
		return null;
	}

	private static string FindBundlesRoot()
	{
		string beside = Path.Combine(AppContext.BaseDirectory, "AssetBundles");
		if (Directory.Exists(beside))
		{
			return beside;
		}
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "AssetBundles");
				if (Directory.Exists(candidate))
				{
					return candidate;
				}
			}
		}
		return null;
	}

	private static int FreePort()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}
}

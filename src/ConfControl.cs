/*
 * Holds game configuration as static values with built-in defaults and overwrites some of them by
 * parsing the assigned TextAsset as key=value lines when the singleton initialises. Several values
 * can also be changed at run time through setters, but gateway, asset, environment and app version
 * can only come from the file.
 */
using UnityEngine;
using System;

public class ConfControl : MonoSingletonNoCreate<ConfControl> {
	
	public TextAsset confFile;
	
	// property declarations
	private static string _gatewayURL = "";
	private static string _assetURL = "";
	private static string _environment = "dev";
	private static string _appUpdateURL = "";
	private static string _newsURL = "http://www.game-site.example/";
	private static string _feedbackURL = "http://www.game-site.example/";
	private static string _supportURL = "http://www.game-site.example/";
	private static string _analyticsURL = "analytics.game-site.example:5055";
	private static int _networkIteration = 180;
	private static int _diskIteration = 60;
	private static int _metricsAnalyticsIteration = 240;
	private static string _appVersion = "0";
	private static string _newsVersion = "0";
	
	// public property getters and setters
	public static string gatewayURL
	{
		get { return _gatewayURL; }
		
	}
	
	public static string assetURL
	{
		get { return _assetURL; }
		
	}
	
	public static string environment
	{
		get { return _environment; }
	}
	
	public static string AppUpdateURL
	{
		get { return _appUpdateURL; }
		set { _appUpdateURL = value; }
	}
	
	public static string NewsURL
	{
		get { return _newsURL; }
		set { _newsURL = value; }
	}
	
	public static string FeedbackURL
	{
		get { return _feedbackURL; }
		set { _feedbackURL = value; }
	}
	
	public static string SupportURL
	{
		get { return _supportURL; }
		set { _supportURL = value; }
	}
	
	public static string AnalyticsURL
	{
		get { return _analyticsURL; }
		set { _analyticsURL = value; }
	}
	
	public static int networkIteration
	{
		get { return _networkIteration; }
		set { _networkIteration = value; }
	}
	
	public static int diskIteration
	{
		get { return _diskIteration; }
		set { _diskIteration = value; }
	}
	
	public static int metricsAnalyticsIteration
	{
		get { return _metricsAnalyticsIteration; }
		set { _metricsAnalyticsIteration = value; }
	}
	
	public static string appVersion
	{
		get { return _appVersion; }
	}
	
	public static string newsVersion
	{
		get { return _newsVersion; }
		set { _newsVersion = value; }
	}
	

	
	// for initialization other than a constructor
	public override void InitFromSingleton(){
		loadConfFile();
	}
	
	/// <summary>
	/// Lines are split on CRLF or LF, with CRLF listed first so no stray carriage return is left on
	/// a value, and lines without '=' are skipped. Keys must match exactly, including case and
	/// spaces, and unknown keys are ignored. Only the text between the first and second '=' is
	/// kept, so 'Version=1=2' sets 1. Keys missing from the file keep their earlier values.
	/// </summary>
	public void loadConfFile()
	{
		string confString = confFile.text.ToString();
		string[] confLine = confString.Split(new string[] {"\r\n", "\n"},StringSplitOptions.None);
		
		foreach(string line in confLine)
		{
			if( line.Contains("=") )
			{
				string[] con = line.Split('=');
				switch( con[0].ToString() )
				{
				case "ServerGateway":
					_gatewayURL = con[1].ToString();
					break;
				case "AssetURL":
					_assetURL = con[1].ToString();
					break;
				case "AnalyticsURL":
					_analyticsURL = con[1].ToString();
					break;
				case "Environment":
					_environment = con[1].ToString();
					break;
				case "SaveToNetworkIteration":
					// int.Parse throws on a non-numeric value, which stops the loop and leaves
					// later lines unread.
					_networkIteration = int.Parse(con[1].ToString());
					break;
				case "SaveToDiskIteration":
					_diskIteration = int.Parse(con[1].ToString());
					break;
				case "SaveMetricsAnalyticsIteration":
					_metricsAnalyticsIteration = int.Parse(con[1].ToString());
					break;
				case "Version":
					_appVersion = con[1].ToString();
					break;
				}
			}
			
		}
	}
}

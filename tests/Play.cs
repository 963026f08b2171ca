using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the scenes as the host builds them, on simulated frames, against the account service started here.
public static class Play
{
	/// <summary>
	/// Thirty frames a second, as in the example host.
	/// </summary>
	public const float Frame = 1f / 30;
	/// <summary>
	/// Picked once per run; the static constructor starts the account service on it.
	/// </summary>
	public static readonly string Api = "http://127.0.0.1:" + FreePort();

	static Play()
	{
		// Socket reads complete on the thread pool: no waiting for it to grow while simulated time runs on.
		ThreadPool.SetMinThreads(64, 64);
		AccountServer.Start(new Uri(Api).Port);
		Scenes.Register(Api);
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static void Load(int scene)
	{
		SceneManager.LoadScene(scene);
		// Two frames let the new scene set itself up before a test reads it.
		Step(2 * Frame);
	}

	// Frames of simulated time, with a little real time for the sockets.
	public static void Step(float seconds)
	{
		// Whole frames run until t reaches seconds, so Step(Frame) is one frame and Step(0) none.
		for (float t = 0; t < seconds; t += Frame)
		{
			Engine.Frame(Frame);
			// Real time for socket threads to deliver what the frames wait on.
			Thread.Sleep(1);
		}
	}

	public static void Until(Func<bool> done)
	{
		// Gives up after 3000 frames, 100 simulated seconds.
		for (int i = 0; i < 3000 && !done(); i++)
			Step(Frame);
		Assert.True(done());
	}

	public static void Click(string name) { Scenes.Command("click " + name); }
	public static void Type(string name, object text) { Scenes.Command("type " + name + " " + text); }
	public static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
	/// <summary>
	/// Null when no object has that name.
	/// </summary>
	public static string Text(string name) { return GameObject.Find(name)?.GetComponent<Text>().text; }
	public static bool Clickable(string name) { return Find<Button>(name).interactable; }
	public static bool Shown(string name) { return GameObject.Find(name) != null; }

	public static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			action();
		}
		finally
		{
			// The console is restored even when the action throws.
			Console.SetOut(console);
		}
		return output.ToString();
	}
}

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// The host: plays Unity's part. It builds the scenes, runs about 30 frames a second and reads commands from stdin between frames.
public static class Program
{
	public static void Main(string[] args)
	{
		string device = Option(args, "--device", "device1");
		SystemInfo.deviceUniqueIdentifier = device;
		Application.persistentDataPath = Option(args, "--data", Path.Combine(Path.GetTempPath(), "ludo-" + device));
		Scenes.Register(Option(args, "--api", "http://127.0.0.1:8080"));
		SceneManager.LoadScene(0);

		// Commands are read on their own thread, so frames keep running while stdin blocks.
		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				commands.Add(line);
			}
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, resume = 0;
		// After stdin closes, frames still run until a pending wait has ended.
		while (!commands.IsCompleted || clock.Elapsed.TotalSeconds < resume)
		{
			Thread.Sleep(33);
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)(now - last));
			last = now;
			string command;
			// While a wait runs, no command is taken, but frames go on.
			if (now >= resume && commands.TryTake(out command))
			{
				Console.WriteLine("> " + command);
				try
				{
					if (command.StartsWith("wait "))
					{
						// "wait 1.5" resumes 1.5 seconds later; the invariant culture makes the
						// decimal point a dot.
						resume = now + double.Parse(command.Substring(5), CultureInfo.InvariantCulture);
					}
					else
					{
						Scenes.Command(command);
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
		}
	}

	static string Option(string[] args, string name, string fallback)
	{
		int i = Array.IndexOf(args, name);
		// A name given as the last argument has no value, so the fallback is used.
		return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
	}
}

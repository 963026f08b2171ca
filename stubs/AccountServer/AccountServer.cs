// Stand-in for the game's account web service (login, detail, coins, gems): in memory, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public static class AccountServer
{
	public const int StartCoins = 1000;
	public const int StartGems = 10;

	class Account
	{
		public int id, coins, gems;
		public string token;
	}

	static readonly Dictionary<string, Account> byDevice = new Dictionary<string, Account>();
	static readonly List<Account> accounts = new List<Account>();

	public static void Main(string[] args)
	{
		int i = Array.IndexOf(args, "--port");
		int port = i >= 0 ? int.Parse(args[i + 1]) : 8080;
		Start(port);
		Console.WriteLine("Account service on http://127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				JsonObject answer;
				try
				{
					answer = Answer(context.Request.Url.AbsolutePath, JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()));
				}
				catch (Exception e)
				{
					answer = Refuse(400, e.Message);
				}
				byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
				context.Response.StatusCode = (int)answer["responseCode"];
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body);
				context.Response.Close();
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static JsonObject Answer(string path, JsonNode request)
	{
		lock (accounts)
		{
			if (path == "/user/login")
			{
				string device = request["device_id"]?.ToString();
				if (string.IsNullOrEmpty(device))
				{
					return Refuse(400, "device_id is required");
				}
				Account account;
				if (!byDevice.TryGetValue(device, out account))
				{
					account = new Account { id = accounts.Count + 1, coins = StartCoins, gems = StartGems, token = Guid.NewGuid().ToString("N") };
					accounts.Add(account);
					byDevice[device] = account;
				}
				return new JsonObject { ["responseCode"] = 200, ["token_type"] = "Bearer", ["accessToken"] = account.token, ["user"] = new JsonObject { ["id"] = account.id, ["coins"] = account.coins, ["gems"] = account.gems } };
			}
			int id = int.Parse(request["id"].ToString());
			if (id < 1 || id > accounts.Count)
			{
				return Refuse(404, "no user " + id);
			}
			Account user = accounts[id - 1];
			switch (path)
			{
				case "/user/detail":
					return new JsonObject { ["responseCode"] = 200, ["id"] = user.id, ["coins"] = user.coins, ["gems"] = user.gems, ["facebook_id"] = null };
				case "/user/updateCoins":
					user.coins += int.Parse(request["coins"].ToString());
					return new JsonObject { ["responseCode"] = 200, ["responseMessage"] = user.coins.ToString() };
				case "/user/updateGems":
					user.gems += int.Parse(request["gems"].ToString());
					return new JsonObject { ["responseCode"] = 200, ["responseMessage"] = user.gems.ToString() };
			}
			return Refuse(404, "no such call");
		}
	}

	static JsonObject Refuse(int code, string message)
	{
		return new JsonObject { ["responseCode"] = code, ["responseMessage"] = message };
	}
}

using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The lobby's tables: the bet, hosting a table (its Server and own Client) and joining one by its code; kept across scenes.
public class GameSetup : MonoBehaviour
{
	public static GameSetup instance;
	public static string[] Names = new string[4];
	public bool isHostofTable;
	public string hostAddress = "127.0.0.1";
	public InputField tableCode;
	private int playersCount = 2;
	private int tableID;
	private Server server;

	private void Awake()
	{
		// A newer GameSetup replaces the old one, so the old object is destroyed rather than the
		// new.
		if (instance)
		{
			Destroy(instance.gameObject);
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void setBet(int bet)
	{
		PlayerPrefs.SetInt("bet", bet);
		PlayerPrefs.Save();
	}

	// 2 or 4 players; 1 is a private table, started by its host.
	public void hostTable(int players)
	{
		// Port 0 lets the system pick a free port, which also becomes the table code. The listener
		// is stopped so the Server can bind it.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		server = new GameObject("Server").AddComponent<Server>();
		server.port = port;
		server.Init();
		Debug.Log("Table code: " + port);
		joinTable(players, port, true);
	}

	public void joinTable(int players)
	{
		int code;
		if (int.TryParse(tableCode.text, out code))
		{
			joinTable(players, code, false);
		}
		else
		{
			Debug.Log("Wrong table code");
		}
	}

	private void joinTable(int players, int code, bool host)
	{
		Client client = new GameObject("Client").AddComponent<Client>();
		client.isHost = host;
		// If the connection fails, none of the table state changes and the scene stays.
		if (!client.ConnectToServer(hostAddress, code))
		{
			Destroy(client.gameObject);
			return;
		}
		playersCount = players;
		tableID = code;
		isHostofTable = host;
		// Seat names start empty for every table.
		Names = new string[4];
		SceneManager.LoadScene(2);
	}

	public int getPlayersCount()
	{
		return playersCount;
	}

	public string getTableID()
	{
		return tableID.ToString();
	}

	public void disconnectClient()
	{
		if (server)
		{
			Destroy(server.gameObject);
		}
		isHostofTable = false;
	}
}

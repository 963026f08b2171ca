/*
 * Runs a line-based TCP relay for the game. Init listens on port 6321 and Update polls the
 * accepted clients every frame. Each newline-terminated message goes to OnIncomingData, which
 * answers it or relays it to all clients with its leading C replaced by S. Dice are rolled here
 * into a three-slot buffer with a fill pointer. A third roll that is a 6 moves the turn on.
 * Accepting runs on a socket callback thread, so the client list is locked around both accepting
 * and polling.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;

public class ServerClient
{
	public string clientName;
	public TcpClient tcp;
	public bool isHost;
	/// <summary>
	/// Holds a message's bytes until its newline arrives, and is emptied after each message.
	/// </summary>
	public MemoryStream line = new MemoryStream();

	public ServerClient(TcpClient tcp)
	{
		this.tcp = tcp;
	}
}

public class Server : MonoBehaviour
{
	public string clientName;
	private List<ServerClient> clients;
	private List<ServerClient> disconnectList;
	private List<GameClient> players = new List<GameClient>();
	public int port = 6321;
	private TcpListener server;
	private bool serverStarted;
	private bool _repeatTurn;
	public static int PlayerCount = 2;
	private int[] _values;
	private int _arrayPointer;
	public static int _currentPlayerIndex;

	public void Init()
	{
		// Keeps the server object alive across scene loads.
		DontDestroyOnLoad(gameObject);

		clients = new List<ServerClient>();
		disconnectList = new List<ServerClient>();
		// Resets the dice buffer before any client can ask for a roll.
		Clear();


		try
		{
			server = new TcpListener(IPAddress.Any, port);
			server.Start();

			startListening();
			// Set only after the listener has started. If binding fails, the catch logs the error
			// and Update stays idle.
			serverStarted = true;
		}
		catch (System.Exception e)
		{
			Debug.Log("Socket Error : " + e.Message);
		}
	}

	private void Update()
	{
		if (!serverStarted)
		{
			return;
		}

		lock (clients)
		foreach (ServerClient c in clients)
		{
			if (!IsConnected(c.tcp))
			{
				c.tcp.Close();
				// Removal is deferred, because the list can't be changed while it is being
				// enumerated.
				disconnectList.Add(c);
				continue;
			}
			else
			{
				NetworkStream s = c.tcp.GetStream();
				while (s.DataAvailable)
				{
					// Reads one byte at a time. Bytes before '\n' build up the line, so a message
					// split across frames is completed on a later frame.
					int b = s.ReadByte();
					if (b != '\n')
						c.line.WriteByte((byte)b);
					else
					{
						// Strips any trailing carriage return, so "CROLL|\r" and "CROLL|" are
						// treated the same.
						string data = System.Text.Encoding.UTF8.GetString(c.line.ToArray()).TrimEnd('\r');
						c.line.SetLength(0);
						OnIncomingData(c, data);
					}
				}
			}
		}

		lock (clients)
		for (int i = 0; i < disconnectList.Count; i++)
		{
			clients.Remove(disconnectList[i]);
		}
		disconnectList.Clear();
	}

	private void OnDestroy()
	{
		serverStarted = false;
		if (server != null)
			server.Stop();
		if (clients != null)
			foreach (ServerClient c in clients)
				c.tcp.Close();
	}

	private void startListening()
	{
		// The callback runs on another thread, so it takes the same lock on clients that Update
		// takes.
		server.BeginAcceptTcpClient(ar => { lock (clients) AcceptTcpClient(ar); }, server);
	}

	private void AcceptTcpClient(System.IAsyncResult ar)
	{
		if (!serverStarted) return;
		TcpListener listener = (TcpListener)ar.AsyncState;
		// Names are gathered before the newcomer is added. With existing clients A and B, this
		// gives "SWHO|A|B|", which is sent only to the new client.
		string allUsers = "";
		foreach (ServerClient client in clients)
		{
			allUsers += client.clientName + '|';
		}
		ServerClient sc = new ServerClient(listener.EndAcceptTcpClient(ar));
		clients.Add(sc);

		// Starts accepting again so the next client can connect.
		startListening();

		Broadcast("SWHO|" + allUsers, clients[clients.Count - 1]);
		Debug.Log("Somebody has connected!");
	}

	private bool IsConnected(TcpClient c)
	{
		try
		{
			if (c != null && c.Client != null && c.Client.Connected)
			{
				if (c.Client.Poll(0, SelectMode.SelectRead))
				{
					// A socket that reads as ready but has zero bytes to peek means the peer has
					// closed. Any socket exception also counts as disconnected.
					return !(c.Client.Receive(new byte[1], SocketFlags.Peek) == 0);
				}
				return true;
			}
			else
				return false;
		}
		catch
		{
			return false;
		}
	}

	private void Broadcast(string data, ServerClient c)
	{
		List<ServerClient> sc = new List<ServerClient>() { c };
		Broadcast(data, sc);
	}

	private void Broadcast(string data, List<ServerClient> cl)
	{
		foreach (ServerClient sc in cl)
		{
			try
			{
				// WriteLine adds the newline that ends a message. A failed write is logged, and
				// the remaining clients still receive the message.
				StreamWriter writer = new StreamWriter(sc.tcp.GetStream());
				writer.WriteLine(data);
				writer.Flush();
			}
			catch (System.Exception e)
			{
				Debug.Log("Write error : " + e.Message);
			}
		}
	}

    private void OnIncomingData(ServerClient c, string data)
	{
		Debug.Log("Server " + data);
		string[] aData = data.Split('|');

		switch (aData[0])
		{
			case "CWHO":
					c.clientName = aData[1];
					// Any value other than "0" marks the client as host. A message with too few
					// fields throws IndexOutOfRangeException.
					c.isHost = aData[2] != "0";
					Broadcast("SCNN|" + c.clientName, clients);
					break;

			case "CMOVE":
					// A move resets the dice buffer before it is relayed.
					Clear();
					Broadcast("SMOVE|" + aData[1], clients);
				break;

			case "CSTACK":
					Broadcast("SSTACK|" + aData[1] + "|" + aData[2], clients);
				break;

			case "CROLL":
					RollDice();
				break;

			case "CGOTI":
				   
					Broadcast("SGOTI|" + aData[1] + "|" + aData[2] + "|" + aData[3] + "|" + aData[4], clients);
				break;

			default:
					// Unknown commands are relayed with their first character swapped, so
					// "CSTART|" becomes "SSTART|".
					Broadcast("S" + data.Substring(1), clients);
				break;
		}
	}

	#region Dice Roll

	public void RollDice()
	{
		AddToList();
		var rolledValues = GetValues();
		string dices = string.Empty;
		foreach (var rolledValue in rolledValues)
		{
			dices += rolledValue;
		}
		Debug.Log("Server Rolled the dice :" + dices);
		// All three slots are sent, with empty ones as 0. For example, one roll of 4 sends
		// "SROLL|400|0".
		Broadcast("SROLL|" + dices + "|" + _arrayPointer, clients);
		if (HasAllSixes())
		{
			NextTurn();
		}
	}

	private bool IsFull()
	{
		return _arrayPointer == 2;
	}

	public void AddToList()
	{
		if (!IsFull())
			_values[++_arrayPointer] = Roll();
	}

	private int Roll()
	{
		var result = 0;
		var actualRandom = new System.Random();
		var random = actualRandom.Next(1, 7);
		var cheatedDice = actualRandom.Next(3, 7);
		// The second draw covers 3–6, so it is 6 one time in four. Otherwise the 1–6 draw is used,
		// which makes 6 come up 3/8 of the time.
		if (cheatedDice == 6)
		{
			result = cheatedDice;
		}
		else
			result = random;
		Debug.Log("Deice Number :" + result);
		return result;
	}

	public int[] GetValues()
	{
		return _values;
	}

	public int PeekValueFromIndex(int index)
	{
		// Indexes past the filled part return 0, the same value that empty slots hold.
		if (index <= _arrayPointer)
		{
			return _values[index];
		}
		return 0;
	}

	public int PopValueFromIndex(int index)
	{
		if (index < 0 || index > _arrayPointer)
		{
			return 0; //error
		}
		var toReturn = _values[index];
		// For example, with [6,6,3] and a pointer of 2, popping index 0 returns 6 and shifts the
		// array to [6,3,3]. Zeroing from the old pointer then gives [6,3,0] with a pointer of 1.
		for (int i = index; i < _arrayPointer; i++)
		{
			_values[i] = _values[i + 1];
		}
		for (int i = _arrayPointer; i < _values.Length; i++)
		{
			_values[i] = 0;
		}
		_arrayPointer--;
		return toReturn;
	}

	public bool IsEmpty()
	{
		// Slot 0 is filled first and rolls are 1–6, so it is zero only when nothing has been
		// rolled.
		return _values[0] == 0;
	}

	public bool HasAllSixes()
	{
		// Only the third slot is checked, so any three rolls that end in a 6 count.
		return _arrayPointer == 2 && _values[2] == 6;
	}

	public int GetLastValue()
	{
		if (_arrayPointer < 0) return 0;
		Debug.Log("Pointer" + _arrayPointer);
		return _values[_arrayPointer];
	}

	public void Clear()
	{
		_values = new int[3];
		// A pointer of -1 means empty, and AddToList's pre-increment moves it to 0.
		_arrayPointer = -1;
	}

	private void NextTurn()
	{
		Clear();
		if (_repeatTurn)
		{
			// On a repeat turn the same index is kept, wrapped into range. Otherwise it advances;
			// with two players, 1 becomes 0.
			_currentPlayerIndex %= PlayerCount;
			_repeatTurn = false;
		}
		else
		{
			_currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
		}
	}
	#endregion
}

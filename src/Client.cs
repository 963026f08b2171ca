/*
 * Connects to the table server over TCP, reads newline-ended messages on a background thread and
 * applies them on the main thread. The reader thread only enqueues; a final null marks the lost
 * connection. Update drains the queue only while MultiplayerLudoManager.Instance exists, so
 * messages wait for the table scene. Each message is split on '|' with the command first. players
 * counts the seats shown so far, and that count becomes this device's myID.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class GameClient
{
	public string name;
	public bool isHost;
}

// One device's connection to the table's Server; kept across scenes.
public class Client : MonoBehaviour
{
	public bool isHost;
	private TcpClient socket;
	private StreamWriter writer;
	private bool closed;
	private int players;
	/// <summary>
	/// Shared between the reader thread and Update, hence the concurrent queue.
	/// </summary>
	private ConcurrentQueue<string> incoming = new ConcurrentQueue<string>();

	public bool ConnectToServer(string host, int port)
	{
		try
		{
			socket = new TcpClient(host, port);
			writer = new StreamWriter(socket.GetStream());
			StreamReader reader = new StreamReader(socket.GetStream());
			// A background thread does not keep the process alive once the game quits.
			new Thread(() => Read(reader)) { IsBackground = true }.Start();
			DontDestroyOnLoad(gameObject);
			return true;
		}
		catch (System.Exception e)
		{
			Debug.Log("Socket error : " + e.Message);
			return false;
		}
	}

	// Every line that arrives; null when the connection is gone.
	private void Read(StreamReader reader)
	{
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				incoming.Enqueue(line);
			}
		}
		catch (System.Exception)
		{
		}
		incoming.Enqueue(null);
	}

	// Messages wait until the table's manager is there.
	private void Update()
	{
		string data;
		while (MultiplayerLudoManager.Instance && incoming.TryDequeue(out data))
		{
			OnIncomingData(data);
		}
	}

	private void OnIncomingData(string data)
	{
		MultiplayerLudoManager manager = MultiplayerLudoManager.Instance;
		if (data == null)
		{
			// CloseSocket sets closed too, so leaving on purpose does not call kicked.
			if (!closed)
			{
				closed = true;
				manager.kicked();
			}
			return;
		}
		Debug.Log("Client " + data);
		string[] aData = data.Split('|');
		switch (aData[0])
		{
			case "SWHO":
				for (int i = 1; i < aData.Length; i++)
				{
					if (aData[i] != "")
						ShowPlayer(aData[i]);
				}
				// SWHO lists the players already seated, so after they are shown, players is this
				// device's seat: two names fill seats 0 and 1, and myID becomes 2.
				MultiplayerLudoManager.myID = players;
				send("CWHO|" + PlayerPrefs.GetString("Name") + "," + PlayerPrefs.GetInt("id") + "|" + (isHost ? 1 : 0));
				break;

			case "SCNN":
				ShowPlayer(aData[1]);
				break;

			case "SMOVE":
				// A new turn empties the stack; a pointer of -1 makes the next SMROLL write slot
				// 0.
				System.Array.Clear(manager.getStackValues(), 0, manager.getStackValues().Length);
				manager._arrayPointer = -1;
				manager.activeCurrentPlayer(int.Parse(aData[1]));
				break;

			case "SMROLL":
				// Pre-increment: the first roll after SMOVE lands in slot 0.
				manager.getStackValues()[++manager._arrayPointer] = int.Parse(aData[1]);
				MultiplayerController dice = MultiplayerLudoManager._PlayerModels[MultiplayerLudoManager._currentPlayerIndex].MultiplayerController;
				dice.transform.GetChild(0).GetComponent<Image>().sprite = manager.GetDiceSprite();
				manager.UpdateStack();
				break;

			case "SGOTI":
				manager.MoveGoti(aData[1], aData[2], aData[3], aData[4]);
				break;

			case "SSTART":
				manager.createPrivate(players);
				break;

			case "SLEFT":
				manager.PlayerRemoved(int.Parse(aData[1]), 0);
				break;
		}
	}

	private void ShowPlayer(string player)
	{
		string[] nameAndId = player.Split(',');
		// Passes the seat index and the player count including this one, then advances the count.
		MultiplayerLudoManager.Instance.showPlayer(players, nameAndId[0], int.Parse(nameAndId[1]), players + 1);
		players++;
	}

	public void send(string data)
	{
		try
		{
			writer.WriteLine(data);
			writer.Flush();
		}
		catch (System.Exception e)
		{
			Debug.Log("Write error : " + e.Message);
		}
	}

	public void CloseSocket()
	{
		send("CLEFT|" + MultiplayerLudoManager.myID);
		closed = true;
		socket.Close();
	}
}

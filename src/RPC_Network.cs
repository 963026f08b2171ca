/*
 * Tracks whether this peer is the server and whose turn it is, using Unity's legacy NetworkView
 * RPCs. FinishTurn sets the turn on all other peers and clears it locally.
 */
using UnityEngine;

public class RPC_Network : MonoBehaviour
{
    public static RPC_Network instance;

	public NetworkView networkView;
	public bool thisIsTheServer = false;

	public bool isMyTurn = false;

    private void Awake()
    {
		// The last instance to wake replaces the static reference.
		instance = this;
    }

	[RPC]
	public void SetAsServer(bool isServer)
	{
		thisIsTheServer = isServer;
	}

	[RPC]
	public void SetTurn(bool turn)
	{
		isMyTurn = turn;
	}

	[RPC]
	public void FinishTurn()
	{
		networkView.RPC("SetTurn", RPCMode.Others, true);
		SetTurn(false);
	}

	public void Update()
	{
		if (isMyTurn == false)
			return;

		// Logs on every frame while it is this peer's turn.
		Debug.Log(string.Format("It is {0}'s turn!", thisIsTheServer ? "Server" : "Client"));
	}
}

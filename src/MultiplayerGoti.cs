/*
 * The online goti. A local click announces the move to the server with CGOTI before moving, while
 * MovePlayerServer replays other devices' moves without sending anything. Every hook routes to
 * MultiplayerController, and finishing a move only refreshes the stack.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerGoti : Goti
{
	public MultiplayerController MultiplayerController;

	public override void Activate()
	{
		base.Activate();
		if (GetComponent<Button>().interactable)
		{
			// Counts the playable gotis and keeps the last one for the manager.
			MultiplayerLudoManager.activeGoties++;
			MultiplayerLudoManager.activeGoti = this;
		}
	}

	public override void BeginMoving(int dice)
	{
		// Fields: die, this device's myID, colour name and goti index 0 to 3, for example
		// "CGOTI|5|2|Red|0".
		FindObjectOfType<Client>().send("CGOTI|" + dice + "|" + MultiplayerLudoManager.myID + "|" + MultiplayerController.Color + "|" + System.Array.IndexOf(MultiplayerController.MultiplayerGoti, this));
		base.BeginMoving(dice);
	}

	// Replays another device's move, taking the same value off the stack.
	public IEnumerator MovePlayerServer(int dice, string player, string color)
	{
		MultiplayerLudoManager.Instance.GetAvailableDice(this, dice.ToString());
		yield return Move(dice);
	}

	protected override int GetSinglePlayableDice() { return MultiplayerController.GetSinglePlayableDice(this); }
	protected override void AskUserSelectionFromStack() { MultiplayerController.AskUserSelectionFromStack(this); }
	protected override bool ShouldGoInWinTrack() { return MultiplayerController.ShouldGoInWinTrack(); }
	protected override bool IsPlayable() { return MultiplayerController.IsPlayable(this); }
	protected override void RemovePlayerFromMap() { MultiplayerController.RemovePlayerFromMap(this); }
	protected override void AddPlayerOnMap() { MultiplayerController.AddPlayerOnMap(this); }
	protected override void TryKill() { MultiplayerController.TryKill(this); }
	protected override void GotiDone() { MultiplayerController.GotiDone(); }
	protected override void TurnCompleted() { MultiplayerLudoManager.Instance.UpdateStack(); }
}

/*
 * A local-game piece that keeps its board position. On a click it asks its PlayerController which
 * stacked value fits, then either moves with that value or asks the player to choose one. The
 * movement rules come from MultiplayerLudoGame. Map, kill and turn bookkeeping go through the
 * protected virtual hooks, which MultiplayerGoti overrides to route through MultiplayerController.
 * color stays 0, the first Color, until SetColor runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Goti : MonoBehaviour
{
	public PlayerController PlayerController;
	/// <summary>
	/// Every goti starts in the yard.
	/// </summary>
	[HideInInspector] public int Position = MultiplayerLudoGame.Yard;
	protected int color;

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(OnClickListener);
	}

	public void SetColor(LudoManager.Color color)
	{
		this.color = (int)color;
	}

	public bool IsActive
	{
		get { return Position != MultiplayerLudoGame.Yard; }
	}

	public bool CanGoAhead(int dice)
	{
		return MultiplayerLudoGame.Target(Position, dice, ShouldGoInWinTrack()) != MultiplayerLudoGame.Yard;
	}

	public int GetMapIndex()
	{
		return MultiplayerLudoGame.MapIndex(color, Position);
	}

	public bool IsInMyGroup(Goti goti)
	{
		return goti.color == color;
	}

	public virtual void Activate()
	{
		GetComponent<Button>().interactable = IsPlayable();
	}

	public void Deactivate()
	{
		GetComponent<Button>().interactable = false;
	}

	public virtual void BeginMoving(int dice)
	{
		StartCoroutine(Move(dice));
	}

	/// <summary>
	/// The goti leaves the map before Position changes, because its map index is derived from
	/// Position. Only squares on the shared track take part in kills and occupancy. TurnCompleted
	/// runs after every move, home or not.
	/// </summary>
	protected IEnumerator Move(int dice)
	{
		yield return null;
		RemovePlayerFromMap();
		int from = Position;
		Position = MultiplayerLudoGame.Target(Position, dice, ShouldGoInWinTrack());
		Debug.Log((LudoManager.Color)color + " " + name + " moves " + dice + " from " + from + " to " + Position);
		// Positions in the own column or home give -1, so nothing is killed or placed there.
		if (GetMapIndex() >= 0)
		{
			TryKill();
			AddPlayerOnMap();
		}
		if (Position == MultiplayerLudoGame.Home)
		{
			GotiDone();
		}
		TurnCompleted();
	}

	public void Kill()
	{
		Debug.Log((LudoManager.Color)color + " " + name + " is killed and goes home");
		// Only the position is reset here; LudoManager.Kill takes the goti off its square.
		Position = MultiplayerLudoGame.Yard;
	}

	private void OnClickListener()
	{
		// A positive result is a value already taken off the stack. 0 means several values fit,
		// and -1 means none, so the click does nothing.
		int dice = GetSinglePlayableDice();
		if (dice > 0)
		{
			BeginMoving(dice);
		}
		else if (dice == LudoManager.MultipleValuesAvailable)
		{
			AskUserSelectionFromStack();
		}
	}

	protected virtual int GetSinglePlayableDice() { return PlayerController.GetSinglePlayableDice(this); }
	protected virtual void AskUserSelectionFromStack() { PlayerController.AskUserSelectionFromStack(this); }
	protected virtual bool ShouldGoInWinTrack() { return PlayerController.ShouldGoInWinTrack(); }
	protected virtual bool IsPlayable() { return PlayerController.IsPlayable(this); }
	protected virtual void RemovePlayerFromMap() { PlayerController.RemovePlayerFromMap(this); }
	protected virtual void AddPlayerOnMap() { PlayerController.AddPlayerOnMap(this); }
	protected virtual void TryKill() { PlayerController.TryKill(this); }
	protected virtual void GotiDone() { PlayerController.GotiDone(); }
	protected virtual void TurnCompleted() { PlayerController.TurnCompleted(); }
}

/*
 * One online seat: its dice button and its four gotis. Each goti's hooks are forwarded to
 * MultiplayerLudoManager.Instance. Start wires the dice click to RollDice and gives every goti the
 * seat's colour.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerController : MonoBehaviour
{
	public MultiplayerLudoManager.Color Color;
	public MultiplayerGoti[] MultiplayerGoti = new MultiplayerGoti[4];
	public Text NamePlate;
	[HideInInspector] public MultiplayerGoti ActiveGoti;

	private MultiplayerLudoManager Manager { get { return MultiplayerLudoManager.Instance; } }

	void Start()
	{
		GetComponent<Button>().onClick.AddListener(OnClickListener);
		foreach (var goti in MultiplayerGoti)
		{
			// The cast goes by number, so the position in the MultiplayerLudoManager.Color enum
			// picks the goti's start square.
			goti.SetColor((LudoManager.Color)Color);
		}
	}

	private void OnClickListener()
	{
		StartCoroutine(Manager.RollDice());
	}

	public void ShowName(string name)
	{
		NamePlate.text = name;
	}

	public void AllowRolling()
	{
		GetComponent<Button>().interactable = true;
	}

	public void StopRolling()
	{
		GetComponent<Button>().interactable = false;
	}

	public void AllowReRoll()
	{
		Manager.gemsButton.gameObject.SetActive(true);
	}

	public void StopReRolling()
	{
		Manager.gemsButton.gameObject.SetActive(false);
	}

	public bool CanMoveAhead(int dice)
	{
		return MultiplayerGoti.Any(goti => goti.CanGoAhead(dice));
	}

	public void ActiveGotis()
	{
		StopRolling();
		foreach (var goti in MultiplayerGoti)
		{
			goti.Activate();
		}
	}

	public void DeactivateGotis()
	{
		foreach (var goti in MultiplayerGoti)
		{
			goti.Deactivate();
		}
	}

	public bool TryPlayWithActiveGoti(int dice)
	{
		MultiplayerGoti goti = ActiveGoti;
		// Cleared first, so a failed try leaves no stale selection.
		ActiveGoti = null;
		if (goti == null || !goti.CanGoAhead(dice)) return false;

		goti.BeginMoving(dice);
		return true;
	}

	public int GetSinglePlayableDice(MultiplayerGoti goti)
	{
		return Manager.GetAvailableDiceServer(goti);
	}

	public void AskUserSelectionFromStack(MultiplayerGoti goti)
	{
		ActiveGoti = goti;
		Manager.StackSelectionRequired(this);
	}

	public void TryKill(MultiplayerGoti goti)
	{
		if (Manager.Kill(this, goti))
		{
			// A kill earns another roll.
			Manager.RepeatTurn();
		}
	}

	public void GotiDone()
	{
		Manager.GotiDone(this);
	}

	public bool ShouldGoInWinTrack()
	{
		// The win track opens only once this seat has killed.
		return Manager.HasKilledAnyOne(this);
	}

	public bool IsPlayable(MultiplayerGoti goti)
	{
		return Manager.IsPlayable(goti);
	}

	public void AddPlayerOnMap(MultiplayerGoti goti)
	{
		Manager.AddPlayerOnMap(goti.GetMapIndex(), goti);
	}

	public void RemovePlayerFromMap(MultiplayerGoti goti)
	{
		Manager.RemovePlayerFromMap(goti.GetMapIndex(), goti);
	}
}

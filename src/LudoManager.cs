/*
 * Runs the local game's turns. The current player rolls, values collect on a three-slot
 * DiceManager stack, and CheckTurn decides whether to play a single value, let the player pick
 * gotis, or pass the turn. GotiLocations maps board squares to gotis for kills. killers records
 * who has killed, which opens the win track. winners keeps finished players in finishing order,
 * and NextTurn skips them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The local game: the players take turns at one device.
public class LudoManager : MonoBehaviour
{
	public const int CanNotMove = -1;
	/// <summary>
	/// 0 can mean "several" because every real die value is 1 to 6.
	/// </summary>
	public const int MultipleValuesAvailable = 0;
	public float DiceRollWaitTime = 0.5f;
	public PlayerController[] Players = new PlayerController[4];
	public Button[] StackButtons = new Button[3];
	public Sprite[] DiceSprites = new Sprite[6];
	public GameObject WinningScreen;
	public Text WinnersText;

	private DiceManager _diceManager = new DiceManager();
	private Dictionary<int, List<Goti>> GotiLocations = new Dictionary<int, List<Goti>>();
	private List<PlayerController> killers = new List<PlayerController>();
	private List<PlayerController> winners = new List<PlayerController>();
	private PlayerController _activePlayer;
	private int _currentPlayerIndex;
	private bool _repeatTurn;
	private static System.Random random = new System.Random();

	public enum Color
	{
		Yellow, Red, Blue, Green
	}

	// Waits a frame, so that the players' Start has found their dice buttons.
	IEnumerator Start()
	{
		yield return null;
		foreach (PlayerController player in Players)
		{
			player.StopRolling();
			player.DeactivateGotis();
		}
		// The game starts with the player at index 0.
		Players[_currentPlayerIndex].AllowRolling();
		UpdateStack();
	}

	public float GetDiceWaitTime()
	{
		return DiceRollWaitTime;
	}

	public IEnumerator RollDice()
	{
		// The upper bound is exclusive, giving 1 to 6.
		return RollCheatDice(random.Next(1, 7));
	}

	public IEnumerator RollCheatDice(int value)
	{
		PlayerController player = Players[_currentPlayerIndex];
		player.StopRolling();
		_diceManager.AddToList(value);
		UpdateStack();
		Debug.Log(player.Color + " rolled " + value);
		yield return new WaitForSeconds(DiceRollWaitTime);
		// A third roll only follows two sixes, since any other value stops rolling. A full stack
		// ending in 6 is therefore three sixes, and the turn is lost.
		if (_diceManager.HasAllSixes())
		{
			Debug.Log("Three sixes: the turn ends");
			_diceManager.Clear();
			NextTurn();
		}
		else if (value == 6)
		{
			player.AllowRolling();
		}
		else
		{
			CheckTurn();
		}
	}

	public Sprite GetDiceSprite()
	{
		// Call this only while the stack holds a value; an empty stack would look up index -1.
		return DiceSprites[_diceManager.GetLastValue() - 1];
	}

	// After a roll and after each move: play the stack, or hand the dice on.
	public void CheckTurn()
	{
		if (WinningScreen.activeSelf) return;

		PlayerController player = Players[_currentPlayerIndex];
		int[] values = _diceManager.GetValues();
		UpdateStack();
		if (!values.Any(value => player.CanMoveAhead(value)))
		{
			_diceManager.Clear();
			player.DeactivateGotis();
			// A kill or a goti reaching home earns one more roll, but not once the player has
			// finished.
			if (_repeatTurn && !winners.Contains(player))
			{
				_repeatTurn = false;
				player.AllowRolling();
			}
			else
			{
				NextTurn();
			}
		}
		else if (values[1] == 0 && player.AutoPlayWithValue(values[0]))
		{
			_diceManager.PopValueFromIndex(0);
			UpdateStack();
		}
		else
		{
			player.ActiveGotis();
		}
	}

	void NextTurn()
	{
		Players[_currentPlayerIndex].DeactivateGotis();
		Players[_currentPlayerIndex].StopRolling();
		_repeatTurn = false;
		_activePlayer = null;
		do
		{
			// Wraps from 3 to 0 and skips finished players.
			_currentPlayerIndex = (_currentPlayerIndex + 1) % Players.Length;
		}
		while (winners.Contains(Players[_currentPlayerIndex]));
		Debug.Log("Turn of " + Players[_currentPlayerIndex].Color);
		UpdateStack();
		Players[_currentPlayerIndex].AllowRolling();
	}

	void UpdateStack()
	{
		int[] values = _diceManager.GetValues();
		for (int i = 0; i < StackButtons.Length; i++)
		{
			// Empty slots hold 0 and hide their button.
			StackButtons[i].gameObject.SetActive(values[i] > 0);
			if (values[i] > 0)
			{
				StackButtons[i].GetComponent<Image>().sprite = DiceSprites[values[i] - 1];
				StackButtons[i].GetComponentInChildren<Text>().text = values[i].ToString();
			}
		}
	}

	public int GetAvailableDiceServer(Goti goti)
	{
		int[] values = _diceManager.GetValues();
		int availableDiceCount = 0;
		int availableValueIndex = 0;
		// Stops at the first empty slot. A goti in the yard stops at the first value that fits.
		// With [6, 6, 3] and a yard goti, the first 6 fits, so the count is 1 and slot 0 is popped
		// with no choice asked. An active goti at 10 with [6, 3] fits both values and gets
		// MultipleValuesAvailable.
		for (int i = 0; i < values.Length && values[i] > 0; i++)
		{
			if (!goti.CanGoAhead(values[i]))
			{
				continue;
			}
			availableValueIndex = i;
			availableDiceCount++;
			if (!goti.IsActive)
			{
				break;
			}
		}
		if (availableDiceCount == 0)
		{
			return CanNotMove;
		}
		if (availableDiceCount > 1)
		{
			return MultipleValuesAvailable;
		}
		return _diceManager.PopValueFromIndex(availableValueIndex);
	}

	public void StackSelectionRequired(PlayerController player)
	{
		Debug.Log("Choose a value from the stack");
		_activePlayer = player;
	}

	// The stack buttons' call.
	public void PlayActivePlayerModel(Text textValue)
	{
		int value = int.Parse(textValue.text);
		if (_activePlayer != null && _activePlayer.TryPlayWithActiveGoti(value))
		{
			// IndexOf takes the first equal slot; with duplicates any of them is the same value.
			_diceManager.PopValueFromIndex(System.Array.IndexOf(_diceManager.GetValues(), value));
			UpdateStack();
		}
		// The pending selection is dropped whether or not the move happened.
		_activePlayer = null;
	}

	public bool Kill(PlayerController player, Goti goti)
	{
		int mapIndex = goti.GetMapIndex();
		// There is no kill on a secure square or on a square with no record.
		if (MultiplayerLudoGame.isSecureLocation(mapIndex) || !GotiLocations.ContainsKey(mapIndex))
		{
			return false;
		}
		List<Goti> gotis = GotiLocations[mapIndex];
		// Only a lone goti of another colour is killed; two or more on a square, or one of the
		// mover's own colour, means no kill.
		if (gotis.Count != 1 || gotis[0].IsInMyGroup(goti))
		{
			return false;
		}
		gotis[0].Kill();
		gotis.RemoveAt(0);
		if (!killers.Contains(player))
		{
			killers.Add(player);
		}
		return true;
	}

	public void RepeatTurn()
	{
		_repeatTurn = true;
	}

	public void AddPlayerOnMap(int mapIndex, Goti goti)
	{
		if (!GotiLocations.ContainsKey(mapIndex))
		{
			GotiLocations[mapIndex] = new List<Goti>();
		}
		GotiLocations[mapIndex].Add(goti);
	}

	public void RemovePlayerFromMap(int mapIndex, Goti goti)
	{
		if (GotiLocations.ContainsKey(mapIndex))
		{
			GotiLocations[mapIndex].Remove(goti);
		}
	}

	// A goti home gives another roll; all four home, the player is done, and when one is left the game is over.
	public void GotiDone(PlayerController player)
	{
		if (player.Gotis.Count(goti => goti.Position == MultiplayerLudoGame.Home) < 4)
		{
			RepeatTurn();
			return;
		}
		Debug.Log(player.Color + " is done");
		winners.Add(player);
		// With four players, the third to finish ends the game, and the one left is appended as
		// last.
		if (winners.Count == Players.Length - 1)
		{
			winners.Add(Players.First(p => !winners.Contains(p)));
			WinnersText.text = string.Join("\n", winners.Select((p, i) => (i + 1) + ". " + p.NamePlate.text));
			WinningScreen.SetActive(true);
		}
	}

	public bool HasKilledAnyOne(PlayerController player)
	{
		return killers.Contains(player);
	}

	public bool IsPlayable(Goti goti)
	{
		// Empty slots never count, because Target returns Yard for a die below 1.
		return _diceManager.GetValues().Any(value => goti.CanGoAhead(value));
	}
}

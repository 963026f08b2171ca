using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

// The local game, through scene 3 as the host builds it; cheatF gives the dice.
public class LocalGameTests
{
	static Goti Goti(string name) { return Find<Goti>(name); }

	static void Begin()
	{
		// With the cheat on, the value typed into cheatF is the roll.
		PlayGame.cheatActive = true;
		Load(3);
		Step(Frame);
	}

	static void Roll(string color, int value)
	{
		Type("cheatF", value);
		Click(color + "Dice");
		// 1.7 seconds covers the dice showing its face by 1.2 and the turn passing by 1.7.
		Step(1.7f);
	}

	static void Place(string name, int position)
	{
		Goti(name).Position = position;
		// Setting Position alone is not enough; the goti is also added to its player's map.
		Goti(name).PlayerController.AddPlayerOnMap(Goti(name));
	}

	[Fact]
	public void FirstRollShowsTheValueAndPassesWithoutAMove()
	{
		Begin();
		Assert.True(Clickable("YellowDice"));
		Assert.False(Clickable("GreenDice"));
		Type("cheatF", 4);
		Click("YellowDice");
		Step(1.2f);
		Assert.Equal("dice4", Find<Image>("YellowFace").sprite.name);
		Assert.Equal("4", Text("Stack0Value"));
		Assert.False(Clickable("Green1"));
		Step(0.5f);
		Assert.True(Clickable("GreenDice"));
		Assert.False(Clickable("YellowDice"));
	}

	[Fact]
	public void OneGotiMovesByItselfOtherwiseTheClickedOneOrTheStackChoice()
	{
		Begin();
		Place("Yellow1", 0);
		// With one goti out, it moves by itself: 0 + 3 = 3.
		Roll("Yellow", 3);
		Assert.Equal(3, Goti("Yellow1").Position);

		Place("Green1", 0);
		Place("Green2", 10);
		Roll("Green", 2);
		Click("Green2");
		Step(0.1f);
		Assert.Equal(12, Goti("Green2").Position);
		Assert.Equal(0, Goti("Green1").Position);

		Place("Red1", 0);
		// A 6 then a 2 give two stack values. Clicking Stack1 moves by 2 and leaves the 6.
		Roll("Red", 6);
		Roll("Red", 2);
		Click("Red1");
		Click("Stack1");
		Step(0.1f);
		Assert.Equal(2, Goti("Red1").Position);
		Assert.Equal("6", Text("Stack0Value"));
		Assert.False(Shown("Stack1"));
	}

	[Fact]
	public void SixRollsAgainAndThreeSixesEndTheTurn()
	{
		Begin();
		// A six gives another roll. A third six passes the turn with the stack cleared and every
		// goti still home at -1.
		Roll("Yellow", 6);
		Assert.True(Clickable("YellowDice"));
		Roll("Yellow", 6);
		Roll("Yellow", 6);
		Assert.True(Clickable("GreenDice"));
		Assert.False(Shown("Stack0"));
		Assert.All(Enumerable.Range(1, 4), i => Assert.Equal(-1, Goti("Yellow" + i).Position));
	}

	[Fact]
	public void KillOnAnUnsafeSquareGivesAnotherRollButNotOnASafeOne()
	{
		Begin();
		// Green's 44 and 47 are the squares Yellow reaches at map index 5 and 8. 2 + 3 kills on 5,
		// which is unsafe, and earns a roll; the next 3 lands on 8, which is safe, so Green2 stays
		// and the turn passes.
		Place("Green1", 44);
		Place("Green2", 47);
		Place("Yellow1", 2);
		Roll("Yellow", 3);
		Assert.Equal(-1, Goti("Green1").Position);
		Assert.True(Clickable("YellowDice"));
		Roll("Yellow", 3);
		Assert.Equal(8, Goti("Yellow1").GetMapIndex());
		Assert.Equal(47, Goti("Green2").Position);
		Assert.True(Clickable("GreenDice"));
	}

	[Fact]
	public void GotiGoesRoundUntilItsPlayerHasKilled()
	{
		Begin();
		Place("Yellow1", 49);
		// 49 + 4 = 53 wraps to 1 because Yellow has not killed yet.
		Roll("Yellow", 4);
		Assert.Equal(1, Goti("Yellow1").Position);

		Place("Green1", 37);
		Place("Green2", 49);
		// Green kills Yellow1, which lets Green2 leave the round: 49 + 4 = 54 is off the map, at
		// index -1.
		Roll("Green", 3);
		Click("Green1");
		Step(0.1f);
		Assert.Equal(-1, Goti("Yellow1").Position);
		Roll("Green", 4);
		Click("Green2");
		Step(0.1f);
		Assert.Equal(54, Goti("Green2").Position);
		Assert.Equal(-1, Goti("Green2").GetMapIndex());
	}

	[Fact]
	public void WinnersScreenShowsWhenOnePlayerIsLeft()
	{
		Begin();
		string[] colors = { "Yellow", "Green", "Red" };
		foreach (string color in colors)
		{
			for (int i = 1; i <= 3; i++)
				Goti(color + i).Position = MultiplayerLudoGame.Home;
			Goti(color + 4).Position = MultiplayerLudoGame.Home - 1;
		}
		foreach (string color in colors)
		{
			Assert.False(Shown("WinningScreen"));
			Roll(color, 1);
		}
		Assert.Equal("1. Yellow\n2. Green\n3. Red\n4. Blue", Text("Winners"));
	}

	[Fact]
	public void BoardRules()
	{
		Begin();
		Goti goti = Goti("Yellow1");
		// From home only a 6 moves. From 55 a 2 still fits and a 3 does not, and 0 never moves.
		Assert.False(goti.CanGoAhead(5));
		Assert.True(goti.CanGoAhead(6));
		goti.Position = 55;
		Assert.True(goti.CanGoAhead(2));
		Assert.False(goti.CanGoAhead(3));
		goti.Position = 10;
		Assert.False(goti.CanGoAhead(0));
		Assert.All(new[] { 0, 8, 13, 21, 26, 34, 39, 47 }, square => Assert.True(MultiplayerLudoGame.isSecureLocation(square)));
		Assert.All(new[] { -1, 1, 12, 40, 51 }, square => Assert.False(MultiplayerLudoGame.isSecureLocation(square)));
	}

	[Fact]
	public void DiceStackRules()
	{
		// The dice stack works without a scene.
		DiceManager dice = new DiceManager();
		dice.AddToList(6);
		dice.AddToList(6);
		Assert.False(dice.HasAllSixes());
		dice.AddToList(6);
		Assert.True(dice.HasAllSixes());
		dice.Clear();
		Assert.True(dice.IsEmpty());
		// The stack holds three values, so the 4 is not kept.
		foreach (int value in new[] { 2, 5, 3, 4 })
			dice.AddToList(value);
		Assert.Equal(3, dice.GetLastValue());
		// Popping shifts the later values left and fills the end with 0, and popping an empty slot
		// gives 0.
		Assert.Equal(5, dice.PopValueFromIndex(1));
		Assert.Equal(new[] { 2, 3, 0 }, dice.GetValues());
		Assert.Equal(0, dice.PopValueFromIndex(2));
	}
}

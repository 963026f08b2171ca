using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Play;

// This device plays the table scene through its Client and the real Server; the other device is protocol lines over loopback.
public class OnlineTests : IDisposable
{
	/// <summary>
	/// Another player's device, as raw protocol lines over TCP.
	/// </summary>
	class Device : IDisposable
	{
		readonly TcpClient tcp;
		readonly StreamReader reader;
		readonly StreamWriter writer;

		public Device(string code)
		{
			tcp = new TcpClient("127.0.0.1", int.Parse(code));
			reader = new StreamReader(tcp.GetStream());
			writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
		}

		public void Send(string line) { writer.WriteLine(line); }

		// Runs frames until a line that starts so arrives.
		public string Expect(string start)
		{
			while (true)
			{
				// The read runs in the background so frames, and with them the host's Server, keep
				// running. After a line that does not match, a new read starts.
				Task<string> line = reader.ReadLineAsync();
				// 3000 frames is 100 simulated seconds.
				for (int i = 0; i < 3000 && !line.IsCompleted; i++)
					Step(Frame);
				Assert.True(line.IsCompleted, "no " + start);
				if (line.Result.StartsWith(start))
					return line.Result;
			}
		}

		public void Dispose() { tcp.Close(); }
	}

	Device bob;
	readonly List<Device> devices = new List<Device>();

	// Another device joins the table with its code.
	Device Join(string player, string who = "SWHO|")
	{
		// The table code is the Server's port.
		Device device = new Device(GameSetup.instance.getTableID());
		devices.Add(device);
		device.Expect(who);
		// The last field is 0 here; in the test where Bob is first on a bare Server it is 1.
		device.Send("CWHO|" + player + "|0");
		device.Expect("SCNN|" + player);
		return device;
	}

	// Logs in, hosts a table from the lobby, and Bob joins it with the code.
	Device Host(string button = "Host2", bool gems = false)
	{
		SystemInfo.deviceUniqueIdentifier = "online-device";
		Load(0);
		Click("Play");
		Step(0.2f);
		// Gems are left at zero unless a test wants the paid re-roll offered.
		if (!gems)
			PlayerPrefs.SetInt("Gems", 0);
		Click("Bet100");
		Click(button);
		// The local Client has its seat names once seat 0 is filled.
		Until(() => GameSetup.Names[0] != null);
		for (int i = 0; i < 5; i++)
			Click("Logo");
		// The host's greeting lists its stored name and id.
		bob = Join("Bob,77", "SWHO|" + PlayerPrefs.GetString("Name") + "," + PlayerPrefs.GetInt("id") + "|");
		return bob;
	}

	// The table has started and it is this device's turn.
	void HostOnTurn(bool gems = false)
	{
		// SMOVE|0 gives the turn to seat 0, this device.
		Host(gems: gems).Expect("SMOVE|0");
		Until(() => Clickable("YellowDice"));
	}

	/// <summary>
	/// Tests share static state, so sockets, the Client and the Server are closed before the next
	/// table is hosted.
	/// </summary>
	public void Dispose()
	{
		bob?.Dispose();
		devices.ForEach(device => device.Dispose());
		Client client = UnityEngine.Object.FindObjectOfType<Client>();
		if (client)
		{
			client.CloseSocket();
			UnityEngine.Object.Destroy(client.gameObject);
		}
		GameSetup.instance?.disconnectClient();
	}

	static void Roll(int value)
	{
		Type("cheatF", value);
		Click("YellowDice");
	}

	static MultiplayerGoti Goti(string name) { return Find<MultiplayerGoti>(name); }

	// Three gotis home and the fourth one square before it.
	static void AlmostHome(string color, int seat)
	{
		for (int i = 1; i <= 3; i++)
			Goti(color + i).Position = MultiplayerLudoGame.Home;
		// Positions alone do not count as home, so the seat's WinCount is set to match.
		MultiplayerLudoManager._PlayerModels[seat].WinCount = 3;
		Goti(color + "4").Position = MultiplayerLudoGame.Home - 1;
	}

	static void Place(string name, int position)
	{
		Goti(name).Position = position;
		// The manager keys the map by square index, not by Position.
		MultiplayerLudoManager.Instance.AddPlayerOnMap(Goti(name).GetMapIndex(), Goti(name));
	}

	[Fact]
	public void JoinRollMoveAndPassTheTurn()
	{
		Host().Expect("SMOVE|0");
		Assert.Equal(PlayerPrefs.GetString("Name"), Text("YellowName"));
		Until(() => Text("RedName") == "Bob" && Clickable("YellowDice"));
		Assert.False(Clickable("RedDice"));

		// With every goti home, a 2 moves nothing and the turn passes to seat 1; Bob's CMOVE hands
		// it back.
		Roll(2);
		bob.Expect("SMROLL|2");
		bob.Expect("SMOVE|1");
		Until(() => !Clickable("YellowDice"));
		bob.Send("CMOVE|0|1|1");
		bob.Expect("SMOVE|0");
		Until(() => Clickable("YellowDice"));

		Roll(6);
		bob.Expect("SMROLL|6");
		Until(() => Clickable("Yellow1"));
		Assert.Equal("6", Text("Stack0Value"));
		Click("Yellow1");
		// The fields are value, seat, color and goti index from 0, so Yellow1 is 0.
		bob.Expect("SGOTI|6|0|Yellow|0");
		bob.Expect("SMOVE|1");
		Assert.Equal(0, Goti("Yellow1").GetMapIndex());

		// Both lines go in one send. Red3, index 2, leaves home with the 6 onto map square 26.
		bob.Send("CMROLL|6\nCGOTI|6|1|Red|2");
		bob.Expect("SMROLL|6");
		bob.Expect("SGOTI");
		Until(() => Goti("Red3").GetMapIndex() == 26);
	}

	[Fact]
	public void KillSendsTheVictimHomeAndGivesAnotherRoll()
	{
		HostOnTurn();
		// Red's 31 is Yellow's square 5, so 2 + 3 kills there and earns another roll.
		Place("Red1", 31);
		Place("Yellow1", 2);
		Roll(3);
		bob.Expect("SGOTI|3|0|Yellow|0");
		Until(() => Goti("Red1").Position == -1 && Clickable("YellowDice"));
		Assert.Equal(5, Goti("Yellow1").GetMapIndex());

		Roll(4);
		bob.Expect("SGOTI|4|0|Yellow|0");
		bob.Expect("SMOVE|1");
		Assert.Equal(9, Goti("Yellow1").GetMapIndex());

		// Red's 31 + 4 = 35 is Yellow's square 9, where Yellow1 stands.
		Place("Red2", 31);
		bob.Send("CMROLL|4");
		bob.Expect("SMROLL|4");
		bob.Send("CGOTI|4|1|Red|1");
		bob.Expect("SGOTI");
		Until(() => Goti("Yellow1").Position == -1);
		Assert.Equal(9, Goti("Red2").GetMapIndex());
	}

	[Fact]
	public void TwoValuesAskForTheValueThroughTheStack()
	{
		HostOnTurn();
		Place("Yellow1", 1);
		Place("Yellow2", 3);
		bob.Send("CMROLL|2");
		bob.Expect("SMROLL|2");
		bob.Send("CMROLL|3");
		bob.Expect("SMROLL|3");
		// Values 2 and 3 are both on the stack, so the move waits for a stack choice. Stack1 moves
		// Yellow1 from 1 to 4 and leaves the 2.
		Until(() => Shown("Stack1") && Clickable("Yellow1"));
		Click("Yellow1");
		Click("Stack1");
		bob.Expect("SGOTI|3|0|Yellow|0");
		Until(() => Goti("Yellow1").Position == 4);
		Assert.Equal("2", Text("Stack0Value"));
		Assert.False(Shown("Stack1"));
	}

	[Fact]
	public void StackAnswersWhichValueAGotiCanTake()
	{
		HostOnTurn();
		MultiplayerLudoManager manager = MultiplayerLudoManager.Instance;
		Place("Yellow2", 55);
		Place("Yellow3", 1);
		int[] stack = manager.getStackValues();
		// _arrayPointer 1 marks two values, 3 and 6. From 55 neither fits, from 1 both do, and a
		// goti at home takes only the 6, which is popped, leaving {3, 0}.
		stack[0] = 3;
		stack[1] = 6;
		manager._arrayPointer = 1;
		Assert.Equal(MultiplayerLudoManager.CanNotMove, manager.GetAvailableDiceServer(Goti("Yellow2")));
		Assert.Equal(MultiplayerLudoManager.MultipleValuesAvailable, manager.GetAvailableDiceServer(Goti("Yellow3")));
		Assert.Equal(6, manager.GetAvailableDiceServer(Goti("Yellow1")));
		Assert.Equal(new[] { 3, 0 }, stack[..2]);
	}

	[Fact]
	public void GemsBuyAReRoll()
	{
		HostOnTurn(gems: true);
		Roll(5);
		Assert.True(Shown("Gems"));
		Click("Gems");
		// A re-roll costs 2 gems.
		Assert.Equal(AccountServer.StartGems - 2, PlayerPrefs.GetInt("Gems"));
		Assert.True(Clickable("YellowDice"));
		Roll(6);
		Step(3.5f);
		Assert.False(Shown("Gems"));
		// The first roll Bob sees is the 6, so the 5 that was paid away was never sent.
		Assert.Equal("SMROLL|6", bob.Expect("SMROLL"));
	}

	[Fact]
	public void AllFourHomeShowsTheWinners()
	{
		HostOnTurn();
		AlmostHome("Yellow", 0);
		Roll(1);
		bob.Expect("SGOTI|1|0|Yellow|3");
		// The finishing notice ends with Bob's id 77.
		Assert.Equal("SGOTIDONE|1|1|77", bob.Expect("SGOTIDONE|1|"));
		Until(() => Shown("WinningScreen"));
		Assert.Equal(PlayerPrefs.GetString("Name"), Text("Winner0Name"));
		Assert.Equal("Bob", Text("Winner1Name"));
		// Two players at a 100 bet give 200.
		Assert.Equal("200", Text("Coins0"));
	}

	[Fact]
	public void OtherPlayerLeavingWinsTheTable()
	{
		Host().Expect("SMOVE|0");
		Place("Yellow1", 8);
		Place("Red1", 34);
		// With seat 1 gone the table has one player left, who wins. Red's gotis go home and its
		// name shows "Left".
		bob.Send("CLEFT|1");
		bob.Expect("SLEFT|1");
		Until(() => Shown("WinningScreen"));
		Assert.Equal("Left", Text("RedName"));
		Assert.Equal(8, Goti("Yellow1").GetMapIndex());
		Assert.Equal(-1, Goti("Red1").Position);
		Assert.Equal(PlayerPrefs.GetString("Name"), Text("Winner0Name"));
	}

	[Fact]
	public void JoinerPlaysItsSeatAndSeesTheHostLeave()
	{
		Server server = new GameObject("Server").AddComponent<Server>();
		server.port = FreePort();
		server.Init();
		bob = new Device(server.port.ToString());
		bob.Expect("SWHO|");
		// Bob is first on this Server, so he takes seat 0 and this device seat 1.
		bob.Send("CWHO|Bob,77|1");
		bob.Expect("SCNN|Bob,77");
		bob.Send("CROLL|");
		Assert.Matches(@"^SROLL\|[1-6]00\|0$", bob.Expect("SROLL|"));
		Load(1);
		Type("TableCode", server.port);
		Click("Join2");
		Until(() => Shown("RedName") && Text("RedName") != "");
		Assert.Equal("Bob", Text("YellowName"));
		Assert.Equal(1, MultiplayerLudoManager.myID);
		PlayerPrefs.SetInt("Gems", 0);
		for (int i = 0; i < 5; i++)
			Click("Logo");
		bob.Send("CMOVE|1|1|0");
		bob.Expect("SMOVE|1");
		Until(() => Clickable("RedDice"));
		Type("cheatF", 6);
		Click("RedDice");
		bob.Expect("SMROLL|6");
		Until(() => Clickable("Red1"));
		Click("Red1");
		bob.Expect("SGOTI|6|1|Red|0");
		// Closing the Server drops this device's connection, which brings up the exit screen.
		UnityEngine.Object.Destroy(server.gameObject);
		Until(() => Shown("ExitScreen"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PrivateTableStartsWhenTheHostSaysSo(bool three)
	{
		MultiplayerLudoManager._PlayerModels = new MultiplayerModel[4]; // as on a device at its first table
		Host("CreatePrivate");
		Assert.True(Shown("PrivateTable"));
		Assert.Equal(GameSetup.instance.getTableID(), Text("PrivateID"));
		Assert.True(Shown("Start"));
		Until(() => Text("RedName") == "Bob");
		if (three)
			Join("Carol,78");
		Click("Start");
		bob.Expect("SSTART|");
		bob.Expect("SMOVE|0");
		Until(() => Clickable("YellowDice"));
		Assert.False(Shown("PrivateTable"));
		// With Carol at the table Bob sits as Green, and Carol takes Red.
		Assert.Equal("Bob", Text(three ? "GreenName" : "RedName"));
		if (three)
			Assert.Equal("Carol", Text("RedName"));
	}

	// Bob leaves a table of four, Carol finishes, then this device: Dan, still playing, comes third and Bob last.
	[Fact]
	public void PlayerStillInTheGameRanksAboveOneWhoLeft()
	{
		Host("Host4");
		Device carol = Join("Carol,78");
		Join("Dan,79");
		carol.Expect("SMOVE|0");
		bob.Send("CLEFT|1");
		carol.Expect("SLEFT|1");
		Until(() => Clickable("YellowDice"));
		Roll(2);
		carol.Expect("SMOVE|2");
		// Red is seat 2 at a table of four, which is Carol.
		AlmostHome("Red", 2);
		carol.Send("CMROLL|1\nCGOTI|1|2|Red|3");
		carol.Expect("SGOTIDONE|2|1|78");
		AlmostHome("Yellow", 0);
		carol.Send("CMOVE|0");
		Until(() => Clickable("YellowDice"));
		Roll(1);
		Until(() => Shown("WinningScreen"));
		// Carol finished first and this device second. Dan was still playing, so he ranks above
		// Bob, who left.
		Assert.Equal(new[] { "Carol", PlayerPrefs.GetString("Name"), "Dan", "Bob" }, new[] { 0, 1, 2, 3 }.Select(i => Text("Winner" + i + "Name")));
	}
}

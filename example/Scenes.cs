/*
 * Builds every scene in code and drives the built UI from text commands. Register must run first:
 * it stores the server address that MakePlayGame and Table copy into their scripts, and it puts
 * one builder per build index into Engine.Scenes. Each builder makes a root object and wires
 * components through Make, Label and MakeButton, filling scripts' public fields as the inspector
 * would and attaching OnClick listeners when the buttons are created. Command then reaches those
 * objects by the names the builders gave them.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The scenes as the Unity project holds them: named objects, inspector fields, and each button's OnClick.
public static class Scenes
{
	/// <summary>
	/// The server address from Register, read only when a scene is built.
	/// </summary>
	static string api;
	/// <summary>
	/// Seat order for Table and LocalGame, parsed by name into the Color enums. The names must
	/// match enum members, but the order need not match the enums: seat 1 is Green, which is
	/// LudoManager.Color value 3.
	/// </summary>
	static readonly string[] Colors = { "Yellow", "Green", "Red", "Blue" };

	public static void Register(string serverURL)
	{
		api = serverURL;
		// The index here is the build index that "load N" and SceneManager.LoadScene use.
		Engine.Scenes[0] = Login;
		Engine.Scenes[1] = Lobby;
		Engine.Scenes[2] = Table;
		Engine.Scenes[3] = LocalGame;
		Engine.Scenes[4] = TurnPassing;
	}

	// click NAME, type NAME TEXT, drag NAME DX DY, load N, show; the host itself waits.
	public static void Command(string line)
	{
		// Splitting into at most three parts keeps any spaces inside the last part. "type
		// TableCode ab cd" gives ["type", "TableCode", "ab cd"], and for drag, words[2] holds "DX
		// DY", which is split again below.
		string[] words = line.Split(' ', 3);
		switch (words[0])
		{
			case "click":
				Button button = GameObject.Find(words[1])?.GetComponent<Button>();
				// A missing object gives null through ?., so an absent, disabled or
				// non-interactable button is reported rather than clicked.
				if (button != null && button.enabled && button.interactable)
					button.onClick.Invoke();
				else
					Console.WriteLine(words[1] + " can't be clicked");
				break;
			case "type":
				// Without TEXT the field is set to the empty string.
				GameObject.Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
				break;
			case "drag":
				RectTransform content = (RectTransform)GameObject.Find(words[1]).transform;
				// Invariant culture, so decimals use "."; "drag Content 0 -50" gives d = [0, -50].
				float[] d = words[2].Split(' ').Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
				// Both corners move by the same amount, so the rect shifts without changing size.
				content.offsetMin = new Vector2(content.offsetMin.x + d[0], content.offsetMin.y + d[1]);
				content.offsetMax = new Vector2(content.offsetMax.x + d[0], content.offsetMax.y + d[1]);
				break;
			case "load":
				// The scene is rebuilt by the builder registered at this index.
				SceneManager.LoadScene(int.Parse(words[1]));
				break;
			case "show":
				// Prints one line per Transform, adding only the details that differ from
				// defaults: scale other than (1,1,1) and offsetMax other than zero.
				foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
				{
					// A Text's text wins over an InputField's; objects with neither print their
					// name alone.
					string text = t.GetComponent<Text>()?.text ?? t.GetComponent<InputField>()?.text;
					Button b = t.GetComponent<Button>();
					Slider slider = t.GetComponent<Slider>();
					Vector3 scale = t.localScale;
					RectTransform rect = t as RectTransform;
					Console.WriteLine("  " + t.name + (text != null ? ": " + text : "") + (b == null ? "" : b.interactable && b.enabled ? " [button]" : " [button off]")
						+ (slider != null ? " value " + slider.value : "")
						+ (scale.x != 1 || scale.y != 1 || scale.z != 1 ? " scale " + scale : "")
						+ (rect != null && (rect.offsetMax.x != 0 || rect.offsetMax.y != 0) ? " offsetMax " + rect.offsetMax : ""));
				}
				break;
			default:
				Console.WriteLine("commands: click NAME, type NAME TEXT, drag NAME DX DY, wait SECONDS, load N, show");
				break;
		}
	}

	/// <summary>
	/// A null parent makes a root object; active false builds it hidden.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent);
		g.SetActive(active);
		return g;
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		Text label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// The Image gives the button a graphic. onClick may be left null so that callers such as
	/// StackButtons can add a listener later.
	/// </summary>
	static Button MakeButton(string name, Transform parent, Action onClick = null, bool active = true)
	{
		GameObject g = Make(name, parent, active);
		g.AddComponent<Image>();
		Button button = g.AddComponent<Button>();
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	static Sprite[] DiceSprites()
	{
		// Index i holds face i + 1, matching the DiceSprites[value - 1] lookups.
		return Enumerable.Range(1, 6).Select(i => new Sprite { name = "dice" + i }).ToArray();
	}

	/// <summary>
	/// Three hidden buttons, each with a child Text. Each listener captures its own Text, so the
	/// handler reads the value that button shows; PlayActivePlayerModel parses it as an int.
	/// </summary>
	static Button[] StackButtons(Transform parent, Action<Text> play)
	{
		return Enumerable.Range(0, 3).Select(i =>
		{
			Button stack = MakeButton("Stack" + i, parent, null, false);
			Text value = Label("Stack" + i + "Value", stack.transform);
			stack.onClick.AddListener(() => play(value));
			return stack;
		}).ToArray();
	}

	static PlayGame MakePlayGame(Transform root)
	{
		// The PlayGame sits on the root object itself. Its Logo button calls activeCheat, using
		// the cheatF field set just above.
		PlayGame playGame = root.gameObject.AddComponent<PlayGame>();
		playGame.serverURL = api;
		playGame.loading = Make("Loading", root, false).AddComponent<Image>();
		playGame.cheatField = Make("cheatF", root).AddComponent<InputField>();
		MakeButton("Logo", root, playGame.activeCheat);
		return playGame;
	}

	static void Login()
	{
		PlayGame playGame = MakePlayGame(Make("Login", null).transform);
		MakeButton("Play", playGame.transform, () => playGame.playGame(1));
	}

	static void Lobby()
	{
		Transform root = Make("Lobby", null).transform;
		// GameSetup is its own root, outside Lobby, so the click-sound loop at the end does not
		// reach it.
		GameSetup setup = Make("GameSetup", null).AddComponent<GameSetup>();
		setup.tableCode = Make("TableCode", root).AddComponent<InputField>();
		foreach (int bet in new[] { 100, 500 })
			MakeButton("Bet" + bet, root, () => setup.setBet(bet));
		MakeButton("Host2", root, () => setup.hostTable(2));
		MakeButton("Host4", root, () => setup.hostTable(4));
		MakeButton("Join2", root, () => setup.joinTable(2));
		MakeButton("Join4", root, () => setup.joinTable(4));
		MakeButton("CreatePrivate", root, () => setup.hostTable(1));
		MakeButton("JoinPrivate", root, () => setup.joinTable(1));

		AudioSource music = Make("bgMusic", root).AddComponent<AudioSource>();
		// GetInt falls back to 1 here when "Music" was never stored, so music starts audible;
		// MusicOn below is shown exactly when the volume is 1.
		music.volume = PlayerPrefs.GetInt("Music", 1);
		GameObject panel = Make("SettingsPanel", root, false);
		OpenPanel settings = MakeButton("Settings", root).gameObject.AddComponent<OpenPanel>();
		settings.Open_Panel = panel;
		settings.BlurScreen = Make("Blur", root, false);
		settings.animationCurve = new AnimationCurve();
		Muter muter = panel.AddComponent<Muter>();
		// These GetInt calls fall back to 0, so SoundOn and VibrateOn start hidden unless 1 was
		// stored.
		GameObject soundOn = Make("SoundOn", panel.transform, PlayerPrefs.GetInt("Sound") == 1);
		GameObject musicOn = Make("MusicOn", panel.transform, music.volume == 1);
		GameObject vibrateOn = Make("VibrateOn", panel.transform, PlayerPrefs.GetInt("Vibrate") == 1);
		MakeButton("Sound", panel.transform, () => muter.MuteSound(soundOn));
		MakeButton("Music", panel.transform, () => muter.Musicoff(musicOn));
		MakeButton("Vibration", panel.transform, () => muter.VibrationOff(vibrateOn));

		ScrollView list = Make("TableList", root).AddComponent<ScrollView>();
		list.cont = (RectTransform)Make("Content", list.transform).transform;
		list.numberOfButtons = 4;
		SimpleObjectPool pool = Make("TablePool", root).AddComponent<SimpleObjectPool>();
		// The prefab is an inactive child of the pool, carrying the TableName label that each
		// item's GetComponentInChildren<Text> finds.
		pool.prefab = Make("Table", pool.transform, false);
		Label("TableName", pool.prefab.transform);
		// Fills the list with numberOfButtons items named "Table 1" to "Table 4".
		for (int i = 1; i <= list.numberOfButtons; i++)
		{
			GameObject item = pool.GetObject();
			item.transform.SetParent(list.cont);
			item.GetComponentInChildren<Text>().text = "Table " + i;
		}

		AudioClip click = new AudioClip { name = "click" };
		// Runs after every Lobby button exists, so each one gets the shared click clip. A button
		// added later would get none.
		foreach (Button button in root.GetComponentsInChildren<Button>())
			button.gameObject.AddComponent<OnclickSounds>().AudioClip = click;
	}

	static void Table()
	{
		Transform root = Make("Table", null).transform;
		PlayGame playGame = MakePlayGame(root);
		MakeButton("Exit", root, playGame.ExitToLobby);
		MultiplayerLudoManager m = Make("Board", root).AddComponent<MultiplayerLudoManager>();
		m.serverURL = api;
		m.DiceSprites = DiceSprites();
		m.slider = new Slider[4];
		m.profile_Images = new Image[4];
		m.WinnersImages = new Image[4];
		for (int i = 0; i < 4; i++)
		{
			// Seats start hidden.
			Transform seat = Make(Colors[i], root, false).transform;
			m.Players[i] = seat.gameObject;
			m.NameTexts[i] = Label(Colors[i] + "Name", seat);
			m.slider[i] = Make(Colors[i] + "Timer", seat).AddComponent<Slider>();
			m.profile_Images[i] = Make(Colors[i] + "Picture", seat).AddComponent<Image>();
			Button dice = MakeButton(Colors[i] + "Dice", seat);
			Make(Colors[i] + "Face", dice.transform).AddComponent<Image>();
			MultiplayerController controller = dice.gameObject.AddComponent<MultiplayerController>();
			// The seat's colour by name. The seat index and the enum value can differ, as noted at
			// Colors.
			controller.Color = Enum.Parse<MultiplayerLudoManager.Color>(Colors[i]);
			controller.NamePlate = m.NameTexts[i];
			for (int k = 0; k < 4; k++)
			{
				// Gotis are named with the colour and 1 to 4, for example Red3.
				controller.MultiplayerGoti[k] = MakeButton(Colors[i] + (k + 1), seat).gameObject.AddComponent<MultiplayerGoti>();
				controller.MultiplayerGoti[k].MultiplayerController = controller;
			}
		}
		// The stack buttons hand their Text to the manager's PlayActivePlayerModel.
		m.StackButtons = StackButtons(root, m.PlayActivePlayerModel);
		for (int i = 0; i < 3; i++)
			m.HighlighterImages[i] = Make("Highlight" + i, root, false).AddComponent<Image>();
		m.gemsButton = MakeButton("Gems", root, m.reRollDice, false);
		// blurImage and blurrImage are one and the same Image.
		m.blurImage = m.blurrImage = Make("Blur", root, false).AddComponent<Image>();
		m.myColor = Label("MyColor", root);
		m.errorScreen = Make("ErrorScreen", root, false);
		m.exitScreen = Make("ExitScreen", root, false);
		Label("ExitMessage", m.exitScreen.transform, "The table is closed");
		m.privateTableScreen = Make("PrivateTable", root, false);
		m.privateID = Label("PrivateID", m.privateTableScreen.transform);
		m.startButton = MakeButton("Start", m.privateTableScreen.transform, playGame.startPrivateTable);
		MakeButton("ShareCode", m.privateTableScreen.transform, m.shareTbleCode);

		m.WinningScreen = Make("WinningScreen", root, false);
		Transform winning = m.WinningScreen.transform;
		for (int i = 0; i < 4; i++)
		{
			m.WinnersOnWinningScreen[i] = Make("Winner" + i, winning, false);
			Label("Winner" + i + "Name", m.WinnersOnWinningScreen[i].transform).gameObject.tag = "Name";
			m.WinnersImages[i] = Make("Winner" + i + "Picture", m.WinnersOnWinningScreen[i].transform).AddComponent<Image>();
			m.WinnersOnWinningScreens[i] = Make("WinnerBadge" + i, winning, false);
		}
		m.WinnersCoinOnWinningScreensParent = Make("WinnerCoins", winning, false);
		// Coins0 sits directly on the winning screen, while Coins1 is under WinnerCoins and is
		// hidden with it.
		m.WinnersCoinOnWinningScreens[0] = Label("Coins0", winning);
		m.WinnersCoinOnWinningScreens[1] = Label("Coins1", m.WinnersCoinOnWinningScreensParent.transform);
		MakeButton("Screenshot", winning, m.takeScreenShotAndShare);

		m.winningsound = root.gameObject.AddComponent<AudioSource>();
		// One AudioSource serves both the win sound and the turn alert.
		m.turnAlert = m.winningsound;
		m.WinningAudioClip = new AudioClip { name = "win" };
	}

	static void LocalGame()
	{
		Transform root = Make("LocalGame", null).transform;
		// A cheat field with no PlayGame behind it; this scene wires nothing to it.
		Make("cheatF", root).AddComponent<InputField>();
		LudoManager manager = Make("Board", root).AddComponent<LudoManager>();
		manager.DiceSprites = DiceSprites();
		AudioClip sound = new AudioClip { name = "dice" };
		for (int i = 0; i < 4; i++)
		{
			Button dice = MakeButton(Colors[i] + "Dice", root);
			Make(Colors[i] + "Face", dice.transform).AddComponent<Image>();
			dice.gameObject.AddComponent<Animator>();
			PlayerController player = dice.gameObject.AddComponent<PlayerController>();
			player.Color = Enum.Parse<LudoManager.Color>(Colors[i]);
			player.LudoManager = manager;
			// The name plate shows the colour, and this text is what the winners list prints.
			player.NamePlate = Label(Colors[i] + "Name", root, Colors[i]);
			player.HighlighterImage = Make(Colors[i] + "Highlight", root).AddComponent<Image>();
			player.DiceSprites = manager.DiceSprites;
			player.AudioClip = sound;
			for (int k = 0; k < 4; k++)
			{
				player.Gotis[k] = MakeButton(Colors[i] + (k + 1), root).gameObject.AddComponent<Goti>();
				player.Gotis[k].PlayerController = player;
			}
			// Players follows Colors, so the local turn order is Yellow, Green, Red, Blue.
			manager.Players[i] = player;
		}
		manager.StackButtons = StackButtons(root, manager.PlayActivePlayerModel);
		manager.WinningScreen = Make("WinningScreen", root, false);
		manager.WinnersText = Label("Winners", manager.WinningScreen.transform);
	}

	static void TurnPassing()
	{
		Transform root = Make("TurnPassing", null).transform;
		// Two peers in one scene. The server peer is made a server and holds the first turn; the
		// client peer starts without it.
		foreach (string peer in new[] { "Server", "Client" })
		{
			GameObject g = Make(peer + "Peer", root);
			RPC_Network network = g.AddComponent<RPC_Network>();
			network.networkView = g.AddComponent<NetworkView>();
			network.SetAsServer(peer == "Server");
			network.SetTurn(peer == "Server");
			MakeButton(peer + "FinishTurn", root, network.FinishTurn);
		}
	}
}

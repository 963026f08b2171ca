using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class LobbyTests
{
	[Fact]
	public void JsonParseReadsNestedValues()
	{
		SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse("{\"table\":{\"seats\":[3,{\"name\":\"Ann\"}]}}");
		// A number gives its digits as Value, so seat 0 reads "3".
		Assert.Equal("Ann", node["table"]["seats"][1]["name"].Value);
		Assert.Equal("3", node["table"]["seats"][0].Value);
	}

	[Fact]
	public void LoginStoresTheAccountAndOpensTheLobby()
	{
		SystemInfo.deviceUniqueIdentifier = "login-device";
		Load(0);
		Click("Play");
		Step(0.2f);
		Assert.True(Shown("Host2"));
		// The account's id is read back from what login stored, and the name is "Guest" plus that
		// id.
		int id = PlayerPrefs.GetInt("id");
		Assert.StartsWith("Bearer ", PlayerPrefs.GetString("Token"));
		Assert.Equal("Guest" + id, PlayerPrefs.GetString("Name"));
		Assert.Equal(AccountServer.StartCoins, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(AccountServer.StartGems, PlayerPrefs.GetInt("Gems"));

		// An empty device id makes the service refuse with 400, so the lobby does not open and
		// Loading is hidden again.
		SystemInfo.deviceUniqueIdentifier = "";
		Load(0);
		Click("Play");
		Step(0.2f);
		Assert.True(Shown("Play"));
		Assert.False(Shown("Host2"));
		Assert.False(Shown("Loading"));

		// Nothing listens on a fresh port, so the login fails the same way.
		Find<PlayGame>("Login").serverURL = "http://127.0.0.1:" + FreePort();
		Click("Play");
		Step(0.2f);
		Assert.True(Shown("Play"));
		Assert.False(Shown("Loading"));
	}

	[Fact]
	public void AccountServiceRules()
	{
		JsonNode first = Post("/user/login", "{\"device_id\":\"rules-a\"}");
		int id = (int)first["user"]["id"];
		// The same device gets the same account, and another device gets a new one.
		Assert.Equal(id, (int)Post("/user/login", "{\"device_id\":\"rules-a\"}")["user"]["id"]);
		Assert.NotEqual(id, (int)Post("/user/login", "{\"device_id\":\"rules-b\"}")["user"]["id"]);
		Assert.Equal(400, (int)Post("/user/login", "{\"device_id\":\"\"}")["responseCode"]);
		// Coins are sent as the string "-100" and gems as the number -2. Both are accepted because
		// the service parses their text.
		Assert.Equal((AccountServer.StartCoins - 100).ToString(), (string)Post("/user/updateCoins", "{\"id\":\"" + id + "\",\"coins\":\"-100\"}")["responseMessage"]);
		Assert.Equal((AccountServer.StartGems - 2).ToString(), (string)Post("/user/updateGems", "{\"id\":" + id + ",\"gems\":-2}")["responseMessage"]);
		Assert.Equal(AccountServer.StartGems - 2, (int)Post("/user/detail", "{\"id\":\"" + id + "\"}")["gems"]);
		// 9999 is past the number of accounts, so the answer is 404.
		Assert.Equal(404, (int)Post("/user/detail", "{\"id\":\"9999\"}")["responseCode"]);
	}

	static JsonNode Post(string path, string body)
	{
		using (HttpClient http = new HttpClient())
			return JsonNode.Parse(http.PostAsync(Api + path, new StringContent(body, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
	}

	[Fact]
	public void MuterTogglesStoreTheSettings()
	{
		// Prefs are cleared so the toggles start from their defaults; Music is read with 1 as its
		// default.
		PlayerPrefs.DeleteAll();
		Load(1);
		Click("Settings");
		Click("Sound");
		Assert.True(Shown("SoundOn"));
		Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
		Click("Sound");
		Assert.False(Shown("SoundOn"));
		Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
		Click("Music");
		Assert.False(Shown("MusicOn"));
		// Turning music off also mutes the bgMusic source.
		Assert.Equal(0, Find<AudioSource>("bgMusic").volume);
		Assert.Equal(0, PlayerPrefs.GetInt("Music", 1));
		Click("Vibration");
		Assert.True(Shown("VibrateOn"));
		Assert.Equal(1, PlayerPrefs.GetInt("Vibrate"));
	}

	[Fact]
	public void ClickSoundPlaysOnlyWhileSoundIsOn()
	{
		Load(1);
		// The Sound pref is read at click time, so changing it between clicks is enough.
		PlayerPrefs.SetInt("Sound", 0);
		Assert.DoesNotContain("Playing click", Output(() => Click("Bet100")));
		PlayerPrefs.SetInt("Sound", 1);
		Assert.Contains("Playing click", Output(() => Click("Bet100")));
		Assert.Equal(100, PlayerPrefs.GetInt("bet"));
	}

	[Fact]
	public void SettingsPanelOpensToItsFinalScaleAndCloses()
	{
		Load(1);
		Click("Settings");
		Assert.True(Shown("SettingsPanel"));
		// One second lets the opening animation reach its final scale.
		Step(1);
		Assert.Equal(1f, GameObject.Find("SettingsPanel").transform.localScale.x);
		Assert.True(Shown("Blur"));
		Click("Settings");
		Assert.False(Shown("SettingsPanel"));
	}

	[Fact]
	public void ScrollViewKeepsTheContentWithinBounds()
	{
		Load(1);
		RectTransform content = (RectTransform)GameObject.Find("Content").transform;
		// A drag past the start is clamped back to 0, and a long drag stays between 0 and 240.
		Scenes.Command("drag Content -50 0");
		Step(Frame);
		Assert.Equal(0, content.offsetMax.x);
		Scenes.Command("drag Content 1000 0");
		Step(Frame);
		Assert.InRange(content.offsetMax.x, 0, 3 * 80);
	}

	[Fact]
	public void PoolHandsOutReturnedObjectsAndDestroysStrangers()
	{
		Load(1);
		SimpleObjectPool pool = Find<SimpleObjectPool>("TablePool");
		GameObject item = GameObject.Find("Table(Clone)");
		pool.ReturnObject(item);
		Assert.False(item.activeSelf);
		Assert.Same(item, pool.GetObject());
		GameObject stranger = new GameObject("Stranger");
		Assert.Contains("Warning", Output(() => pool.ReturnObject(stranger)));
		// A destroyed Unity object compares equal to null.
		Assert.True(stranger == null);
	}

	[Fact]
	public void FinishTurnPassesTheTurnToTheOtherPeer()
	{
		Load(4);
		RPC_Network server = Find<RPC_Network>("ServerPeer"), client = Find<RPC_Network>("ClientPeer");
		Assert.True(server.isMyTurn);
		Click("ServerFinishTurn");
		Assert.False(server.isMyTurn);
		Assert.True(client.isMyTurn);
		// The turn message is printed on the next frame, not during the click.
		Assert.Contains("It is Client's turn!", Output(() => Step(Frame)));
	}
}

/*
 * Handles the main menu. It logs the device in against a web server, stores the returned account
 * data in PlayerPrefs and opens scene 1. It also handles leaving a match and a hidden cheat
 * toggle. playGame shows the loading image and starts loginToDB. The exit methods tear down the
 * Client connection. activeCheat sets the static cheatActive flag, which PlayerController reads
 * when rolling the dice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;


public class PlayGame : MonoBehaviour
{
    string deviceID;
    public Image loading;
    int cheatcode;
    public InputField cheatField;
    public Text[] names = new Text[4];

    public string serverURL = "http://demo.example/game"; // Server URL
    private string localURL = "192.168.1.117:8080";
    private string loginURL = "/user/login"; // Login URL

    public static  bool cheatActive;

	public void Start()
	{
		deviceID = SystemInfo.deviceUniqueIdentifier;
		// If no cheat field is assigned, the exception is logged and Start still finishes.
		try
		{
			cheatField.gameObject.SetActive(false);
		}
		catch (System.Exception e)
		{
			Debug.Log(e.Message);
		}

	}
	public void playGame(int level)
    {
		deviceID = SystemInfo.deviceUniqueIdentifier;
		loading.gameObject.SetActive(true);
		StartCoroutine(loginToDB());
    }

    public void ExitToLobby()
    {
        // LoadScene takes effect after this frame, so the lines below can still find the Client
        // object.
        SceneManager.LoadScene(1);
        FindObjectOfType<Client>().CloseSocket();
        Destroy(FindObjectOfType<Client>().gameObject);
		GameSetup.instance.disconnectClient();

	}

    public void activeCheat()
    {
        cheatcode++;
        // Only the fifth call turns the cheat on. Later calls keep counting, and cheatActive stays
        // true.
        if (cheatcode == 5)
        {
            Debug.Log("Cheat Activeted");
            cheatActive = true;
            cheatField.gameObject.SetActive(true);
        }
    }

    IEnumerator _loading()
    {
        loading.gameObject.SetActive(true);
        yield return null;
    }

    public void ExitGame(int level)
    {
        SceneManager.LoadScene(level);
        FindObjectOfType<Client>().CloseSocket();
        Destroy(FindObjectOfType<Client>().gameObject);
		GameSetup.instance.disconnectClient();

	}


    public void startPrivateTable()
    {

            // When the server receives this as "CSTART|", its default case relays it to every
            // client as "SSTART|".
            FindObjectOfType<Client>().send("CSTART|");


    }

    IEnumerator loginToDB()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        // The body is {"device_id":"<id>"}, built by string concatenation and encoded as ASCII.
        // Passing a body makes WWW send a POST request.
        string data = "{\"device_id\":\"" + deviceID + "\"}";
        Debug.Log(data);
        byte[] pData = System.Text.Encoding.ASCII.GetBytes(data);

        WWW www = new WWW(serverURL + loginURL, pData, headers);
        yield return www;
        Debug.Log("sdrfaf");
        string jsonString = www.text;
        Debug.Log(www.error);
        ROOTJSON json = null;
        try
        {
            json = JsonUtility.FromJson<ROOTJSON>(jsonString);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        // This check only logs. The response handling below runs either way.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network Failed");
        }

            // If parsing failed or the response code is anything other than 200, the only effect
            // is that the loading image is hidden.
            if (json != null && json.responseCode == 200)
            {
                // The token is saved as the token type, a space, and then the access token.
                PlayerPrefs.SetString("Token", json.token_type + " " + json.accessToken);
                PlayerPrefs.SetInt("Coins", json.user.coins);
                // The display name is "Guest" followed by the user id, so id 42 gives "Guest42".
                PlayerPrefs.SetString("Name", "Guest" + json.user.id);
                PlayerPrefs.SetInt("id", json.user.id);
                PlayerPrefs.SetInt("Gems", json.user.gems);
                Debug.Log("Login Successful");
                SceneManager.LoadScene(1);
            }
            else
            {
                loading.gameObject.SetActive(false);
            }

    }
}

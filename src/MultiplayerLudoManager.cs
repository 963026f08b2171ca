using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerLudoManager : MonoBehaviour
{
    public static float turnSwitched = -0.75f;
    public const int CanNotMove = -1;
    public const int MultipleValuesAvailable = 0;
    List<int> removedPlayers;
    public static MultiplayerModel[] _PlayerModels = new MultiplayerModel[4];
    public static int PlayerCount = 2;
    public static int _players = 2;
    public int _PlayerRemoved = 1;
    public static int _currentPlayerIndex = 0;
    public static int activeGoties = 0;
    public static int gemCount = 2;
    public static MultiplayerLudoManager Instance;
    public float DiceRollWaitTime = 0.5f;
    public Text[] NameTexts = new Text[4];
    public GameObject[] Players = new GameObject[4];
    public Button[] StackButtons = new Button[3];
    public Image[] HighlighterImages = new Image[3];
    public Sprite[] DiceSprites = new Sprite[6];

    public int currentindex = -1;
    private int[] values = new int[9];
    private MultiplayerModel _activePlayerModel;
    private DiceManager _diceManager;
    public Image blurrImage;
    public Text myColor;
    public Dictionary<int, List<MultiplayerGoti>> GotiLocations;
    [HideInInspector]
    public int PlayerLeft;
    private bool _repeatTurn;

    public GameObject WinningScreen;
    public GameObject[] WinnersOnWinningScreen = new GameObject[4];
    public GameObject[] WinnersOnWinningScreens = new GameObject[4];
    public GameObject errorScreen;
    public GameObject privateTableScreen;
    public GameObject WinnersCoinOnWinningScreensParent;
    public Text[] WinnersCoinOnWinningScreens = new Text[2];
    public Text privateID;
    public int _arrayPointer;

    public GameObject exitScreen;
    public Image blurImage;
    private Client client;
    public static int myID;
    private int runningPlayerID;
    private int clientCount;
    private int diceRoll;

    public Image[] profile_Images;
    public Image[] WinnersImages;

    public string serverURL = "http://game.example/api";
    private string localURL = "192.168.1.117:8080";
    private string loginURL = "/user/login";
    private string updateGems = "/user/updateGems";
    string userdetail = "/user/detail";
    private string loginDetailURL = "/user/detail";
    private string updateCoins = "/user/updateCoins";

    #region ANIMATION
    public static MultiplayerGoti activeGoti;
    public bool timeends;
    public IEnumerator timerEnumerator;
    public IEnumerator reRollEnumerator;
    public Slider currentSlider;
    public Slider[] slider;
    private bool gameStarted = false;
    private bool initialized = false;

    public Button gemsButton;
    public Button startButton;
    bool reRoll;
    bool gameOver;
    bool turnChanged;
    public AudioSource winningsound;

    public AudioClip WinningAudioClip;
    public AudioSource turnAlert;

    int sixCount = 0;
    float animationTime;
    #endregion

    private void Start()
    {
        Instance = this;
        removedPlayers = new List<int>();
        PlayerCount = GameSetup.instance.getPlayersCount();
        _players = PlayerCount;
        Debug.Log("Player count " + PlayerCount);

        if (GameSetup.instance.isHostofTable && PlayerCount == 1)
        {
            pServerCreated();

            _PlayerModels[0] = new MultiplayerModel(PlayerPrefs.GetInt("id"), Players[0].GetComponentInChildren<MultiplayerController>(), PlayerPrefs.GetString("Name"), true, Players[0].GetComponentInChildren<MultiplayerController>().Color);
            Players[0].SetActive(true);
            _PlayerModels[0].MultiplayerController.ShowName(PlayerPrefs.GetString("Name"));
        }
        else if (!GameSetup.instance.isHostofTable && PlayerCount == 1)
        {
            privateTableScreen.SetActive(true);
            privateID.text = GameSetup.instance.getTableID();
            startButton.gameObject.SetActive(false);
        }

        StartCoroutine(updateChips());
        client = FindObjectOfType<Client>();
        StartCoroutine(checkNetwork());
    }

    public void pServerCreated()
    {
        privateTableScreen.SetActive(true);
        blurImage.gameObject.SetActive(true);
        privateID.text = GameSetup.instance.getTableID();
    }

    public void createPrivate(int players)
    {
        if (players >= 2)
        {
            privateTableScreen.SetActive(false);
        }
        blurImage.gameObject.SetActive(false);
        PlayerCount = players;
        _players = players;
        _diceManager = new DiceManager();
        GotiLocations = new Dictionary<int, List<MultiplayerGoti>>();
        PlayerLeft = PlayerCount;
        WinningScreen.SetActive(false);
        _repeatTurn = false;
        InitializePrivateBoard();
    }

    IEnumerator wait()
    {
        yield return new WaitForSeconds(3);
        FindObjectOfType<Client>().send("CDETAIL|");
    }

    public void showPlayer(int index, string name, int id, int count)
    {
        clientCount++;
        switch (index)
        {
            case 0:
                if (GameSetup.instance.isHostofTable)
                {
                    _PlayerModels[0] = new MultiplayerModel(id, Players[0].GetComponentInChildren<MultiplayerController>(), PlayerPrefs.GetString("Name"), true, Players[0].GetComponentInChildren<MultiplayerController>().Color);
                    Players[0].SetActive(true);
                    _PlayerModels[0].MultiplayerController.ShowName(PlayerPrefs.GetString("Name"));
                    GameSetup.Names[0] = PlayerPrefs.GetString("Name");
                    StartCoroutine(getImage(id, 0));
                }
                else
                {
                    _PlayerModels[0] = new MultiplayerModel(id, Players[0].GetComponentInChildren<MultiplayerController>(), name, true, Players[0].GetComponentInChildren<MultiplayerController>().Color);
                    Players[0].SetActive(true);

                    StartCoroutine(getImage(id, index));
                    GameSetup.Names[0] = name;
                    _PlayerModels[0].MultiplayerController.ShowName(name);
                }
                break;
            case 1:
                if ((PlayerCount == 2 || PlayerCount == 1))
                {
                    _PlayerModels[1] = new MultiplayerModel(id, Players[2].GetComponentInChildren<MultiplayerController>(), name, true, Players[2].GetComponentInChildren<MultiplayerController>().Color);
                    Players[2].SetActive(true);
                    if (_currentPlayerIndex != index)
                    {
                        _PlayerModels[1].MultiplayerController.StopRolling();
                        _PlayerModels[1].MultiplayerController.DeactivateGotis();
                    }
                    GameSetup.Names[2] = name;

                    StartCoroutine(getImage(id, 2));
                    _PlayerModels[1].MultiplayerController.ShowName(name);
                }
                else
                {
                    _PlayerModels[1] = new MultiplayerModel(id, Players[1].GetComponentInChildren<MultiplayerController>(), name, true, Players[1].GetComponentInChildren<MultiplayerController>().Color);
                    Players[1].SetActive(true);
                    if (_currentPlayerIndex != index)
                    {
                        _PlayerModels[1].MultiplayerController.StopRolling();
                        _PlayerModels[1].MultiplayerController.DeactivateGotis();
                    }
                    GameSetup.Names[1] = name;

                    StartCoroutine(getImage(id, index));
                    _PlayerModels[1].MultiplayerController.ShowName(name);
                }
                break;
            case 2:
                _PlayerModels[2] = new MultiplayerModel(id, Players[2].GetComponentInChildren<MultiplayerController>(), name, true, Players[2].GetComponentInChildren<MultiplayerController>().Color);
                Players[1].SetActive(true);
                if (_currentPlayerIndex != index)
                {
                    _PlayerModels[2].MultiplayerController.StopRolling();
                    _PlayerModels[2].MultiplayerController.DeactivateGotis();
                }

                GameSetup.Names[2] = name;

                StartCoroutine(getImage(id, index));
                _PlayerModels[2].MultiplayerController.ShowName(name);
                break;
            case 3:
                _PlayerModels[3] = new MultiplayerModel(id, Players[3].GetComponentInChildren<MultiplayerController>(), name, true, Players[3].GetComponentInChildren<MultiplayerController>().Color);
                Players[3].SetActive(true);
                if (_currentPlayerIndex != index)
                {
                    _PlayerModels[3].MultiplayerController.StopRolling();
                    _PlayerModels[3].MultiplayerController.DeactivateGotis();
                }
                GameSetup.Names[3] = name;

                StartCoroutine(getImage(id, index));
                _PlayerModels[3].MultiplayerController.ShowName(name);
                break;
        }
        if (index == 3 && PlayerCount == 4 && !initialized)
        {
            Debug.LogError("Clinet count :" + PlayerCount);
            _diceManager = new DiceManager();
            GotiLocations = new Dictionary<int, List<MultiplayerGoti>>();
            PlayerLeft = PlayerCount;
            WinningScreen.SetActive(false);
            _repeatTurn = false;
            initialized = true;
            InitializeBoard();
        }
        else if (index == 1 && PlayerCount == 2 && !initialized)
        {
            Debug.LogError("Clinet count :" + PlayerCount);
            _diceManager = new DiceManager();
            GotiLocations = new Dictionary<int, List<MultiplayerGoti>>();
            PlayerLeft = PlayerCount;
            WinningScreen.SetActive(false);
            _repeatTurn = false;
            initialized = true;
            InitializeBoard();
        }
    }

    public float GetDiceWaitTime()
    {
        return DiceRollWaitTime;
    }

    IEnumerator updateChips()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        int bet = 0 - (PlayerPrefs.GetInt("bet"));

        string data = "{\"id\":\"" + PlayerPrefs.GetInt("id") + "\",\"coins\":\"" + bet + "\"}";
        Debug.Log(data);
        byte[] pData = System.Text.Encoding.ASCII.GetBytes(data);
        WWW www = new WWW(serverURL + updateCoins, pData, headers);
        yield return www;
        Debug.Log("sdrfaf");
        Debug.Log(www.text);
        Debug.Log(www.error);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network Failed");
        }
    }

    IEnumerator getImage(int id, int index)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        string data = "{\"id\":\"" + id + "\"}";
        byte[] pData = System.Text.Encoding.ASCII.GetBytes(data);
        WWW www = new WWW(serverURL + loginDetailURL, pData, headers);
        yield return www;
        string jsonString = www.text;
        Debug.Log(www.text);
        ROOTJSON json = JsonUtility.FromJson<ROOTJSON>(jsonString);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network Failed");
        }

        if (json.facebook_id != null)
        {
            if (index == 0)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        profile_Images[0].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
            else if (index == 1)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        profile_Images[1].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
            else if (index == 2)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        profile_Images[2].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
            else if (index == 3)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        profile_Images[3].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
        }
    }

    IEnumerator getWinnerImage(int id, int index)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        string data = "{\"id\":\"" + id + "\"}";
        byte[] pData = System.Text.Encoding.ASCII.GetBytes(data);
        WWW www = new WWW(serverURL + loginDetailURL, pData, headers);
        yield return www;
        string jsonString = www.text;
        Debug.Log(www.text);
        ROOTJSON json = JsonUtility.FromJson<ROOTJSON>(jsonString);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network Failed");
        }

        if (json.facebook_id != null)
        {
            if (index == 0)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        WinnersImages[0].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
            else if (index == 1)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        WinnersImages[1].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
            else if (index == 2)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        WinnersImages[2].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
            else if (index == 3)
            {
                FB.API("https://graph.facebook.com/v3.0/" + json.facebook_id + "/picture?type=square&height=150&width=150", HttpMethod.GET, result =>
                {
                    Debug.Log(result);
                    if (result.Texture != null)
                    {
                        WinnersImages[3].sprite = Sprite.Create(result.Texture, new Rect(0, 0, 150, 150), new Vector2(0, 0));
                    }
                });
            }
        }
    }

    void InitializePrivateBoard()
    {
        switch (PlayerCount)
        {
            case 2:
                {
                    _PlayerModels[0] = new MultiplayerModel(_PlayerModels[0].id, Players[0].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[0], true, Players[0].GetComponentInChildren<MultiplayerController>().Color);
                    _PlayerModels[1] = new MultiplayerModel(_PlayerModels[1].id, Players[2].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[2], true, Players[2].GetComponentInChildren<MultiplayerController>().Color);
                    _PlayerModels[2] = new MultiplayerModel(_PlayerModels[1].id, Players[1].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[1], false, Players[1].GetComponentInChildren<MultiplayerController>().Color);
                    _PlayerModels[3] = new MultiplayerModel(_PlayerModels[1].id, Players[1].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[1], false, Players[1].GetComponentInChildren<MultiplayerController>().Color);

                    Players[0].SetActive(true);
                    Players[1].SetActive(false);
                    Players[2].SetActive(true);
                    Players[3].SetActive(false);
                    break;
                }
            default:
                {
                    for (int i = 0; i < Players.Length; i++)
                    {

                        _PlayerModels[i] = new MultiplayerModel(_PlayerModels[i]?.id ?? 0, Players[i].GetComponentInChildren<MultiplayerController>(), _PlayerModels[i]?.name, true, Players[i].GetComponentInChildren<MultiplayerController>().Color);
                    }
                    for (int i = 0; i < PlayerCount; i++)
                    {
                        _PlayerModels[i].active = true;
                        Players[i].SetActive(true);
                    }
                    for (int i = PlayerCount; i < Players.Length; i++)
                    {
                        Players[i].SetActive(false);
                    }
                    break;
                }
        }

        Debug.Log("2");
        for (int i = 0; i < PlayerCount; i++)
        {
            _PlayerModels[i].MultiplayerController.ShowName(_PlayerModels[i].name);
            SetCurrentPlayerModelActive(false);
            _currentPlayerIndex++;
        }
        Debug.Log("3");
        _currentPlayerIndex = -1;
        if (myID == 0)
        {
            NextTurn();
        }

    }

    void InitializeBoard()
    {
        switch (PlayerCount)
        {
            case 2:
                {
                    _PlayerModels[0] = new MultiplayerModel(_PlayerModels[0].id, Players[0].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[0], true, Players[0].GetComponentInChildren<MultiplayerController>().Color);
                    _PlayerModels[1] = new MultiplayerModel(_PlayerModels[1].id, Players[2].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[2], true, Players[2].GetComponentInChildren<MultiplayerController>().Color);
                    _PlayerModels[2] = new MultiplayerModel(_PlayerModels[1].id, Players[2].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[2], false, Players[2].GetComponentInChildren<MultiplayerController>().Color);
                    _PlayerModels[3] = new MultiplayerModel(0, Players[3].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[3], false, Players[3].GetComponentInChildren<MultiplayerController>().Color);

                    Players[0].SetActive(true);
                    Players[1].SetActive(false);
                    Players[2].SetActive(true);
                    Players[3].SetActive(false);
                    break;
                }
            default:
                {
                    for (int i = 0; i < Players.Length; i++)
                    {

                        _PlayerModels[i] = new MultiplayerModel(_PlayerModels[i].id, Players[i].GetComponentInChildren<MultiplayerController>(), GameSetup.Names[i], true, Players[i].GetComponentInChildren<MultiplayerController>().Color);
                    }
                    for (int i = 0; i < PlayerCount; i++)
                    {
                        _PlayerModels[i].active = true;
                        Players[i].SetActive(true);
                    }
                    for (int i = PlayerCount; i < Players.Length; i++)
                    {
                        Players[i].SetActive(false);
                    }
                    break;
                }
        }

        for (int i = 0; i < PlayerCount; i++)
        {
            _PlayerModels[i].MultiplayerController.ShowName(_PlayerModels[i].name);
            SetCurrentPlayerModelActive(false);
            _currentPlayerIndex++;
        }
        _currentPlayerIndex = -1;
        if (myID == 0)
        {
            NextTurn();
        }
    }

    private void SetCurrentPlayerModelActive(bool isEnabled)
    {
        if (_currentPlayerIndex > -1)
        {
            if (isEnabled)
            {
                _PlayerModels[_currentPlayerIndex].MultiplayerController.AllowRolling();
                Debug.Log(_currentPlayerIndex + "4" + isEnabled);
            }
            else
            {
                try
                {
                    Debug.Log(_currentPlayerIndex + "4" + isEnabled);
                    _PlayerModels[_currentPlayerIndex].MultiplayerController.StopRolling();
                    _PlayerModels[_currentPlayerIndex].MultiplayerController.DeactivateGotis();
                }
                catch (System.Exception e) { Debug.Log(e.Message); }
            }
        }
    }

    void NextTurn()
    {
        _activePlayerModel = null;
        SetCurrentPlayerModelActive(false);

        if (!turnChanged)
        {
            StartCoroutine(ChangeTurnWait());
        }
    }

    IEnumerator ChangeTurnWait()
    {
        turnChanged = true;
        yield return new WaitForSeconds(1f);
        ChangeTurn();
    }

    void ChangeTurn()
    {
        _currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
        if (!removedPlayers.Contains(_currentPlayerIndex))
        {
            _repeatTurn = false;
            Debug.LogError("1Current Active Player index : " + _currentPlayerIndex);
            FindObjectOfType<Client>().send("CMOVE|" + _currentPlayerIndex + "|1|" + myID);
        }
        else
        {
            _currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
            if (!removedPlayers.Contains(_currentPlayerIndex))
            {
                _repeatTurn = false;
                Debug.LogError("2Current Active Player index : " + _currentPlayerIndex);
                FindObjectOfType<Client>().send("CMOVE|" + _currentPlayerIndex + "|11|" + myID);
            }
            else
            {
                _repeatTurn = false;
                Debug.LogError("3Current Active Player index : " + _currentPlayerIndex);
                _currentPlayerIndex = (_currentPlayerIndex + 1) % PlayerCount;
                FindObjectOfType<Client>().send("CMOVE|" + _currentPlayerIndex + "|12|" + myID);
            }
            Debug.LogError("Current Active Player index : " + _currentPlayerIndex);
        }
    }

    public void activeCurrentPlayer(int index)
    {
        Debug.LogError("Current Player from server " + index);
        if (gameStarted)
        {

            if (animationTime > 29)
            {
                values = new int[9];
            }

        }

        if (!IsEmpty())
        {
            if (!values.Any((int value) => _PlayerModels[currentindex].MultiplayerController.CanMoveAhead(value)))
            {
                values = new int[9];
            }
        }
        else if (IsEmpty() && (currentindex != index))
        {
            if (_currentPlayerIndex != -1)
            {
                SetCurrentPlayerModelActive(false);
            }

            _currentPlayerIndex = index;
            currentindex = index;
            runningPlayerID = index;
            _activePlayerModel = null;

            for (int i = 0; i < StackButtons.Length; i++)
            {
                if (StackButtons[i])
                {
                    StackButtons[i].gameObject.SetActive(false);
                    HighlighterImages[i].gameObject.SetActive(false);
                }
            }
            if (gameStarted)
            {
                StopCoroutine(timerEnumerator);
                currentSlider.value = 0;
            }
            if (PlayerCount == 2 && currentindex == 1)
            {
                currentSlider = slider[2];
            }
            else
            {
                currentSlider = slider[currentindex];
            }
            timerEnumerator = TimerWait(currentSlider);
            animationTime = 0;
            StartCoroutine(timerEnumerator);
            timeends = false;
            turnSwitched = -0.75f;


            if (myID == _currentPlayerIndex)
            {
                values = new int[9];

                SetCurrentPlayerModelActive(true);
            }
            try
            {
                for (int i = 0; i < PlayerCount; i++)
                {
                    if (i != _currentPlayerIndex)
                    {
                        _PlayerModels[i].MultiplayerController.StopRolling();
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    IEnumerator WaitForAutoPlay(MultiplayerGoti goti)
    {
        yield return new WaitForSeconds(0.7f);
        AutoPlay(goti);
    }

    private void AutoPlay(MultiplayerGoti goti)
    {
        goti.BeginMoving(PopValueFromIndex(0));
    }

    public void UpdateStack()
    {
        string st = string.Empty;

        foreach (int value in values)
        {
            st += value;
        }
        Debug.Log(st);
        for (int i = 0; i < StackButtons.Length; i++)
        {
            if (values[i] > 0)
            {
                StackButtons[i].gameObject.SetActive(true);
                HighlighterImages[i].gameObject.SetActive(true);
                StackButtons[i].gameObject.GetComponent<Image>().sprite = DiceSprites[(values[i] - 1) % DiceSprites.Length];
                StackButtons[i].GetComponentInChildren<Text>().text = values[i].ToString();
            }
            else
            {
                StackButtons[i].gameObject.SetActive(false);
                HighlighterImages[i].gameObject.SetActive(false);
            }
        }
        if (myID == runningPlayerID)
        {
            checkIfAnyGotiCanMove(values);
        }

    }


    public void checkIfAnyGotiCanMove(int[] values)
    {
        bool canMove = false;
        activeGoties = 0;
        if (values.Any((int value) => (_PlayerModels[_currentPlayerIndex].MultiplayerController.CanMoveAhead(value))))
        {
            canMove = true;
        }

        if (myID == _currentPlayerIndex && canMove && !_repeatTurn)
        {
            _PlayerModels[_currentPlayerIndex].MultiplayerController.ActiveGotis();
            if (gameStarted)
            {
                StopCoroutine(timerEnumerator);
                currentSlider.value = 0;
            }
            timerEnumerator = TimerWait(currentSlider);
            animationTime = 0;
            StartCoroutine(timerEnumerator);
            timeends = false;
            Debug.Log(activeGoties);
            if (activeGoties == 1)
            {
                StartCoroutine(WaitForAutoPlay(activeGoti));
            }
            Debug.Log("2Values not 6 :" + canMove);
        }
        Debug.Log("3 Values not 6 :" + canMove);


        if (myID != runningPlayerID && !values.Any((int value) => _PlayerModels[runningPlayerID].MultiplayerController.CanMoveAhead(value)))
        {
            this.values = new int[9];
        }

        if (myID == _currentPlayerIndex && !canMove)
        {
            Debug.Log("Can move :" + canMove);
            _activePlayerModel = null;

            for (int i = 0; i < StackButtons.Length; i++)
            {
                if (StackButtons[i])
                {
                    StackButtons[i].gameObject.SetActive(false);
                    HighlighterImages[i].gameObject.SetActive(false);
                }
            }
            Debug.Log("Next Turn 1");
            if (!_repeatTurn)
            {
                SetCurrentPlayerModelActive(false);
                NextTurn();
            }
        }
    }

    public void MoveGoti(string dice, string player, string color, string index)
    {
        MultiplayerGoti goti = _PlayerModels[int.Parse(player)].MultiplayerController.MultiplayerGoti[int.Parse(index)];
        if (myID != int.Parse(player))
        {
            StartCoroutine(goti.MovePlayerServer(int.Parse(dice), player, color));
            StopCoroutine(timerEnumerator);
            currentSlider.value = 0;
            animationTime = 0;
            StartCoroutine(timerEnumerator);
            timeends = false;
        }
    }

    public Sprite GetDiceSprite()
    {
        return DiceSprites[((GetLastValue() > 0) ? (GetLastValue() - 1) : 0)];
    }
    public Sprite GetDiceSpriteforLocal()
    {
        return DiceSprites[(diceRoll - 1)];
    }

    public IEnumerator RollDice()
    {
        if (PlayGame.cheatActive)
        {
            diceRoll = int.Parse(GameObject.Find("cheatF").GetComponent<InputField>().text);
        }
        else
        {
            diceRoll = Roll();
        }
        turnChanged = false;
        reRoll = false;
        _repeatTurn = false;
        Debug.Log("1 Dice Value " + diceRoll);
        _PlayerModels[_currentPlayerIndex].MultiplayerController.StopRolling();
        if (PlayerPrefs.GetInt("Gems") > gemCount)
        {
            Debug.Log("2 Dice Value " + diceRoll);

            _PlayerModels[_currentPlayerIndex].MultiplayerController.AllowReRoll();

            reRoll = false;
            reRollEnumerator = WaitForReRoll();
            StartCoroutine(reRollEnumerator);
        }
        else
        {
            Debug.Log("3 Dice Value " + diceRoll);

            _PlayerModels[_currentPlayerIndex].MultiplayerController.StopReRolling();

            StartCoroutine(completeRollAfterWait());
        }
        yield return null;
    }


    IEnumerator WaitForReRoll()
    {
        Debug.Log(" 4Dice Value " + diceRoll);

        yield return new WaitForSeconds(3);
        _PlayerModels[_currentPlayerIndex].MultiplayerController.StopReRolling();
        yield return new WaitForSeconds(1);
        if (!reRoll)
        {
            StartCoroutine(completeRollAfterWait());
        }
    }

    IEnumerator completeRollAfterWait()
    {
        Debug.Log("Dice Value " + diceRoll);
        FindObjectOfType<Client>().send("CMROLL|" + diceRoll);
        yield return null;
    }

    public void reRollDice()
    {
        reRoll = true;
        StopCoroutine(reRollEnumerator);
        StartCoroutine(updateUserGems(PlayerPrefs.GetInt("id")));
        _PlayerModels[_currentPlayerIndex].MultiplayerController.StopReRolling();
        SetCurrentPlayerModelActive(true);
        diceRoll = 0;
        gemCount *= 2;
    }

    IEnumerator updateUserGems(int id)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        int gems = 0 - gemCount;
        string data = "{\"id\":\"" + id + "\",\"gems\":\"" + gems + "\"}";
        Debug.Log(data);
        byte[] pData = System.Text.Encoding.ASCII.GetBytes(data);
        WWW www = new WWW(serverURL + updateGems, pData, headers);
        yield return www;
        string jsonString = www.text;
        Gems json = JsonUtility.FromJson<Gems>(jsonString);
        Debug.Log(www.text);
        Debug.Log(www.error);
        if (www.error == null)
        {
            PlayerPrefs.SetInt("Gems", int.Parse(json.responseMessage));
        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network Failed");
        }

    }

    IEnumerator UserDetail(int id)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        string data = "{\"id\":\"" + id + "\"}";
        Debug.Log(data);
        byte[] pData = System.Text.Encoding.ASCII.GetBytes(data);
        WWW www = new WWW(serverURL + userdetail, pData, headers);
        yield return www;
        string jsonString = www.text;
        User json = JsonUtility.FromJson<User>(jsonString);
        Debug.Log(www.text);
        Debug.Log(www.error);
        if (www.error == null)
        {
            PlayerPrefs.SetInt("Coins", json.coins);
            if (json.gems > 0)
            {
                PlayerPrefs.SetInt("Gems", json.gems);
            }

        }
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("Network Failed");
        }

    }

    int Roll()
    {
        int rollValue;
        System.Random random = new System.Random();
        int value = random.Next(1, 7);
        int cheatedDice = random.Next(3, 7);

        if (cheatedDice == 6)
        {
            rollValue = cheatedDice;
        }
        else
        {
            rollValue = value;
        }

        return rollValue;
    }
    int GetLastValue()
    {
        if (_arrayPointer < 0)
        {
            return 0;
        }

        return values[_arrayPointer];
    }

    public int GetAvailableDice(MultiplayerGoti MultiplayerGoti, string dice)
    {
        int availableValueIndex = 0;
        Debug.LogError("Dice values = " + values);
        Debug.LogError("Dice value = " + dice);
        Debug.LogError("Dice index = " + availableValueIndex);
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i] > 0)
            {
                Debug.Log("Value at " + i + " " + values[i]);

                if (values[i] == int.Parse(dice))
                {
                    availableValueIndex = i;
                    break;
                }
            }
        }
        Debug.LogError("Dice index = " + availableValueIndex);

        int value = PopValueFromIndex(availableValueIndex);
        UpdateStack();
        return value;
    }

    public int GetAvailableDiceServer(MultiplayerGoti MultiplayerGoti)
    {
        Debug.Log("GetAvailableDiceServer");

        int availableDiceCount = 0;
        int availableValueIndex = 0;

        for (int i = 0; i < values.Length; i++)
        {
            int value = values[i];
            if (value == 0)
            {
                break;
            }
            if (!MultiplayerGoti.CanGoAhead(value))
            {
                continue;
            }
            availableValueIndex = i;
            availableDiceCount++;
            if (!MultiplayerGoti.IsActive)
            {
                break;
            }
        }
        Debug.Log("Available Dice Count :" + availableDiceCount);
        if (availableDiceCount == 0)
        {

            return CanNotMove;

        }
        else if (availableDiceCount > 1)
        {

            return MultipleValuesAvailable;

        }

        return PopValueFromIndex(availableValueIndex);
    }

    public void StackSelectionRequired(MultiplayerController MultiplayerController)
    {
        Debug.Log("StackSelectionRequired ");
        _activePlayerModel = GetAlignedPlayerModel(MultiplayerController);
    }

    public void PlayActivePlayerModel(Text textValue)
    {
        int value = int.Parse(textValue.text);

        PlayActiveGotiModel(value);
    }

    public void PlayActiveGotiModel(int value)
    {
        if (_PlayerModels[_currentPlayerIndex].MultiplayerController.TryPlayWithActiveGoti(value))
        {
            int availableValueIndex = 0;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] > 0)
                {
                    Debug.Log("Value at " + i + " " + values[i]);

                    if (values[i] == value)
                    {
                        availableValueIndex = i;
                        break;
                    }
                }
            }
            PopValueFromIndex(availableValueIndex);
            UpdateStack();
        }
        _activePlayerModel = null;
    }

    public int PeekValueFromIndex(int index)
    {
        if (index > _arrayPointer)
        {
            return 0;
        }
        return values[index];
    }

    public bool IsEmpty()
    {
        return values[0] == 0;
    }

    public int[] getStackValues()
    {
        return values;
    }

    public void RemovePlayerFromMap(int currentMapIndex, MultiplayerGoti MultiplayerGoti)
    {
        Debug.Log("Going to remove from" + currentMapIndex);
        if (GotiLocations.ContainsKey(currentMapIndex))
        {
            GotiLocations[currentMapIndex].Remove(MultiplayerGoti);
            Debug.Log("Removed");
        }
        else
        {
            Debug.Log("Not removed");
        }
    }

    public void AddPlayerOnMap(int mapIndex, MultiplayerGoti MultiplayerGoti)
    {
        if (!GotiLocations.ContainsKey(mapIndex))
        {
            GotiLocations[mapIndex] = new List<MultiplayerGoti>();
        }
        GotiLocations[mapIndex].Add(MultiplayerGoti);
        Debug.Log("Added at: " + mapIndex);
        foreach (MultiplayerGoti goti in GotiLocations[mapIndex])
        {
            Debug.Log(goti.GetMapIndex());
        }
    }

    public bool Kill(MultiplayerController MultiplayerController, MultiplayerGoti MultiplayerGoti)
    {
        int mapIndex = MultiplayerGoti.GetMapIndex();
        if (!MultiplayerLudoGame.isSecureLocation(mapIndex))
        {
            if (GotiLocations.ContainsKey(mapIndex))
            {
                List<MultiplayerGoti> playersAtIndex = GotiLocations[mapIndex];

                if (playersAtIndex.Count == 1)
                {
                    if (!playersAtIndex[0].IsInMyGroup(MultiplayerGoti))
                    {
                        GetAlignedPlayerModel(MultiplayerController).score++;
                        playersAtIndex[0].Kill();
                        playersAtIndex.RemoveAt(0);
                        return true;
                    }
                }
                else
                {
                    Debug.Log("Count != 1");
                }
            }
            else
            {
                Debug.Log("Doesn't have anything here");
            }
        }
        else
        {
            Debug.Log("Secure Location. Can't kill!");
        }

        return false;
    }

    public bool KillRemovedGoti(MultiplayerController MultiplayerController, MultiplayerGoti MultiplayerGoti)
    {
        int mapIndex = MultiplayerGoti.GetMapIndex();

        if (GotiLocations.ContainsKey(mapIndex))
        {
            Debug.Log("Goti COntain Location");
            List<MultiplayerGoti> playersAtIndex = GotiLocations[mapIndex];
            Debug.Log("playersAtIndex.Count == 1");
            Debug.Log("!playersAtIndex[0].IsInMyGroup(MultiplayerGoti)");
            GetAlignedPlayerModel(MultiplayerController).score++;
            MultiplayerGoti.Kill();
            playersAtIndex.Remove(MultiplayerGoti);
            return true;
        }
        else
        {
            Debug.Log("Doesn't have anything here");
        }

        return false;
    }

    private MultiplayerModel GetAlignedPlayerModel(MultiplayerController player)
    {
        Debug.Log("GetAlignedPlayerModel Length:" + _PlayerModels.Length);
        for (int i = 0; i < _PlayerModels.Length; i++)
        {
            if (player.Color == _PlayerModels[i].color)
            {
                return _PlayerModels[i];
            }
        }
        return null;
    }


    public void PlayerRemoved(int playerID, int wincount)
    {
        if (!removedPlayers.Contains(playerID))
        {
            removedPlayers.Add(playerID);
            if (PlayerCount == 2 && playerID == 1)
            {
                NameTexts[2].text = "Left";
            }
            else
            {
                NameTexts[playerID].text = "Left";
            }

            MultiplayerController player = _PlayerModels[playerID].MultiplayerController;
            MultiplayerModel MultiplayerModel = GetAlignedPlayerModel(player);

            for (int i = 0; i < player.MultiplayerGoti.Length; i++)
            {
                MultiplayerGoti MultiplayerGoti = player.MultiplayerGoti[i];
                KillRemovedGoti(player, MultiplayerGoti);
            }

            MultiplayerModel.winSequence = _players;
            PlayerLeft--;
            _players--;
            FindObjectOfType<Client>().send("CLEFT|" + playerID + "|" + MultiplayerModel.winSequence + "|" + MultiplayerModel.id);
        }

        if (PlayerLeft == 1 && !gameOver)
        {
            gameOver = true;
            MultiplayerModel MultiplayerModel = GetAlignedPlayerModel(_PlayerModels[myID].MultiplayerController);
            MultiplayerModel.winSequence = _players;
            FindObjectOfType<Client>().send("CGOTIDONE|" + myID + "|" + MultiplayerModel.winSequence + "|" + MultiplayerModel.id);
            Debug.Log("==== CGOTIDONE|" + myID + "|" + MultiplayerModel.winSequence + "|" + MultiplayerModel.id);
            GameOver();
        }
    }

    public void GotiDone(MultiplayerController player)
    {
        RepeatTurn();
        MultiplayerModel MultiplayerModel = GetAlignedPlayerModel(player);
        MultiplayerModel.WinCount++;
        if (MultiplayerModel.WinCount != 4)
        {
            return;
        }
        _PlayerModels[currentindex].status = 0;
        Debug.Log(PlayerLeft);
        MultiplayerModel.winSequence = PlayerCount - PlayerLeft;
        PlayerLeft--;
        _players--;
        FindObjectOfType<Client>().send("CGOTIDONE|" + currentindex + "|" + MultiplayerModel.winSequence + "|" + MultiplayerModel.id);
        if (PlayerLeft == 1 && !gameOver)
        {
            gameOver = true;
            MultiplayerModel lastPlayer = System.Array.Find(_PlayerModels, model => model.active && model.WinCount < 4 && !removedPlayers.Contains(System.Array.IndexOf(_PlayerModels, model)));
            lastPlayer.winSequence = PlayerCount - PlayerLeft;
            FindObjectOfType<Client>().send("CGOTIDONE|" + System.Array.IndexOf(_PlayerModels, lastPlayer) + "|" + lastPlayer.winSequence + "|" + lastPlayer.id);
            client.send("CGOTIDONE|" + lastPlayer.id + "|" + lastPlayer.winSequence);
            GameOver();
        }
    }

    private void GameOver()
    {

        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            PlayWinningSound();
        }
        exitScreen.SetActive(false);
        ShowWinningScreen();


    }

    public void takeScreenShotAndShare()
    {
        StartCoroutine(takeScreenshotAndSave());
    }

    IEnumerator takeScreenshotAndSave()
    {
        string path = string.Empty;

        yield return new WaitForEndOfFrame();

        Texture2D screenImage = new Texture2D(Screen.width, Screen.height);
        screenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenImage.Apply();
        byte[] imageBytes = screenImage.EncodeToPNG();
        System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/GameOverScreenShot");
        path = Application.persistentDataPath + "/GameOverScreenShot/DiedScreenShot.png";
        System.IO.File.WriteAllBytes(path, imageBytes);

        StartCoroutine(shareScreenshot(path));
    }

    IEnumerator shareScreenshot(string destination)
    {
        string ShareSubject = string.Empty;
        string shareLink = string.Empty;
        string textToShare = string.Empty;
        Debug.Log(destination);
#if UNITY_ANDROID
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare + shareLink);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), ShareSubject);
            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
#endif
        yield return null;
    }

    public void shareTbleCode()
    {
        StartCoroutine(shareCode());
    }


    IEnumerator shareCode()
    {
        string ShareSubject = "Private Table";
        string shareLink = string.Empty;
        string textToShare = "Join me in friendly match using my PRIVATE TABLE code " + privateID.text + ", Ludo Supreme is really fun. Lets play. ";
#if UNITY_ANDROID
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), textToShare + shareLink);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), ShareSubject);
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
#endif
        yield return null;

    }

    private void ShowWinningScreen()
    {

        SortPlayerModels();
        Debug.Log("Player Count = " + PlayerCount);


        for (int i = 0; i < PlayerCount; i++)
        {
            Text[] winnerTexts = WinnersOnWinningScreen[i].GetComponentsInChildren<Text>();
            foreach (Text text in winnerTexts)
            {
                if (text.gameObject.CompareTag("Name"))
                {
                    text.text = _PlayerModels[i].name;
                    StartCoroutine(getWinnerImage(_PlayerModels[i].id, i));
                }
                if (i == 0)
                {
                    if (PlayerCount == 2)
                    {
                        WinnersCoinOnWinningScreens[i].text = (PlayerPrefs.GetInt("bet") * PlayerCount).ToString();
                    }
                    else
                    {
                        WinnersCoinOnWinningScreens[i].text = ((PlayerPrefs.GetInt("bet") * PlayerCount) - 1).ToString();
                    }
                }
                if (i == 1)
                {
                    if (PlayerCount > 2)
                    {
                        WinnersCoinOnWinningScreensParent.SetActive(true);
                        WinnersCoinOnWinningScreens[i].text = (PlayerPrefs.GetInt("bet")).ToString();
                    }
                }
            }
            WinningScreen.SetActive(true);
            WinnersOnWinningScreens[i].SetActive(true);
            WinnersOnWinningScreen[i].SetActive(true);
        }
        WinningScreen.SetActive(true);
    }

    private void SortPlayerModels()
    {

        for (int j = 0; j < PlayerCount; j++)
        {
            for (int i = 0; i < PlayerCount - 1; i++)
            {
                if (_PlayerModels[i].winSequence > _PlayerModels[i + 1].winSequence)
                {
                    MultiplayerModel temp = _PlayerModels[i];
                    _PlayerModels[i] = _PlayerModels[i + 1];
                    _PlayerModels[i + 1] = temp;
                }
            }
        }
    }

    public void SetName(int n, string name)
    {
        MultiplayerModel MultiplayerModel = _PlayerModels[--n];
        n--;
        MultiplayerModel.name = GameSetup.Names[n];
    }

    public string GetName(Color color)
    {
        if (PlayerCount == 2)
        {
            switch (color)
            {
                case Color.Yellow:
                    return _PlayerModels[0].name;
                case Color.Red:
                    return _PlayerModels[1].name;
                default:
                    return _PlayerModels[0].name;
            }
        }
        else
        {
            switch (color)
            {
                case Color.Yellow:
                    return _PlayerModels[0].name;
                case Color.Green:
                    return _PlayerModels[1].name;
                case Color.Red:
                    return _PlayerModels[2].name;
                case Color.Blue:
                    return _PlayerModels[3].name;
                default:
                    return _PlayerModels[0].name;
            }
        }
    }

    public void RepeatTurn()
    {

        if (myID == _currentPlayerIndex)
        {
            _PlayerModels[_currentPlayerIndex].MultiplayerController.DeactivateGotis();
            _PlayerModels[_currentPlayerIndex].MultiplayerController.AllowRolling();
            string st = string.Empty;

            foreach (int value in values)
            {
                st += value;
            }
            FindObjectOfType<Client>().send("CRT|" + st + "|" + _arrayPointer);
            _repeatTurn = true;
        }
    }

    public bool HasKilledAnyOne(MultiplayerController MultiplayerController)
    {
        return GetAlignedPlayerModel(MultiplayerController).score > 0;
    }

    public bool IsPlayable(MultiplayerGoti MultiplayerGoti)
    {
        foreach (int value in values)
        {
            if (MultiplayerGoti.CanGoAhead(value))
            {
                return true;
            }
        }

        return false;
    }

    public int PopValueFromIndex(int index)
    {
        if (index < 0 || index > _arrayPointer)
        {
            return 0;
        }

        int removedValue = values[index];
        for (int i = index; i < _arrayPointer; i++)
        {
            values[i] = values[i + 1];
        }
        for (int i = _arrayPointer; i < values.Length; i++)
        {
            values[i] = 0;
        }
        _arrayPointer--;
        return removedValue;
    }

    public enum Color
    {
        Yellow, Red, Blue, Green
    }

    void PlayWinningSound()
    {
        winningsound.PlayOneShot(WinningAudioClip);
    }

    public void kicked()
    {
        Debug.Log("You are kicked by server");
        exitScreen.SetActive(true);
        blurImage.gameObject.SetActive(true);
    }
    IEnumerator TimerWait(Slider slider)
    {
        gameStarted = true;
        while (animationTime < 12)
        {
            animationTime += Time.deltaTime;
            var lerpValue = animationTime / 12;
            slider.value = Mathf.Lerp(0, 12, lerpValue);
            if (slider.value > 11.5)
            {
                SetCurrentPlayerModelActive(false);
            }
            if (slider.value > 8)
            {
                if (!timeends)
                {
                    if (PlayerPrefs.GetInt("Sound") == 1)
                    {
                        if (_currentPlayerIndex == myID)
                        {
                            turnAlert.Play();
                        }
                    }
                    timeends = true;
                }
            }
            yield return null;
        }
    }

    void isConnectedToInternet()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            errorScreen.SetActive(true);
        }
        else
        {
            errorScreen.SetActive(false);
        }
        StartCoroutine(checkNetwork());
    }

    IEnumerator checkNetwork()
    {
        yield return new WaitForSeconds(1);
        isConnectedToInternet();

    }
}

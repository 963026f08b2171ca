/*
 * Drives one player's dice button and that player's gotis in the Ludo game. A click plays a sound
 * and starts the roll animation. After one second it asks LudoManager to roll, or to roll a typed
 * value when PlayGame.cheatActive is set, and shows the resulting dice sprite. Most other methods
 * pass goti events between the gotis and LudoManager: allowing or stopping rolling, activating
 * gotis, auto-moving the only goti that can use a value, and holding a goti picked from a stack
 * until the next TryPlayWithActiveGoti call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    public LudoManager.Color Color;
    private Button _button;
    private Image _image;
    public Image HighlighterImage;

    private Animator _animator;
    private AudioSource AudioSource { get { return GetComponent<AudioSource>(); } }
    private Vector3 _initialScale;
    private Vector3 _middleScale;
    private Vector3 _finalScale;
    public float ScalingFactor = 6.0f;
    public float TimeScale = 2.5f;
    /// <summary>
    /// Holds the goti picked from a stack. It is used for exactly one TryPlayWithActiveGoti call.
    /// </summary>
    [HideInInspector] public Goti ActiveGoti;

    public AudioClip AudioClip;
    public Goti[] Gotis = new Goti[4];
    public Sprite[] DiceSprites = new Sprite[6];

    public Text NamePlate;
    public LudoManager LudoManager;

    // Start is called before the first frame update
    void Start()
    {
        _button = GetComponent<Button>();
        _animator = GetComponent<Animator>();
        _image = GetComponent<Image>();
        HighlighterImage.enabled = false;
        gameObject.AddComponent<AudioSource>();
        AudioSource.clip = AudioClip;
        AudioSource.playOnAwake = false;
        _button.onClick.AddListener(OnClickListener);
        // Forces the button to unit scale and records that as the start of the grow animation. The
        // end point set below is double size.
        _initialScale = _button.transform.localScale = new Vector3(1f, 1f, 1f);
        _finalScale = new Vector3(2f, 2f, 2f);

        foreach (var goti in Gotis)
        {
            // Every goti takes this controller's color when the scene starts.
            goti.SetColor(Color);
        }
    }

    public void ShowName(string name)
    {
        NamePlate.text = name;
    }

    public void SetActive(bool isActive)
    {
        Debug.Log("Setting player controller: " + isActive);
        // Changes only whether the button accepts clicks; the GameObject stays active.
        GetComponent<Button>().interactable = isActive;
    }

    public bool CanMoveAhead(int dice)
    {
        // Returns true when at least one goti can advance by this dice value, and false for an
        // empty Gotis array.
        return Gotis.Any(goti => goti.CanGoAhead(dice));
    }

    public int GetSinglePlayableDice(Goti goti)
    {
        return LudoManager.GetAvailableDiceServer(goti);
    }

    public void ActiveGotis()
    {
        // Rolling is stopped before the gotis become selectable.
        StopRolling();
        foreach (var goti in Gotis)
        {
            goti.Activate();
        }
    }

    public void DeactivateGotis()
    {
        foreach (var goti in Gotis)
        {
            goti.Deactivate();
        }
    }

    public void AllowRolling()
    {
        // Start may not have run yet, so _button can still be null. The highlighter is shown
        // either way.
        if(_button != null)
            _button.interactable = true;
        HighlighterImage.enabled = true;
    }

    public void StopRolling()
    {
        if (_button != null)
        {
            _button.interactable = false;
            HighlighterImage.enabled = false;
        }
    }
    
    private void OnClickListener()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            PlaySound();
        }
        StartCoroutine(DiceRollAnimationLocal(LudoManager.GetDiceWaitTime()));
        // Disabling the Button component blocks further clicks until DiceRollAnimationLocal
        // enables it again, one second later.
        _button.enabled = false;
    }

    void RollDice()
    {
        if (PlayGame.cheatActive)
        {
            // Reads the typed value from the object named cheatF. int.Parse throws FormatException
            // if the text is not a whole number, and then no roll starts.
            StartCoroutine(LudoManager.RollCheatDice(int.Parse(GameObject.Find("cheatF").GetComponent<InputField>().text)));
        }
        else
        {
            StartCoroutine(LudoManager.RollDice());
        }
        // The roll coroutine has run only up to its first yield when this line reads the sprite,
        // so it shows whatever LudoManager reports at that moment.
        _image.transform.GetChild(0).GetComponent<Image>().sprite = LudoManager.GetDiceSprite();
    }

    public IEnumerator DiceRollAnimation(float seconds)
    {
        float progress = 0f;
        StartCoroutine(ChangeSprites(seconds));
        // Vector3.Lerp clamps t to 1, so while progress runs from 1 to 2 the button stays at
        // double size. At a TimeScale of 2.5, each half of that loop takes about 0.4 s, and the
        // shrink loop below takes about 0.4 s more.
        while (progress <= 2.0f)
        {
            _button.transform.localScale = Vector3.Lerp(_initialScale, _finalScale, progress);
            progress += Time.deltaTime * TimeScale;
            yield return null;
        }
        _button.transform.localScale = _finalScale;
        progress = 0f;
        while (progress <= 1.0f)
        {
            _button.transform.localScale = Vector3.Lerp(_finalScale, _initialScale, progress);
            progress += Time.deltaTime * TimeScale;
            yield return null;
        }
        _button.transform.localScale = _initialScale;
        // With six sprites and seconds = 1.2, this waits 0.1 s before the animator is switched
        // off.
        yield return new WaitForSeconds(seconds/(DiceSprites.Length*2));
        _animator.enabled = false;
        _button.enabled = true;
    }

    public IEnumerator DiceRollAnimationLocal(float seconds)
    {
        _button.GetComponent<Animator>().SetBool("roll", true);
        // The "roll" animation plays for a fixed second before the value is requested.
        yield return new WaitForSeconds(1);
        RollDice();
        _button.enabled = true;
        _button.GetComponent<Animator>().SetBool("roll", false);
    }

    IEnumerator ChangeSprites(float seconds)
    {
        // Shows the sprites from last to first, each for seconds/(TimeScale*2.8). With a TimeScale
        // of 2.5 that is seconds/7, so six sprites take 6/7 of seconds.
        for (var i = DiceSprites.Length-1; i >= 0; i--)
        { 
            gameObject.GetComponent<Image>().sprite = DiceSprites[i];
            yield return new WaitForSeconds(seconds/(TimeScale*2.8f));
        }
        _button.transform.localScale = _initialScale;
    }

    private void PlaySound()
    {
        AudioSource.PlayOneShot(AudioClip);
    }

    public void AskUserSelectionFromStack(Goti goti)
    {
        ActiveGoti = goti;
        Debug.Log("AskUserSelectionFromStack");
        LudoManager.StackSelectionRequired(this);
    }

    public bool TryPlayWithActiveGoti(int dice)
    {
        // If no goti was picked from a stack, nothing moves.
        if (ActiveGoti == null) return false;

        if (ActiveGoti.CanGoAhead(dice))
        {
            ActiveGoti.BeginMoving(dice);
            ActiveGoti = null;
            return true;
        }
        // The pick is cleared on failure too, so a stack selection gets one attempt only.
        ActiveGoti = null;
        return false;
    }

    public void AutoPlay()
    {
    }

    public void TryKill(Goti goti)
    {
        // A successful kill gives this player another turn.
        if (LudoManager.Kill(this, goti))
        {
            LudoManager.RepeatTurn();
        }
    }

    public bool AutoPlayWithValue(int value)
    {
        Goti foundGoti = null;
        var count = 0;
        foreach (var goti in Gotis)
        {
            if (!goti.CanGoAhead(value))
            {
                continue;
            }
            count++;
            foundGoti = goti;
        }

        // Moves a goti only when exactly one can advance by this value. If none can, or two or
        // more can, it returns false and moves nothing.
        if (count != 1)
        {
            return false;
        }

        if (foundGoti == null)
        {
            return false;

        }

        foundGoti.BeginMoving(value);
        return true;
    }

    public void TurnCompleted()
    {
        LudoManager.CheckTurn();
    }

    public void AddPlayerOnMap(Goti goti)
    {
        // The map slot is taken from the goti's own map index.
        LudoManager.AddPlayerOnMap(goti.GetMapIndex(), goti);
    }

    public void RemovePlayerFromMap(Goti goti)
    {
        LudoManager.RemovePlayerFromMap(goti.GetMapIndex(), goti);
    }

    public void GotiDone()
    {
        LudoManager.GotiDone(this);
    }

    public bool ShouldGoInWinTrack()
    {
        // The answer comes directly from LudoManager.HasKilledAnyOne for this player.
        return LudoManager.HasKilledAnyOne(this);
    }

    public bool IsPlayable(Goti goti)
    {
        return LudoManager.IsPlayable(goti);
    }
}

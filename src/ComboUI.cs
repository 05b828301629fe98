/*
 * Counts consecutive enemy hits made by the Player-tagged object and slides a combo panel into
 * view while the count is above one. Start subscribes to NPCEventMaster's damage event and
 * OnDestroy unsubscribes. Each hit resets a timer; Update advances that timer and, after three
 * seconds with no hit, clears the count and slides the panel back out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboUI : MonoBehaviour {

    /// <summary>
    /// Points to the instance that ran Awake most recently.
    /// </summary>
    public static ComboUI Instance;

    /// <summary>
    /// Seconds since the last counted hit; IncreaseComboCount sets it back to zero.
    /// </summary>
    float _resetComboTimer;
    int _comboCount;

    bool _showComboPanel;

    Text _comboText;

    private float _resetComboTime = 3;

    const string _comboKeyString = "Combo";

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        _comboText = GetComponentInChildren<Text>();
        NPCEventMaster.Instance.OnNPCDamaged += OnNPCDamaged;
    }

    void OnNPCDamaged(CharLife charLife, GameObject source, float damage)
    {
        if (source.CompareTag("Player"))
        {
            IncreaseComboCount();
        }
    }

    void OnDestroy()
    {
        // Unity's overloaded bool check stops the unsubscribe from touching an event master that
        // is already destroyed.
        if (NPCEventMaster.Instance)
        {
            NPCEventMaster.Instance.OnNPCDamaged -= OnNPCDamaged;
        }
    }

    // Update is called once per frame
    void Update () {

        // Example: hits at t=0 and t=2 give a count of 2 and show the panel; with no further hit,
        // the timer reaches 3 at about t=5, so the count returns to 0 and the panel closes.
        if (_resetComboTimer < _resetComboTime)
        {
            _resetComboTimer = _resetComboTimer + Time.deltaTime;
        }
        else
        {
            _comboCount = 0;
            if (_showComboPanel)
            {
                ClosePanel();
            }
        }

    }

    public void IncreaseComboCount()
    {
        _comboCount++;
        // The panel slides in only on the second hit of a run. Cancelling existing tweens first
        // stops a pending close tween from pulling the panel back out.
        if (!_showComboPanel && _comboCount > 1)
        {
            _showComboPanel = true;
            LeanTween.cancel(gameObject);
            LeanTween.moveX(GetComponent<RectTransform>(), -120, 0.3f);
        }
        _resetComboTimer = 0;
        _comboText.text = "Combo X " + _comboCount.ToString();
    }

    void ClosePanel()
    {
        // The panel waits one second before sliding off to x=185. _showComboPanel is cleared
        // straight away, so a new hit during that delay can slide the panel back in.
        LeanTween.moveX(GetComponent<RectTransform>(), 185, 0.3f).setDelay(1f);
        _showComboPanel = false;
    }
}

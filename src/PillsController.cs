/*
 * Manages a stock of pills saved in PlayerPrefs. Buying a pill spends gold, and using one spawns
 * the pill prefab and starts a countdown. Update ends the effect when the countdown runs out. The
 * count shown by PillsInventoryButton is refreshed after each change, and the trade trigger is
 * enabled when a saved flag is set. The static Instance lets other scripts, such as the trade
 * dialog, call BuyPill.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PillsController : MonoBehaviour
{
    [SerializeField] private float _timerCurrent;
    [SerializeField] private Text _timerUI;
    [SerializeField] private Text _pillsControllerInfo;
    [SerializeField] private bool _pillsTakeFlying;
    [SerializeField] private GameObject _pillsText;
    [SerializeField] private GameObject _pillsPrefab;
    [SerializeField] private int _pillsNumbers;
    [SerializeField] private GameObject _pillsTradeTrigger;
    /// <summary>
    /// Set by UsePill and cleared by Update when the effect ends; while it is true, a second pill
    /// cannot be used.
    /// </summary>
    private bool _pillActive;
    private GameObject _currentPills;
    public static PillsController Instance;
    [SerializeField] private float _timerMax = 60f;
    [SerializeField] private int _pillsCost = 200;
    [SerializeField] private float _changeFartor = 2f;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        CheckPillsTraider();
    }

    /// <summary>
    /// Enables the trade trigger when the saved flag is at least 1. It then reloads the pill count
    /// and writes 0 back when the saved value is zero or negative.
    /// </summary>
    public void CheckPillsTraider()
    {
        if ((PlayerPrefs.GetInt("PillsTraiderEnabled") >= 1) && (_pillsTradeTrigger != null))
        {
            _pillsTradeTrigger.SetActive(true);
        }
        else if (_pillsTradeTrigger == null)
        {
            Debug.Log("Pills Trade Trigger link null!");
        }

        _pillsNumbers = PlayerPrefs.GetInt("PillsNumbers");
        if (_pillsNumbers <= 0)
        {
            _pillsNumbers = 0;
            PlayerPrefs.SetInt("PillsNumbers", _pillsNumbers);
        }

        if (_pillsText != null)
        {
            _pillsText.GetComponent<PillsInventoryButton>().ChangePillsNumber(_pillsNumbers);
        }
    }   

    void Update()
    {
        // Counts down while a pill is active. Once the timer reaches 0 or below, the else branch
        // runs a single time: it tells the spawned pill to end its effect and clears the flag.
        if ((_pillActive) && (_timerCurrent > 0))
        {
            if (_timerUI != null)
            {
                _timerUI.gameObject.SetActive(true);
            }
            _timerCurrent -= Time.deltaTime;
            // Whole seconds are shown truncated; for example, 12.7 displays as 12.
            _timerUI.text = "" + (int)_timerCurrent;
        }
        else if (_pillActive)
        {
            _currentPills.GetComponent<PillStatistic>().EndPillActive(_pillsTakeFlying);
            if (_timerUI != null)
            {
                _timerUI.gameObject.SetActive(false);
            }
            _pillActive = false;
        }
    }

    public void BuyPill()
    {
        // With 250 gold and the default cost of 200, gold drops to 50 and the count rises by one.
        // With 150 gold, a no-money message shows for 5 seconds instead.
        if (AchievementsManager.CurrentGold >= _pillsCost)
        {
            AchievementsManager.RemoveGold(_pillsCost);
            _pillsNumbers++;
            PlayerPrefs.SetInt("PillsNumbers", _pillsNumbers);

            if (_pillsText != null)
            {
                _pillsText.GetComponent<PillsInventoryButton>().ChangePillsNumber(_pillsNumbers);
            }
        }
        else
        {
            StartCoroutine(NoGoldInfo());
        }
    }

    private IEnumerator NoGoldInfo()
    {
        _pillsControllerInfo.gameObject.SetActive(true);
        _pillsControllerInfo.text = XLocalization.Get("idNoMoney");
        yield return new WaitForSeconds(5f);
        _pillsControllerInfo.gameObject.SetActive(false);
        yield return null;
    }

    public void UsePill()
    {
        if ((_pillsNumbers > 0) && (!_pillActive))
        {
            _pillsNumbers--;

            if (_pillsText != null)
            {
                _pillsText.GetComponent<PillsInventoryButton>().ChangePillsNumber(_pillsNumbers);
            }

            PlayerPrefs.SetInt("PillsNumbers", _pillsNumbers);
            _currentPills = Instantiate(_pillsPrefab);
            _currentPills.GetComponent<PillStatistic>().PillActivation(_pillsTakeFlying, _changeFartor);
            // The timer restarts at the full duration, 60 seconds by default.
            _timerCurrent = _timerMax;
            _pillActive = true;
        }
    }
} 

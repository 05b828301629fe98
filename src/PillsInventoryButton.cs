/*
 * Shows the pill count as text on this object's Text component. It reads the saved count on Awake
 * and updates whenever PillsController passes a new number.
 */
using UnityEngine;
using UnityEngine.UI;

public class PillsInventoryButton : MonoBehaviour
{
    [SerializeField] private Text _textPillsNumber;

    void Awake()
    {
        _textPillsNumber = GetComponent<Text>();
        ChangePillsNumber(PlayerPrefs.GetInt("PillsNumbers"));
    }

    void Start()
    {
    }

    public void ChangePillsNumber(int pillsNumber)
    {
        // The component is fetched again here, so a call that arrives before this object's Awake
        // still has a Text to write to.
        _textPillsNumber = GetComponent<Text>();
        _textPillsNumber.text = "" + pillsNumber;
    }
}

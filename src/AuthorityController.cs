/*
 * Tracks an authority value saved in PlayerPrefs and shows it as the fill fraction of a UI image.
 * The panel appears once any increase has been recorded. Awake restores the saved state and Start
 * draws the first fill. AuthorityUp then increments the value, saves it and redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class AuthorityController : MonoBehaviour
{
    public static AuthorityController Instance;
    [SerializeField] private GameObject _authorityPanel;
    [SerializeField] private Image _authoritySlider;
    [SerializeField] private float _authorityCurrent;
    [SerializeField] private int _authorityStart;
    [SerializeField] private float _authorityMax = 7f;

    void Awake()
    {
        Instance = this;
        // A missing key reads as 0, and a negative saved value is raised to 0, so the fill never
        // starts below empty.
        _authorityCurrent = PlayerPrefs.GetFloat("AuthorityCurrent");
        if (_authorityCurrent < 0)
        {
            _authorityCurrent = 0;
        }

        _authorityStart = PlayerPrefs.GetInt("AuthorityStart");
        if (_authorityStart > 0)
        {
            _authorityPanel.SetActive(true);
        }
        else
        {
            _authorityPanel.SetActive(false);
        }
    }

    void Start()
    {
        // The fill is current divided by max; for example, 3 / 7 gives about 0.43.
        _authoritySlider.fillAmount = _authorityCurrent / _authorityMax;
    }

    public void AuthorityUp(int authorityStart)
    {
        _authorityStart = authorityStart;
        _authorityPanel.SetActive(true);
        // This stores 1 whatever argument is passed, so the next Awake shows the panel.
        PlayerPrefs.SetInt("AuthorityStart", 1);
        _authorityCurrent++;
        PlayerPrefs.SetFloat("AuthorityCurrent", _authorityCurrent);
        _authoritySlider.fillAmount = _authorityCurrent / _authorityMax;
    }
}

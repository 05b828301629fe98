/*
 * Hides the scene object named CasinoTrigger while this component exists, and shows it again when
 * this object is destroyed.
 */
using UnityEngine;

public class CasinoKostil : MonoBehaviour
{
    [SerializeField] private GameObject _permanentTrigger;

    void Awake()
    {
        // Find only returns active objects, so the lookup runs in Awake, before Start deactivates
        // the object.
        _permanentTrigger = GameObject.Find("CasinoTrigger");
    }

	void Start ()
    {
        if (_permanentTrigger != null)
        {
            _permanentTrigger.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (_permanentTrigger != null)
        {
            _permanentTrigger.SetActive(true);
        }
    }
}

/*
 * Moves this UI element between two anchored positions, depending on whether any watched
 * GameObject is active or any watched Image is enabled. Update polls that state every frame and
 * uses _isTopPosition to write the position only when the state flips, unless isDebug is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangePositionTargetGameObject : MonoBehaviour {

    [SerializeField]
    private GameObject[] targets;
    [SerializeField]
    private Image[] targetsImages;

    [SerializeField]
    private float bottomPosition = 15f;

    /// <summary>
    /// True once the element has been placed at the "up" position; this lets Update skip rewriting
    /// an unchanged position.
    /// </summary>
    private bool _isTopPosition;

	RectTransform _myRectTransform;

	public bool isDebug;
	public Vector3 test_anchoredPosition_up;
	public Vector3 test_anchoredPosition_down;

	void Awake(){
		_myRectTransform = GetComponent<RectTransform> ();
	}

    void Update()
    {
        // With isDebug set, the matching branch rewrites the position on every frame instead of
        // only on a change.
        if (IsSomeObjectActive())
        {
            if (!_isTopPosition || isDebug)
            {
                _isTopPosition = true;
                _myRectTransform.anchoredPosition = test_anchoredPosition_up;
            }
        }
        else if (_isTopPosition || isDebug)
        {
            _isTopPosition = false;
            _myRectTransform.anchoredPosition = test_anchoredPosition_down;
        }

    }

    /// <summary>
    /// Returns true on the first active target or enabled image, checking GameObjects before
    /// Images, and returns false when both arrays are empty.
    /// </summary>
    bool IsSomeObjectActive()
    {
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i].activeSelf)
            {
                return true;
            }
        }
        for (int i = 0; i < targetsImages.Length; i++)
        {
            if (targetsImages[i].enabled)
            {
                return true;
            }
        }
        return false;
    }

}

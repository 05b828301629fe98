/*
 * Swaps a UI Image between black and red sprites: when NPCEventMaster reports damage to an object
 * carrying GTAThirdPersonUserControl, the sprite turns red for _effectTime seconds, then back to
 * black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class FightingShadow : MonoBehaviour {
    private Image _image;

    [SerializeField]
    private Sprite _blackShadow;

    [SerializeField]
    private Sprite _redShadow;

    [SerializeField]
    private float _effectTime = 1.0f;

    void OnEnable() {
        // Restores black on re-enable, because disabling the object stops the coroutine before it
        // can reset the sprite.
        _image.sprite = _blackShadow;
    }

    private void Awake() {
        _image = GetComponent<Image>();
    }

    void Start () {
        NPCEventMaster.Instance.OnNPCDamaged += OnNpcDamaged;
    }

    private void OnNpcDamaged(CharLife charLife, GameObject source, float damage) {
        if (charLife.GetComponent<GTAThirdPersonUserControl>()) {
            StartCoroutine(StartEffectCoroutine());
        }
    }

    IEnumerator StartEffectCoroutine() {
        _image.sprite = _redShadow;
        yield return new WaitForSeconds(_effectTime);
        _image.sprite = _blackShadow;
    }
}

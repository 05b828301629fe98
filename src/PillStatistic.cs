/*
 * Applies a temporary pill effect to the player. PillActivation adds a tenth of the change factor
 * to four maximum stats, can enable flight, tweens the head bone larger and calls SitInCar(null,
 * false) with car detection off. EndPillActive subtracts the same stored amount, zeroes it and
 * reverses the flight, head and car-detection changes. The stored factor links the two calls, so
 * ending undoes the latest activation.
 */
using System.Collections;

using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class PillStatistic : MonoBehaviour
{
    private float _changeFactor;
    [SerializeField] private float _headScaleTime = 1f;
    [SerializeField] private float _scaleFactor = 2f;
    private GameObject _characterHead;

    void Start()
    {
        _characterHead = CharParameters_Kostil.inst.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head).gameObject;
    }

    public void PillActivation(bool flyingHero, float changeFactor)
    {
        // Stored so EndPillActive subtracts exactly what was added; a factor of 5 raises each
        // maximum by 0.5.
        _changeFactor = changeFactor;
        CharParameters_Kostil.inst.Max_health += _changeFactor / 10f;
        CharParameters_Kostil.inst.Max_speed += _changeFactor / 10f;
        CharParameters_Kostil.inst.Max_stamina += _changeFactor / 10f;
        CharParameters_Kostil.inst.Max_strangth += _changeFactor / 10f;

        if (flyingHero)
        {
            CharParameters_Kostil.inst.GetComponent<GTAThirdPersonCharacter>().canFly = true;
        }

        StartCoroutine(EnlargeHead());
        CharParameters_Kostil.inst.GetComponent<CarDetecting>().enabled = false;
        CharParameters_Kostil.inst.GetComponent<GTAThirdPersonCharacter>().SitInCar(null, false);
    }

    public void EndPillActive(bool flyingHero)
    {
        CharParameters_Kostil.inst.Max_health -= _changeFactor / 10f;
        CharParameters_Kostil.inst.Max_speed -= _changeFactor / 10f;
        CharParameters_Kostil.inst.Max_stamina -= _changeFactor / 10f;
        CharParameters_Kostil.inst.Max_strangth -= _changeFactor / 10f;
        // Zeroed so a second end call, such as the one from OnDestroy, subtracts nothing more.
        _changeFactor = 0f;

        if ((CharParameters_Kostil.inst.GetComponent<GTAThirdPersonCharacter>() != null) && (flyingHero))
        {
            CharParameters_Kostil.inst.GetComponent<GTAThirdPersonCharacter>().canFly = false;
        }

        StartCoroutine(NormalizeHead());
        CharParameters_Kostil.inst.GetComponent<CarDetecting>().enabled = true;
    }

    private IEnumerator EnlargeHead()
    {
        // Both head tweens start after a 0.1 second delay and run for _headScaleTime seconds.
        yield return new WaitForSeconds(0.1f);
        LeanTween.scale(_characterHead, new Vector3(_scaleFactor, _scaleFactor, _scaleFactor), _headScaleTime);
        yield return null;
    }

    private IEnumerator NormalizeHead()
    {
        yield return new WaitForSeconds(0.1f);
        LeanTween.scale(_characterHead, new Vector3(1, 1, 1), _headScaleTime);
        yield return null;
    }

    void OnDestroy()
    {
        // Restores stats and head size on destroy; flight is left unchanged because false is
        // passed.
        EndPillActive(false);
    }
}

/*
 * Hides a bomb model until the player enters this trigger. It then shows the model, detaches it
 * and destroys it after 10 seconds.
 */
using UnityEngine;

public class BombPlaced : MonoBehaviour
{
    [SerializeField] private GameObject _bombModel;

    void Start()
    {
        if (_bombModel != null)
        {
            _bombModel.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (_bombModel != null)
            {
                _bombModel.SetActive(true);
                // Once detached, the model no longer follows this object's transform or gets
                // destroyed along with it.
                _bombModel.transform.SetParent(null);
                Destroy(_bombModel, 10f);
            }
        }
    }
}

/*
 * Opens a buy-a-pill dialog when an enabled player controller enters this trigger. Confirming
 * calls BuyPill on the shared PillsController, and null is passed as the second callback.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class PillsTradeTrigger : MonoBehaviour
{
    /// <summary>
    /// The question is passed through XLocalization.Get before it is shown.
    /// </summary>
    [SerializeField] private string _question = "You want to buy a pill for 200 gold?";

    void OnTriggerEnter(Collider collider)
    {
        if ((collider.GetComponent<GTAThirdPersonUserControl>()) && (collider.GetComponent<GTAThirdPersonUserControl>().enabled == true))
        {
            DialogWindow.Show(XLocalization.Get(_question), PillsController.Instance.BuyPill, null);
        }
    }
}

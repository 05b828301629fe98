/*
 * Shows a modal reward dialog from one of two Resources prefabs, fills its texts and wires each
 * button to run the caller's callback and then close. While open it keeps the app paused; closing
 * unpauses it, removes its canvas from UIManager and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class GTADialogWindow : MonoBehaviour
{
    public Button acceptButton;
    public Button discardButton;
    public Text expText;
    public Text goldText;
    public Text titleText;
    public Text descrText;

    public delegate void AcceptHadler();

    public delegate void DiscardHandler();

    public static GTADialogWindow Show(string title, string descr, int goldAward, int xpAward, bool isBonus, AcceptHadler OnAccept = null, DiscardHandler OnDiscard = null)
    {

        GTADialogWindow prefab = Resources.Load<GTADialogWindow>(isBonus?"GTADialogWindow WithBonus" : "GTADialogWindow");
        GTADialogWindow dialog = Instantiate<GTADialogWindow>(prefab);
        UIManager.SetToFront(dialog.GetComponent<Canvas>());

        dialog.transform.localScale = Vector3.one;
        dialog.transform.SetAsLastSibling();

        GTAUIManager.Instance._missionAcceptWindow = dialog.GetComponent<UIManageblePanel>();
        GTAUIManager.Instance.UIType = UIPanelState.missionAccept;

        // Some prefabs may lack a discard button; each button is shown only when its callback is
        // given.
        if(dialog.discardButton)
        dialog.discardButton.gameObject.SetActive(OnDiscard != null);

        dialog.acceptButton.gameObject.SetActive(OnAccept != null);

        // Close runs after the callback, so the dialog is torn down even if the callback does
        // nothing.
        dialog.acceptButton.onClick.AddListener(()=> {
            if (OnAccept != null) OnAccept();
            dialog.Close();
        });

        if (dialog.discardButton)
        dialog.discardButton.onClick.AddListener(() => {
            if (OnDiscard != null) OnDiscard();
            dialog.Close();
        });

        dialog.descrText.text = descr;
        dialog.titleText.text = title;
        dialog.goldText.text = goldAward.ToString();
        dialog.expText.text = xpAward.ToString();

        AppInfo.Instance.Pause = true;

        return dialog;
    }

    void Update()
    {
        // Pause is set every frame, so it stays true while the dialog is active even if cleared
        // elsewhere.
        AppInfo.Instance.Pause = true;
    }

    void Close()
    {
        UIManager.Remove(GetComponent<Canvas>());
        AppInfo.Instance.Pause = false;
        // Disabling stops Update from re-pausing before Destroy takes effect at frame end.
        enabled = false;
        Destroy(gameObject);
    }
}

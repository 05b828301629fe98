/*
 * Creates a yes/no dialog from the DialogWindow resource and brings its canvas to the front. Each
 * button runs its callback, when one is given, and then closes the dialog, which removes the
 * canvas from UIManager and destroys the object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogWindow : MonoBehaviour
{
    [SerializeField] private Text _text;
    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    public static DialogWindow Show(string text, UnityAction onAccept, UnityAction onDiscard)
    {
        DialogWindow dialog = Instantiate(Resources.Load<DialogWindow>("DialogWindow"));
        UIManager.SetToFront(dialog.GetComponent<Canvas>());
        dialog._text.text = text;
        dialog._yesButton.onClick.AddListener(() => {
            if (onAccept != null) onAccept();
            dialog.Close();
        });
        dialog._noButton.onClick.AddListener(() => {
            if (onDiscard != null) onDiscard();
            dialog.Close();
        });
        return dialog;
    }

    void Close()
    {
        UIManager.Remove(GetComponent<Canvas>());
        Destroy(gameObject);
    }
}

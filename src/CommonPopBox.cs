/*
 * A two-button dialog: Start wires each button to run its stored callback, if any, and then hide
 * the dialog. SetTextAndCallback fills the labels and the callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonPopBox : MonoBehaviour
{
    public System.Action callBack_1;
    public System.Action callBack_2;
    public Text text_1;
    public Text text_2;
    public Text mainText;
    public Button button_1;
    public Button button_2;

    public void Start()
    {
        button_1.onClick.AddListener(() =>
        {
            // The callback is read at click time, so values set after Start still apply.
            callBack_1?.Invoke();
            this.gameObject.SetActive(false);
        });

        button_2.onClick.AddListener(() =>
        {
            callBack_2?.Invoke();
            this.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Callbacks are replaced, so calling this again on the same box runs only the new actions.
    /// </summary>
    public void SetTextAndCallback(string t1, string t2, string main, System.Action action_1, System.Action action_2)
    {
        text_1.text = t1;
        text_2.text = t2;
        mainText.text = main;
        callBack_1 = action_1;
        callBack_2 = action_2;

    }
}

/*
 * Keeps two child views in step with the Toggle, showing child 0 when off and child 1 when on, and
 * writes text into both views' labels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleChange : MonoBehaviour
{
    Toggle toggle;
    public string text;
    void Start()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(new UnityAction<bool>(ValueChange));
        // Start never calls ValueChange, so until the first change the visible view is whichever
        // one the hierarchy has active.
        transform.GetChild(0).GetChild(1).GetComponent<Text>().text = text;
        transform.GetChild(1).GetChild(1).GetComponent<Text>().text = text;
    }

    void Update()
    {

    }
    public void ValueChange(bool isOn)
    {//transform.GetChild(0)是关闭UI，transform.GetChild(1)是打开UI
        if (isOn)
        {
            transform.GetChild(0).gameObject.SetActive(false);//关闭UI
            transform.GetChild(1).gameObject.SetActive(true);//打开UI
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(true);//关闭UI
            transform.GetChild(1).gameObject.SetActive(false);//打开UI
        }

    }
}

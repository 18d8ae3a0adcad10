/*
 * Caches the panel's child input field and next button; Init must run before either reference is
 * used.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberPanel : MonoBehaviour
{
    private InputField numberInput;
    private Button btnNext;
    private Transform m_transform;
    public void Init()
    {
        m_transform = transform;
        numberInput = m_transform.Find("InputField").GetComponent<InputField>();
        btnNext = m_transform.Find("BtnNext").GetComponent<Button>();
    }
}

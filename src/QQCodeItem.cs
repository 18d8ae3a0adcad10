/*
 * One QQ group row: Init wires the copy button, SetData shows the name and number, and a click
 * copies the number to the system clipboard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QQCodeItem : MonoBehaviour {

    private Text QQText;

    private string qQCode;

    private GameObject icon;

    private Button btnCopy;

    public PopViewQQFeedback copySuccess;

    public void Init() {
        QQText = transform.Find("QQCode/Text").GetComponent<Text>();
        icon = transform.Find("QQCode/icon").gameObject;
        btnCopy = transform.Find("BtnCopy").GetComponent<Button>();
        btnCopy.onClick.AddListener(OnBtnCopyClick);
    }

    public void SetData(Hashtable hashtable) {
        qQCode = hashtable["number"].ToString();
        QQText.text = hashtable["name"].ToString() + " : " + qQCode;
       
        // The icon is shown only when ifFull is "1".
        icon.SetActive(hashtable["ifFull"].ToString() == "1");
    }

    private void OnBtnCopyClick() {
        GUIUtility.systemCopyBuffer = qQCode;
        // copySuccess must be assigned before a click, as PopViewQQFeedback does after Init.
        copySuccess.ShowCopySuccess();
    }
}

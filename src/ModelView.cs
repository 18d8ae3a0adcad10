/*
 * Awake calls Init, which does nothing; declares a Button field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModelView : MonoBehaviour
{
    Button button;
    void Awake(){
        Init();
    }

    public void Init(){
    }
}

/*
 * Rotates a model around its vertical axis while the pointer drags horizontally. Awake falls back
 * to the scene object ChatSceneModelNode, and the first drag takes that node's first child as the
 * model if none was assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ModelDrag : MonoBehaviour, IDragHandler
{
    public GameObject modelGameObject;
    public Transform model;
    [SerializeField]
    float speet = 1;

    void Awake(){
        if(modelGameObject == null){
            modelGameObject = GameObject.Find("ChatSceneModelNode");
        }
    }

    public void OnDrag(PointerEventData eventData){
        if(modelGameObject == null){
            return;
        }
        if(model == null){
            if(modelGameObject.transform.childCount == 0){
                return;
            }
            model = modelGameObject.transform.GetChild(0);
        }
        // The yaw changes by -speet times the horizontal drag delta; with speet 1, a 10-pixel drag
        // to the right turns the model by -10 degrees.
        model.transform.localEulerAngles += new Vector3(0, - speet * eventData.delta.x, 0);
    }
}

/*
 * A drag handler that moves a model vertically and spins it about y. The model comes from SetModel
 * or, when that is unset, from the first child of the node given to SetNode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomeModelDrag : MonoBehaviour ,IDragHandler
{
    [SerializeField] private float rotSpeed = 1;

    [SerializeField] private float moveSpeed = 1;
    [SerializeField] private Rect moveRect = new Rect(0,0,0,0);

    private Transform node;
    private Transform model;

    public void SetNode(Transform node)
    {
        this.node = node;
    }
    
    public void SetModel(Transform model)
    {
        this.model = model;
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (node == null&&model==null)
        {
            return;
        }

        if (model==null)
        {
            if (node.childCount==0)
            {
                return;
            }
            model = node.GetChild(0);
        }

        Vector3 pos = model.localPosition;
        // Vertical drag is clamped to moveRect's y range, e.g. y 0.8, delta 5 and speed 0.1 give
        // 1.3, which is clamped to a yMax of 1.
        pos.y += eventData.delta.y * moveSpeed;
        
        Debug.Log(pos);
        
        if (pos.y>moveRect.yMax)
        {
            pos.y = moveRect.yMax;
        }
        if (pos.y<moveRect.yMin)
        {
            pos.y = moveRect.yMin;
        }

        model.localPosition = pos;

        // Dragging right (positive delta.x) turns the model negatively about y.
        model.localEulerAngles += new Vector3(0, -rotSpeed * eventData.delta.x, 0);
    }
}

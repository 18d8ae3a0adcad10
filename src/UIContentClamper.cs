/*
 * Clamps the RectTransform's local x to [-maxX, minX] each LateUpdate. Initialize sets both bounds
 * and starts x at minX; before it runs, both bounds are zero and x is pinned to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class UIContentClamper : MonoBehaviour
{
    private float minX, maxX;

    void LateUpdate()
    {
        Vector3 localPosition = this.GetComponent<RectTransform>().localPosition;
        if (localPosition.x < -maxX)
        {
            this.GetComponent<RectTransform>().localPosition = new Vector3(-maxX, localPosition.y, localPosition.z);
        }
        else if (localPosition.x > minX)
        {
            this.GetComponent<RectTransform>().localPosition = new Vector3(minX, localPosition.y, localPosition.z);
        }
    }

    public void Initialize(float elementWidth, float size)
    {
        minX = elementWidth / 2f;
        // Example: width 100 and size 500 give minX 50 and maxX 650, so x stays within -650 to 50.
        maxX = size - minX + elementWidth * 2f;
        Vector3 localPosition = this.GetComponent<RectTransform>().localPosition;
        localPosition.x = minX;
        this.GetComponent<RectTransform>().localPosition = localPosition;
    }
}

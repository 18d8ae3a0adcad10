/*
 * Turns its object about Z by -360 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class UIAutoRot : MonoBehaviour
{
    private void Update()
    {
        this.gameObject.transform.Rotate(0, 0, Time.deltaTime * (-360));
    }
}

/*
 * Turns its object by -360 degrees per second about the z axis.
 */
using UnityEngine;
namespace GIFHead
{
    public class AutoRot : MonoBehaviour
    {
        void Update()
        {
            transform.Rotate(0, 0, Time.deltaTime * -360);
        }
    }
}

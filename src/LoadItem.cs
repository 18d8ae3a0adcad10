/*
 * Declares an Animation field and a Transform field, with an empty Awake.
 */
using UnityEngine;

public class LoadItem : MonoBehaviour
{
    new Animation animation;
    Transform loadIcon;

    void Awake(){
    }

}

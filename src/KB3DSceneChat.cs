/*
 * Keeps the first instance to wake as a static singleton; later instances leave GetInstance's
 * result unchanged.
 */
using UnityEngine;

public class KB3DSceneChat : MonoBehaviour
{
    static KB3DSceneChat _instance;
    private bool isInit;
    public static KB3DSceneChat GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        if (_instance == null)
            _instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
}

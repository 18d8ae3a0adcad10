/*
 * Scene singleton that loads the default male or female character model through GetAssetFromAAS,
 * parents it under the men or women child and resets its local transform. Once the model exists,
 * it requests a shared idle animator controller and assigns it to the model's Animator.
 * GetInstance falls back to finding the SexObject scene object if Awake has not yet run. Init only
 * hides the object.
 */
using UnityEngine;
public class SexModel : MonoBehaviour
{
    private static SexModel _instance;
    private Transform menTrans;
    private Transform womenTrans;
    public static SexModel GetInstance()
    {
        // Awake assigns the field, so this lookup only happens when GetInstance is called before
        // any Awake.
        if (_instance == null)
        {
            _instance = GameObject.Find("SexObject").GetComponent<SexModel>();
        }
        return _instance;
    }
    void Awake()
    {
        _instance = this;
    }
    public void SetMale()
    {
        menTrans = transform.Find("men");
        // The controller is requested inside the model callback because it is assigned to that
        // model's Animator.
        GetAssetFromAAS.GetInstantiateObj<GameObject>(StaticData.defaultMaleKey, (model) =>
        {
            model.transform.SetParent(menTrans);
            model.transform.localEulerAngles = Vector3.zero;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = new Vector3(1f, 1f, 1f);
            // 假设待机动作已存在Addressables中 下载动作
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(StaticData.standardAnim, (anim) =>
            {
                model.GetComponent<Animator>().runtimeAnimatorController = anim;
            });
        });
    }
    public void SetFemale()
    {
        womenTrans = transform.Find("women");
        GetAssetFromAAS.GetInstantiateObj<GameObject>(StaticData.defaultFemaleKey, (model) =>
        {
            model.transform.SetParent(womenTrans);
            model.transform.localEulerAngles = Vector3.zero;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = new Vector3(1f, 1f, 1f);
            // 假设待机动作已存在Addressables中 先下载动作
            GetAssetFromAAS.GetObject<RuntimeAnimatorController>(StaticData.standardAnim, (anim) =>
            {
                model.GetComponent<Animator>().runtimeAnimatorController = anim;
            });
        });
    }
    public void Init()
    {
        gameObject.SetActive(false);
    }
}

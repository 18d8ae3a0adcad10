/*
 * Shows a world-space tip button over an interaction spot, turns its canvas toward the main camera
 * every frame, and runs a stored callback when the button is clicked. A coroutine started in Start
 * counts down once per second; ShowTip resets that count to 3, and once it reaches zero while the
 * button is visible, HideTip fades the image out and then deactivates the button. Setting
 * IsHavePlayer to true hides the button at once. Setting it to false brings the button back.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InteractionPos : MonoBehaviour
{
     public string AnimName { get; private set; }
     public string ID { get; private set; }
     public string PosName { get; private set; }
     public string SceneAnim { get; private set; }
     public PosType PosType { get; private set; }
     public Vector3 AnimPos { get; private set; }
     public Vector3 AnimRotate { get; private set; }
     private bool m_IsHavePlayer;

     public bool IsHavePlayer
     {
          get => m_IsHavePlayer;
          set
          {
               m_IsHavePlayer = value;
               // An occupied spot hides its button immediately, with no fade.
               m_BtnTip.gameObject.SetActive(!value);
               if (!value && fadeDo == null) m_ImgTip.DOFade(1f, .3f); // back from a finished fade-out
          }
     }
     [SerializeField] private Transform m_UICanvas;
     public float m_CameraHeight = 1.5f;
     [SerializeField] private Button m_BtnTip;
     [SerializeField] private Image m_ImgTip;
     [SerializeField] private GameObject m_ObjPosShow;
     Tweener fadeDo;
     private int showSeconds = 3;

     void Awake ()
	{
		// These lookups replace any serialized references, so the prefab needs an ObjDir child and
		// a UICanvas child that holds a Button.
		m_ObjPosShow = transform.Find ("ObjDir").gameObject;
		m_UICanvas = transform.Find ("UICanvas");
		m_BtnTip = m_UICanvas.Find ("Button").GetComponent<Button> ();
		m_BtnTip.onClick.AddListener (OnClickTip);
		m_ImgTip = m_UICanvas.Find ("Button").GetComponent<Image> ();
		m_ObjPosShow.SetActive (false);
	}

     void Start()
     {
          StartCoroutine(HideTipInSec());
     }

	void LateUpdate ()
	{
		if (!Camera.main) {
			return;
		}
		m_UICanvas.GetComponent<Canvas> ().worldCamera = Camera.main;
		// LookAt points the canvas's forward axis at the camera. The 180-degree turn then makes
		// the readable front face the viewer.
		m_UICanvas.LookAt (Camera.main.transform);
		m_UICanvas.Rotate (new Vector3 (0, 180, 0));
     }

     public void Init (string id, string animName,PosType posType,string posName, string sceneAnim, Vector3 animPos, Vector3 animRotate)
     {
          ID = id;
          AnimName = animName;
          PosType = posType;
          PosName = posName;
          SceneAnim = sceneAnim;
          AnimPos = animPos;
          AnimRotate = animRotate;
     }

     System.Action m_ActClick;
     public void AddClickTip (System.Action actClick)
     {
          m_ActClick = actClick;
     }
     void OnClickTip ()
     {
          if (m_ActClick != null)
          {
               m_ActClick();
          }
     }
     public void ShowTip()
     {
          if (!m_BtnTip.gameObject.activeSelf)
          {
               // Stops any running fade, such as a fade-out from HideTip, so the fade-in starts
               // from a clean state.
               DOTween.Kill(m_ImgTip);
               m_BtnTip.gameObject.SetActive(true);
               m_ImgTip.DOFade(1f, .3f);
          }
          else
          {
               if(fadeDo != null){
                    // A fade-out is still running, so rewinding restores the alpha the image had
                    // before HideTip began.
                    m_ImgTip.DORewind();
               }
          }
          // Gives three more one-second ticks before the coroutine hides the tip.
          showSeconds = 3;
     }
     public void HideTip()
     {
          DOTween.Kill(m_ImgTip);
          // While fadeDo is non-null, a fade-out is in progress. It is cleared only when the fade
          // completes.
          fadeDo = m_ImgTip.DOFade(0f, .5f).OnComplete(() =>
          {
               m_BtnTip.gameObject.SetActive(false);
               fadeDo = null;
          });
     }

     IEnumerator HideTipInSec()
     {
          while (true)
          {
               yield return new WaitForSeconds(1);
               showSeconds--;
               // For example, after ShowTip the count goes 2, 1, 0, so the fade-out starts about
               // three seconds later.
               if(showSeconds <= 0)
               {
                    if (m_BtnTip.gameObject.activeSelf)
                    {
                         HideTip();
                    }
               }
          }
     }
}

/*
 * Sets up a character in the scene. Init builds a "PlayerUI" anchor and a name canvas on the Hips
 * bone. Each LateUpdate, the canvas is kept at the offset above its parent and turned toward the
 * main camera. AddChatMsg shows one chat bubble at a time, which fades out after three seconds.
 * Animator controllers are loaded through GetAssetFromAAS. AnimEnd waits a frame, resets the
 * transform and asks MapManage for the next animation for PosId.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 场景内玩家显示
/// </summary>
public class SceneCharacter : MonoBehaviour
{
    //Self
    private GameObject selfObj;
    /// <summary>
    /// Read in Init, so the PlayAnimation methods and AnimEnd need Init to have run first.
    /// </summary>
    private Animator animator;

    //UI Canvas
    [SerializeField] private Transform m_UICanvas = null;
    [SerializeField] private Text m_TxtNikcName = null;
    [SerializeField] private Vector3 m_Offset = Vector3.zero; //偏移量

    public string ID { get; private set; } = "";
    public string Nick { get; private set; } = "";
    public string PosId { get; set; } = "";
    public string Icon { get; private set; } = "";

    /// <summary>
    /// Reads and moves the PlayerUI anchor child, not this object's own transform.
    /// </summary>
    public Vector3 pos
    {
        get { return selfObj.transform.position; }
        set { selfObj.transform.position = value; }
    }

    public void Init(string id, string nick, string posId, string icon = "")
    {
        ID = id;
        Nick = nick;
        PosId = posId;
        Icon = icon;

        //挂点
        selfObj = new GameObject("PlayerUI");
        selfObj.transform.SetParent(this.transform);
        selfObj.transform.localPosition = Vector3.zero;

        // Falls back to the PlayerUI anchor when the model has no Armature/Hips bone.
        Transform hip = this.transform.Find("Armature/Hips");
        if (hip == null)
        {
            hip = selfObj.transform;
        }

        #region 初始化名字

        GameObject uiCanvas = GameObject.Instantiate(Resources.Load<GameObject>("SceneUI/CharactrtUICanvas"));
        m_UICanvas = uiCanvas.transform;
        m_UICanvas.SetParent(hip);
        // The canvas sits 2.5 units above its parent; SysUICanvas reapplies the same offset every
        // frame.
        m_Offset = new Vector3(0f, 2.5f, 0f);
        m_UICanvas.localPosition = m_Offset;
        m_TxtNikcName = m_UICanvas.Find("TxtNick").GetComponent<Text>();

        //Set UI Text
        m_TxtNikcName.text = nick;
        #endregion

        animator = this.GetComponent<Animator>();
    }

    public void ResetHegiht(float height)
    {
        m_UICanvas.localPosition = new Vector3(0, height, 0);
    }

    /// <summary>
    /// 重置父物体角度
    /// </summary>
    public void RestRot(Transform t)
    {
        // Copies only the rotation of t onto the PlayerUI anchor.
        selfObj.transform.rotation = t.rotation;
    }

    public List<Transform> allChatTransfom = new List<Transform>();

    /// <summary>
    /// The bubble that is currently shown and the coroutine fading it. Only one of each exists at a
    /// time.
    /// </summary>
    private CanvasGroup CG_TalkInfo = null;
    private Coroutine C_TaskInfo = null;

    /// <summary>
    /// 添加聊天
    /// </summary>
    /// <param name="t_TalkInfo"></param>
    public void AddChatMsg(Transform t_TalkInfo, bool isAudio = false)
    {
        t_TalkInfo.SetParent(m_UICanvas); //聊天信息的父物体设为UICanvas
        RectTransform t_TalkInfoRT = t_TalkInfo.gameObject.GetComponent<RectTransform>();//聊天信息的rect信息
        // The bubble is scaled, unrotated and raised 90 units on the canvas.
        t_TalkInfoRT.localScale = new Vector3(0.4f, 0.4f, 1f);//放缩
        t_TalkInfoRT.localRotation = Quaternion.Euler(0, 0, 0);//空间角度
        t_TalkInfoRT.anchoredPosition3D = new Vector3(0, 90, 0);//锚点偏移
        if (!isAudio)
        {
            // Only text bubbles have their TextBG margins adjusted; audio bubbles keep their own
            // layout.
            RectTransform t_TextBg = t_TalkInfo.Find("TextAndBG/TextBG").gameObject.GetComponent<RectTransform>();
            t_TextBg.offsetMin = new Vector2(-27, -29);
            t_TextBg.offsetMax = new Vector2(27, 5);
        }
        //将任务框进行自动销毁

        //若存在正在播放的文字UI  则将中断Coroutine 并立刻销毁UI
        if (C_TaskInfo != null)
        {
            // Stopping the old coroutine first means it cannot later destroy its bubble or clear
            // C_TaskInfo after the new one starts.
            StopCoroutine(C_TaskInfo);
            DestroyImmediate(CG_TalkInfo.gameObject);
        }
        CG_TalkInfo = t_TalkInfoRT.gameObject.AddComponent<CanvasGroup>();
        C_TaskInfo = StartCoroutine(IEAutoHidePoupu(CG_TalkInfo));//协程
    }

    /// <summary>
    /// The bubble is held at full alpha for 3 seconds. It then loses 1 alpha per second until below
    /// 0.1, so it is destroyed after about 3.9 seconds.
    /// </summary>
    private IEnumerator IEAutoHidePoupu(CanvasGroup cg)
    {
        cg.alpha = 1f;
        yield return new WaitForSeconds(3f);
        while (cg.alpha >= 0.1f)
        {
            cg.alpha -= Time.deltaTime;
            yield return null;
        }
        Destroy(cg.gameObject);
        // Cleared so the next AddChatMsg has no old bubble to destroy.
        C_TaskInfo = null;
    }

    void LateUpdate()
    {
        SysUICanvas();
    }

    /// <summary>
    /// ui 面向摄像机
    /// </summary>
    void SysUICanvas()
    {
        if (!Camera.main)
        {
            return;
        }

        if (m_UICanvas)
        {
            // Sets the world position from the parent plus m_Offset, so any local position set
            // elsewhere on the canvas is replaced each frame.
            m_UICanvas.transform.position = m_UICanvas.transform.parent.position + m_Offset;
            m_UICanvas.LookAt(Camera.main.transform);
            // LookAt points the canvas's forward axis at the camera. The 180° turn makes its front
            // face the camera so the text reads correctly.
            m_UICanvas.Rotate(new Vector3(0, 180, 0));
        }
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayAnimation(string aniType)
    {
        // The controller is loaded by key, and the callback assigns each loaded result.
        GetAssetFromAAS.GetObject<RuntimeAnimatorController>(aniType, delegate (RuntimeAnimatorController anim)
        {
            animator.runtimeAnimatorController = anim;
        });
    }

    public void PlayAnimation(string aniType, Vector3 pos)
    {
        GetAssetFromAAS.GetObject<RuntimeAnimatorController>(aniType, delegate (RuntimeAnimatorController anim)
        {
            // The position changes only when the controller arrives, together with the new
            // animation.
            this.transform.position = pos;
            animator.runtimeAnimatorController = anim;
        });
    }

    public void PlayAnimation(RuntimeAnimatorController anim)
    {
        // Clearing first makes the assignment a change even when anim is already the current
        // controller.
        animator.runtimeAnimatorController = null;
        animator.runtimeAnimatorController = anim;
    }

    private Action m_ActClickTip;

    /// <summary>
    /// Replaces any earlier click action; only one is kept.
    /// </summary>
    public void AddClickTipAction(Action actClick)
    {
        m_ActClickTip = actClick;
    }

    /// <summary>
    /// 点击获取信息
    /// </summary>
    private void OnClickTip()
    {
        Debug.Log("Click Player");
        if (m_ActClickTip != null)
        {
            m_ActClickTip();
        }
    }

    /// <summary>
    /// 动画结束
    /// </summary>
    public void AnimEnd()
    {
        // The Animator is turned off so it does not drive the transform during the frame before
        // the reset coroutine puts it back.
        Debug.Log("AnimEnd!!!!");
        //1.暂时关闭动画状态机
        animator.enabled = false;
        //下一帧
        StartCoroutine(ResetPlayerPosAndAnim());
    }

    //新增协程，将player动画复位到初始状态
    private IEnumerator ResetPlayerPosAndAnim()
    {
        // Waits one frame before the transform reset and before the Animator is turned back on.
        yield return 0;
        this.transform.localPosition = Vector3.zero;
        this.transform.localEulerAngles = Vector3.zero;
        animator.enabled = true;
        // The next animation is chosen by MapManage from this character's PosId.
        PlayAnimation(MapManage.GetInstance().GetInteractionAnimName(PosId));
        //场景动画
        MapManage.GetInstance().ResetSceneAnim(PosId, animator);
        //权宜之计 来源+To+归属是动画进行点击回调用于瞬间还原相机为跟随状态 
        if (MapManage.IsInAction)
            MapManage.GetInstance().ResetCamearToForward(this.transform, global::CameraPosType.Def, 0.6f);
        //重置动画锁
        MapManage.IsInAction = false;
    }
}

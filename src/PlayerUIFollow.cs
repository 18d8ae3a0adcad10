/*
 * Keeps an avatar button above a world-space target, clamped inside a 750×1334 window in local UI
 * units. Init finds the button and image, then hides the button. SetPlayer picks the target and
 * head image. Each LateUpdate places the button 2.5 units above the target, or hides it when no
 * target is set. Init must run before the first LateUpdate, because LateUpdate reads
 * m_BtnPlayerUI.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIFollow : MonoBehaviour
{
    [SerializeField] private Transform m_Taget = null;
    [SerializeField] private Button m_BtnPlayerUI = null;
    [SerializeField] private RawImage m_RIHead;
    [SerializeField] private Vector2 m_WindowSize = Vector3.zero;
    [SerializeField] private Vector2 m_ImgSize = Vector2.zero;
    [SerializeField] private Vector2 m_LimitY = Vector2.zero;

    private Action m_ActClick;

    public void Init()
    {
        m_BtnPlayerUI = transform.Find("Player").GetComponent<Button>();
        m_RIHead = transform.Find("Player/RIHead").GetComponent<RawImage>();
        m_BtnPlayerUI.onClick.AddListener(OnClickBtnPlayer);
        // The button image's size is used to keep the whole image inside the window when clamping.
        m_ImgSize = new Vector2(m_BtnPlayerUI.image.rectTransform.rect.width, m_BtnPlayerUI.image.rectTransform.rect.height);
        m_WindowSize = new Vector2(750, 1334);
        // x raises the lower y limit and y shifts the upper one, giving extra room at the bottom
        // and top of the window.
        m_LimitY = new Vector2(130, -120);
        m_BtnPlayerUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// 点击头像
    /// </summary>
    private void OnClickBtnPlayer()
    {
        if (m_ActClick != null)
        {
            m_ActClick();
        }
    }

    /// <summary>
    /// 添加点击回调
    /// </summary>
    public void AddBtnPlayerCallBack(Action act)
    {
        m_ActClick = act;
    }

    /// <summary>
    /// 设置头像
    /// </summary>
    /// <param name="taget">跟随目标</param>
    /// <param name="head">头像 url</param>
    public void SetPlayer(Transform taget, string head)
    {
        m_Taget = taget;
        // The texture loads asynchronously. The RawImage check covers the case where it was
        // destroyed before the load finished.
        Tools.GetSingleton().LoadWWWTexture(head, delegate (Texture t2d)
        {
            if (m_RIHead)
            {
                m_RIHead.texture = t2d;
            }
        });
    }

    /// <summary>
    /// 设置头像
    /// </summary>
    /// <param name="taget"></param>
    /// <param name="head"></param>
    public void SetPlayer(Transform taget, Texture2D head)
    {
        m_Taget = taget;
        // A null texture keeps the previous head image.
        if (head)
        {
            m_RIHead.texture = head;
        }
    }

    private void LateUpdate()
    {
        // A target that is null or destroyed counts as false, so the button hides.
        if (m_Taget)
        {
            if (!m_BtnPlayerUI.gameObject.activeSelf)
            {
                m_BtnPlayerUI.gameObject.SetActive(true);
            }

            // The target position is raised 2.5 units before being converted to screen space.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(m_Taget.position + new Vector3(0, 2.5f, 0));
            m_BtnPlayerUI.transform.position = screenPos;

            // After the world position is set, the local position is clamped. For example, with a
            // 100×100 image, x stays in [-325, 325] and y in [-487, 497] (-667+50+130 and
            // 667-50-120).
            Vector3 posLocal = m_BtnPlayerUI.transform.localPosition;
            Vector2 limitY = m_LimitY;
            posLocal = new Vector3(
            Mathf.Clamp(posLocal.x, -m_WindowSize.x / 2 + m_ImgSize.x / 2, m_WindowSize.x / 2 - m_ImgSize.x / 2),
            Mathf.Clamp(posLocal.y, -m_WindowSize.y / 2 + m_ImgSize.y / 2 + limitY.x, m_WindowSize.y / 2 - m_ImgSize.y / 2 + limitY.y),
            0f);
            m_BtnPlayerUI.transform.localPosition = posLocal;
        }
        else
        {
            if (m_BtnPlayerUI.gameObject.activeSelf)
            {
                m_BtnPlayerUI.gameObject.SetActive(false);
            }
        }
    }
}

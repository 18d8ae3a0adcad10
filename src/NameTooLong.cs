/*
 * Fits a row made of an icon and a name to its content, or, when the row is wider than maxWidth,
 * clamps it and scrolls the name left inside a mask like a marquee. A coroutine started on each
 * enable re-measures the row every 0.02 seconds, so later size changes to the text are picked up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NameTooLong : MonoBehaviour
{
    [SerializeField]
    float maxWidth = 100;
    [SerializeField]
    float speet = 1;
    [SerializeField]
    float space = 1;
    /// <summary>
    /// Counted in 0.02-second ticks, so the default of 100 holds the name still for about 2 seconds
    /// before it scrolls.
    /// </summary>
    [SerializeField]
    int dwellTime = 100;
    [SerializeField]
    float outSize = 100;
    [SerializeField]
    RectTransform name;
    [SerializeField]
    RectTransform icon;
    [SerializeField]
    RectTransform mask;
    RectTransform m_rectTransform;
    float width;
    
    void OnEnable(){
        m_rectTransform = GetComponent<RectTransform>();
        StartCoroutine(NameLenghtSet());
    }

    IEnumerator NameLenghtSet(){
        int time = dwellTime;
        while(true){
            width = icon.rect.width + name.rect.width + space;
            if(width > maxWidth){
                m_rectTransform.sizeDelta = new Vector2(maxWidth, m_rectTransform.sizeDelta.y);
                mask.sizeDelta = new Vector2(maxWidth - icon.rect.width - space, mask.sizeDelta.y);
                if(time <= 0){
                    name.anchoredPosition -= new Vector2(speet, 0);
                }else{
                    time--;
                }
                // The name snaps back and waits again once it passes this bound; with width 100,
                // name 150, icon 20, space 1 and outSize 100, the bound is -171, reached after 172
                // ticks at speet 1.
                if(name.anchoredPosition.x < m_rectTransform.rect.width - name.rect.width - icon.rect.width - space - outSize){
                    name.anchoredPosition = Vector2.zero;
                    time = dwellTime;
                }
            }else{
                // When everything fits, the row takes the measured width and the mask shows the
                // whole name unscrolled.
                m_rectTransform.sizeDelta = new Vector2(width, m_rectTransform.sizeDelta.y);
                mask.sizeDelta = new Vector2(name.rect.width, mask.sizeDelta.y);
                name.anchoredPosition = Vector2.zero;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }
}

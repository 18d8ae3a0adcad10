/*
 * Combines three SelectBox columns into a year, month and day picker. Init fills years from 1900
 * to the current year, months 1 to 12 and days 1 to 31, then on the next frame moves the year
 * column to index 121. Each frame, Update checks the year and month indices and, when either
 * changes, resizes the day column to that month's length. GetDate turns the three indices back
 * into a dotted date string. Forbidden and StartUsing switch snapping on all three columns at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UI = UnityEngine.UI;
using DG.Tweening;
public class TimeSelectBox : MonoBehaviour
{
    [SerializeField] private GameObject text;
    #region 基础参数
    [SerializeField] private int minYear = 1900;
    [SerializeField] private float offset = 100;
    Transform yearContent; Transform monthContent; Transform dayContent;
    Transform m_transform;
    Text[] years; Text[] months; Text[] days;
    int currentYear; int currentMonth; int currentDay;
    SelectBox yearSelectBox; SelectBox monthSelectBox; SelectBox daySelectBox;
    #endregion
    #region 事件
    int year, month, day;
    bool isDrag = true;
    bool isRow = true;
    #endregion
    [SerializeField] private bool isDebug;
    void Awake()
    {

    }
    public void Init()
    {
        m_transform = transform;
        currentYear = DateTime.Now.Year;
        currentMonth = DateTime.Now.Month;
        currentDay = DateTime.Now.Day;
        Debug.Log(currentYear + " " + currentMonth + " " + currentDay);
        yearSelectBox = m_transform.Find("Year").GetComponent<SelectBox>();
        yearSelectBox.Init();
        yearSelectBox.SetSelectRange(1900, currentYear);
        monthSelectBox = m_transform.Find("Month").GetComponent<SelectBox>();
        monthSelectBox.Init();
        monthSelectBox.SetSelectRange(1, 12);
        daySelectBox = m_transform.Find("Day").GetComponent<SelectBox>();
        daySelectBox.Init();
        daySelectBox.SetSelectRange(1, 31);
        StartCoroutine(DelaySetting());
    }
    IEnumerator DelaySetting()
    {
        // Deferred by one frame after Init, by which point the year column's range has been built.
        yield return null;
        yearSelectBox.SetSelectIndex(121);
    }
    /// <summary>
    /// 禁止滑动
    /// </summary>
    public void Forbidden() { yearSelectBox.isAnim = true; monthSelectBox.isAnim = true; daySelectBox.isAnim = true; }
    /// <summary>
    /// 允许滑动
    /// </summary>
    public void StartUsing() { yearSelectBox.isAnim = false; monthSelectBox.isAnim = false; daySelectBox.isAnim = false; }
    /// <summary>
    /// Gregorian month length: February has 29 days in years divisible by 4 but not by 100, or
    /// divisible by 400, so 2000 gives 29 and 1900 gives 28. Any month outside 1 to 12 returns -1.
    /// </summary>
    int GetDayCount(int year, int month)
    {
        switch (month)
        {
            case 2:
                if (year % 4 == 0 && year % 100 != 0) { return 29; }
                if (year % 400 == 0) return 29;
                return 28;
            case 1: case 3: case 5: case 7: case 8: case 10: case 12: return 31;
            case 4: case 6: case 9: case 11: return 30;
            default: return -1;
        }
    }
    void OnGUI()
    {
        if (!isDebug)
            return;
        // Debug button that logs the three raw column indices.
        if (GUILayout.Button("输出时间"))
        {
            Debug.Log(yearSelectBox.CurrentIndex);
            Debug.Log(monthSelectBox.CurrentIndex);
            Debug.Log(daySelectBox.CurrentIndex);
            Debug.Log(yearSelectBox.CurrentIndex + " " + monthSelectBox.CurrentIndex + " " + daySelectBox.CurrentIndex);
        }
        if (GUILayout.Button("输出时间"))
        {
            yearSelectBox.SetSelectIndex(121);
        }
    }
    public string GetDate()
    {
        // Indices are zero-based, so year index 0 maps to minYear, and the month and day each add
        // 1; with minYear 1900, indices 100, 1 and 14 give 2000.2.15.
        return (yearSelectBox.CurrentIndex + minYear) + "." + (monthSelectBox.CurrentIndex + 1) + "." + (daySelectBox.CurrentIndex + 1);
    }
    void Update()
    {
        // The day column changes only when the cached indices differ. Both caches start at 0, so
        // nothing resizes while both columns stay at index 0. Year index 100 with month index 1
        // calls ChangeSelectRange(1, 29).
        if (year != yearSelectBox.CurrentIndex || month != monthSelectBox.CurrentIndex)
        {
            year = yearSelectBox.CurrentIndex; month = monthSelectBox.CurrentIndex;
            daySelectBox.ChangeSelectRange(1, GetDayCount(year + minYear, month + 1));
        }
    }
}

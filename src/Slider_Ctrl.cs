/*
 * Scrolls a card column by 290 × NowMainValue × slider value: with 3 and 0.5 it moves to 435.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slider_Ctrl : MonoBehaviour
{
    public RectTransform MovieGroups;
    public Slider me;
    public int[] MoiveValue;
    public int NowMainValue;

    public void OnDrag()
    {
        MovieGroups.anchoredPosition = new Vector3(0, 290 * NowMainValue*me.value, 0);
    }
 }

/*
 * Sizes a three-part title frame around a text rect: the middle image widens with the text and the
 * side images sit just outside it.
 */
using UnityEngine;

public class M_MainTitle_Ctrl : MonoBehaviour
{
    public static M_MainTitle_Ctrl instance;

    public RectTransform MainTxt_Rext;
    public RectTransform R_Image;
    public RectTransform L_Image;
    public RectTransform M_Image;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
    }

    public void CtrlTitleBG()
    {
        // For a text width of 600, the middle image is 940 wide, the right image sits at x 520 and
        // the left image at -520.
        M_Image.sizeDelta = new Vector2(MainTxt_Rext.sizeDelta.x + 340, 137.2f);
        R_Image.anchoredPosition = new Vector2(MainTxt_Rext.sizeDelta.x / 2 + 220, 0);
        L_Image.anchoredPosition = new Vector2(-MainTxt_Rext.sizeDelta.x / 2 - 220, 0);
        Debug.Log("Done");
    }
}

/*
 * At Start, sets the cell size of the three grids from MainButtonSize and of gg_one from
 * MainButtonSize_One.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartCtrlUI : MonoBehaviour
{
    public GridLayoutGroup[] gg;
    public GridLayoutGroup gg_one;
    private void Start()
    {
        for(int i = 0; i < 3; i++)
        {
            gg[i].cellSize = LocalSetting.Default.MainButtonSize;
        }
        gg_one.cellSize = LocalSetting.Default.MainButtonSize_One;
    }


}

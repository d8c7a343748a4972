/*
 * Pauses the grid camera's dragging when the item at pauseIndex is initialized. Setting stopPause
 * resumes it on the next Update and clears the flag.
 */
using UnityEngine;

namespace NorneFen.UI {
public class UIGridTestItem : UIGridItem
{
    public int pauseIndex = 808;
    public bool stopPause;

    protected override void InitItem()
    {
        base.InitItem();
        
        if(itemData.index == pauseIndex)
        {
            (mGrid as UIGridTest).draggableCamera.isPaused = true;
        }
    }

    void Update()
    {
        if(stopPause)
        {
            stopPause = false;
            (mGrid as UIGridTest).draggableCamera.isPaused = false;
        }
    }
}
}

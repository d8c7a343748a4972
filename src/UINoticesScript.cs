/*
 * On click, passes the string "openNotice" to a helper's platform call.
 */
using UnityEngine;

public class UINoticesScript : MonoBehaviour
{
    void OnClick()
    {
        AlvaraHelper.AndoirdCall("openNotice");
    }
}

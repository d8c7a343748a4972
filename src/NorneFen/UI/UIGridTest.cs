/*
 * Fills the grid with testRows by testColumns items after base setup; the default is 100 by 1.
 */
using UnityEngine;

namespace NorneFen.UI {
public class UIGridTest : UIGrid
{
    public int testRows = 100;
    public int testColumns = 1;

    protected override void Start()
    {
        base.Start();

        rows = testRows;
        columns = testColumns;
        InitList();
    }

}
}

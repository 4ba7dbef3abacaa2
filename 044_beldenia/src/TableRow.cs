using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Row of an annotation table: one header cell plus data cells that can be hidden together.
/// </summary>
public class TableRow : MonoBehaviour
{
    public TableColumn head;
    public List<TableColumn> column;


    /// <summary>
    /// Shows/Hides the visibility of a row's column.
    /// </summary>
    public void ToggleComulnVisibility(bool state)
    {
        foreach (TableColumn i in column)
        {
            // Only data cells are toggled; the head cell keeps its current active state.
            i.gameObject.SetActive(state);
        }
    }
}

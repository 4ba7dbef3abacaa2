/*
 * Holds a head column and a list of columns, and shows or hides the listed columns together.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableRow : MonoBehaviour {

    public TableColumn head;

    public List<TableColumn> column;

    /// <summary>
    /// Only the listed columns change; head keeps its current active state.
    /// </summary>
    public void ToggleComulnVisibility(bool state)
    {
        foreach(TableColumn comulmn in column)
        {
            comulmn.gameObject.SetActive(state);
        }
    }
}

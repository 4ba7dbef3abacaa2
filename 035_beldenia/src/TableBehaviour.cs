using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class TableBehaviour : MonoBehaviour
{
    public delegate void Table(TableRow row);

  
    public List<TableRow> tableRows; //tablerows we saved

   [SerializeField]
    private Color highlightColor = new Color(1f, 1f, 1f); //new color for headrow

    public Dictionary<TableRow, bool> tableRowVisibility; //stores which tableheads are closed and which are open

    public Color headcolor; //headrowcolor we saved
        
    public event Table OnTableUpdate;

    private void Awake()
    {
        // tableRows must be non-empty. The first row's head colour becomes the default.
        headcolor = tableRows[0].head.hintergrund.color;

        tableRowVisibility = new Dictionary<TableRow, bool>();
    }


    //get the headrow onclick and invoke then all rows
    public void StartTable()
    {

        // Call this only once. A second call would add TableUpdate again, so each toggle would
        // flip twice. Dictionary.Add would also throw on the repeated rows.
        OnTableUpdate += TableUpdate;
       
        foreach (TableRow row in tableRows)
        {
           
            // Every row starts open.
            tableRowVisibility.Add(row, true);

            // Each listener captures its own row, because foreach gives a fresh variable on each
            // pass.
            row.head.GetComponent<Button>().onClick.AddListener(delegate { OnTableUpdate(row); });
        }
    }
    /// <summary>
    /// on the event openings and closings, we decide if which row should be displayed
    /// </summary>
    /// <param name="_row"></param>

    public void TableUpdate(TableRow _row)
    {
        // The row must have been registered by StartTable, otherwise the lookup throws.
        tableRowVisibility[_row] = !tableRowVisibility[_row];

        if (tableRowVisibility[_row] == true)
        {
            _row.head.hintergrund.color = headcolor;
            _row.ToggleComulnVisibility(true);
        }
        else
        {
            _row.head.hintergrund.color = highlightColor;
            _row.ToggleComulnVisibility(false);
        }
    }

    /// <summary>
    /// decides which row should be displayed if in desktop or vr
    /// </summary>
    public void UpdateCanvas(RenderMode mode)
    {
        
        foreach (TableRow row in tableRows)
        {

            // Only world-space canvases hide closed rows. Other render modes always show every
            // row.
            if (mode == RenderMode.WorldSpace)
            {

                if (tableRowVisibility[row] == true)
                {
                    row.gameObject.SetActive(true);
                }
                else
                {
                    row.gameObject.SetActive(false);
                }


            }
            else
            {
                row.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// changes the headcolor
    /// </summary>
    /// <param name="color"></param>
    public void SetHeadColor(Color color)
    {
        headcolor = color;
        // Recolours closed rows as well, so their highlight is lost until they are toggled again.
        foreach (TableRow tableRow in tableRows)
        {
            tableRow.head.hintergrund.color = color;
        }

    }
}

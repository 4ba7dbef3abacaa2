/*
 * Builds an information panel from the TriLib metadata on the parent object. On Start,
 * InitiateInformation picks the keys to show: the semicolon-separated INF_SELECT value if the
 * parent has one, otherwise every metadata key. It then looks up each key's value and passes the
 * header, keys and values to InitMe. InitMe fills the template row and clones it once for each
 * further key. Update turns the panel to copy the rotation of the object given to LookAt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RENDABEX.i4MEETING.RadialMenu;
using TriLib;
using TMPro;
using System.Linq;

public class RENDABEXInformationTable : MonoBehaviour
{
    List<string> kategorie = new List<string>();
    List<string> value = new List<string>();
    Stack<AssimpMetadataCollection> _stck = new Stack<AssimpMetadataCollection>();

    [SerializeField]
    GameObject HeaderEle;
    
    [SerializeField]
    GameObject ItemRow;
    
    float scaleWertx = 0;
    float scaleWerty = 0;
    float scaleWertz = 0;

    GameObject looking;
    GameObject game;

    int rowCount = 0;

    public void LookAt(GameObject lookingAT)
    {
        looking = lookingAT;
    }

    private void Start()
    {
        InitiateInformation();
    }

    public void InitiateInformation()
    {

        kategorie.Clear();
        value.Clear();

        _stck.Clear();
        // The parent's metadata is searched for the INF_SELECT key list.
        _stck.Push(transform.parent.GetComponent<AssimpMetadataCollection>());

        game = this.gameObject;
        AssimpMetadataCollection _metaData;
        AssimpMetadata data = new AssimpMetadata();

        // Nothing is pushed inside the loop, so it runs once, over the single collection pushed
        // above.
        while (_stck.Count > 0)
        {
            _metaData = _stck.Pop();
            game = _metaData.gameObject;

            if (_metaData.TryGetValue("INF_SELECT", out data))
            {
                kategorie.Clear();
                // Example: an INF_SELECT value of "Type;Material" gives the keys Type and
                // Material; a trailing ';' would add an empty key.
                kategorie = data.MetadataValue.ToString().Split(';').ToList();
            }
        }

        if (kategorie.Count == 0)
        {
            foreach (AssimpMetadata dataEle in transform.parent.GetComponent<AssimpMetadataCollection>().Values)
            {
                kategorie.Add(dataEle.MetadataKey);
            }

        }

        //fill data with relevant metadata
        AssimpMetadata data2 = new AssimpMetadata();
        // Values are added in key order, so index i pairs a key with its value in InitMe.
        for (int i = 0; i < kategorie.Count; i++)
        {
            transform.parent.GetComponent<AssimpMetadataCollection>().TryGetValue(kategorie[i], out data2);
            value.Add(data2.MetadataValue.ToString());
        }

        // Example: a parent named "Pump(Clone)" gives the header "Pump".
        InitMe(transform.parent.name.Split('(')[0], kategorie.ToArray(), value.ToArray());

    }

    void Update()
    {
        if (looking != null)
        {
            // The panel copies the viewer's rotation rather than pointing toward it.
            transform.rotation = looking.transform.rotation;
        }
        _ = RENDABEXRadialMenuManager.Instance.currentMode;
    }

    public void InitMe(string header, string[] kategorie, string[] infos)
    {

        HeaderEle.GetComponentInChildren<TextMeshProUGUI>().text = header;

        // With no keys, only the header changes and the template row keeps its existing text.
        if (kategorie.Length == 0) return;

        // Each row's first child holds the key label at child index 1 and the value at child index
        // 3.
        ItemRow.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = kategorie[0] + ": ";
        ItemRow.transform.GetChild(0).GetChild(3).GetComponent<TextMeshProUGUI>().text = infos[0];
        rowCount++;
        while (kategorie.Length > rowCount)
        {
            // Clones share the template's parent, so three keys give the template row plus two
            // cloned rows.
            GameObject temp = Instantiate(ItemRow, ItemRow.transform.parent);
            temp.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = kategorie[rowCount] + ": ";
            temp.transform.GetChild(0).GetChild(3).GetComponent<TextMeshProUGUI>().text = infos[rowCount];

            rowCount++;
        }
    }
}

/*
 * Builds a fixed object mapping table. Data fills the CSVObjectMapping created in the constructor
 * with fourteen entries and returns that same object, which ObjectMapping also exposes. Each entry
 * has a type of grp or obj, a pattern that serves as its key, a prefab or material name, a command
 * of create, material or replace, and ten parameters. Entries go in through AddEnt2Dict, which
 * keeps the first entry for each pattern, so calling Data again adds nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MappingDict 
{
    /// <summary>
    /// Keyed by each entry's Pattern; the same instance is returned by both ObjectMapping and Data.
    /// </summary>
    private CSVConfiguration.CSVObjectMapping dictObjectMapping;
    string pattern, type, prefab, command;
    List<System.Object> parameter;

    public CSVConfiguration.CSVObjectMapping ObjectMapping
    {
        get { return dictObjectMapping; }
    }

    public MappingDict()
    {
        dictObjectMapping = new CSVConfiguration.CSVObjectMapping();
    }

    /// <summary>
    /// ObjectMapping stays empty until this has been called.
    /// </summary>
    public CSVConfiguration.CSVObjectMapping Data()
    {
        // Only the light entry uses create with filled-in parameters; the material entries pass
        // ten empty strings, so every entry carries exactly ten parameters.
        var data = new CSVConfiguration.CSVObjectMappingEntry
        {
            Type = "grp",
            Pattern = "*LIGHT*",
            Prefab = "Light",
            Command = "create",
            Parameter = new List<System.Object>{"Spot", "243", "243", "198", "2500", "70", "0.02", "0", "0", "-200"}
        };
        AddEnt2Dict(data);

        var data2 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*GROUND*",
            Prefab = "structured_grey",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data2);

        var data3 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*FUNDAMENT*",
            Prefab = "concrete",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data3);

        var data4 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*FLOOR*",
            Prefab = "WoodenFlooring",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data4);

        var data5 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*WALL*",
            Prefab = "RedBricks",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data5);

        var data6 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*BORDER*",
            Prefab = "brick_red_grey",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data6);

        // The obj entries are keyed on specific names; U1MZZB10 and SLIDE7212 both map to
        // coblestone.
        var data7 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "obj",
            Pattern = "U1MZZB10",
            Prefab = "coblestone",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data7);

        var data8 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "obj",
            Pattern = "SLIDE7212",
            Prefab = "coblestone",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data8);

        var data9 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "obj",
            Pattern = "OBJ_118195",
            Prefab = "white",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data9);

        var data10 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "obj",
            Pattern = "SLIDE7332",
            Prefab = "DryRockyDirt",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data10);

        // This pattern has no asterisks, unlike the other grp patterns; both GREEN and *GRAS* map
        // to gras.
        var data11 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "GREEN",
            Prefab = "gras",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data11);

        var data12 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*GRAS*",
            Prefab = "gras",
            Command = "material",
            Parameter = new List<System.Object>{"", "", "", "", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data12);

        // The two replace entries set their first four parameters to 0, 0, 0 and 999 and leave the
        // remaining six empty.
        var data13 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*BUSH*",
            Prefab = "bush_flowered",
            Command = "replace",
            Parameter = new List<System.Object>{"0", "0", "0", "999", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data13);

        var data14 = new CSVConfiguration.CSVObjectMappingEntry
        {
            // Structured
            Type = "grp",
            Pattern = "*TREE*",
            Prefab = "broadleaf",
            Command = "replace",
            Parameter = new List<System.Object>{"0", "0", "0", "999", "", "", "", "", "", ""}
        };
        AddEnt2Dict(data14);

        return dictObjectMapping;
    }

    /// <summary>
    /// A duplicate pattern is ignored rather than overwritten, so the first entry added for a key
    /// wins and Add is never called with an existing key.
    /// </summary>
    void AddEnt2Dict(CSVConfiguration.CSVObjectMappingEntry data)
    {
        if (!dictObjectMapping.ContainsKey(data.Pattern))
        {
            dictObjectMapping.Add(data.Pattern, data);
        }
    }
}

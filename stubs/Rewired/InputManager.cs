// Stand-in for Rewired's InputManager component, its editor data (Rewired.Data.UserData) and the
// user data store. The InputManager starts the library in Awake from its userData (the actions,
// the rule sets and the default maps that the Rewired editor would hold); the host or a test fills
// that data. UserDataStore_PlayerPrefs keeps the players' bindings, axis sensitivities and mouse
// sensitivity in PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    /// <summary>
    /// Holds the data the library starts from. Awake hands it to ReInput.Initialize, which also
    /// runs Load on a UserDataStore on the same object. Setting userData after Awake starts the
    /// library again, and OnDestroy clears ReInput's manager only if that manager is still this
    /// one.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        private UserData data = new UserData();
        private bool awake;

        /// <summary>The actions, rule sets and default maps; setting it on a woken manager starts the library again with it.</summary>
        public UserData userData
        {
            get => data;
            set
            {
                data = value;
                if (awake)
                    ReInput.Initialize(this);
            }
        }

        private void Awake()
        {
            awake = true;
            ReInput.Initialize(this);
        }

        private void OnDestroy() => ReInput.Shutdown(this);
    }
}

namespace Rewired.Data
{
    /// <summary>Stand-in for the Rewired editor's data.</summary>
    public class UserData
    {
        public List<InputAction> actions = new List<InputAction>();

        /// <summary>Rule sets each player starts with (copied per player).</summary>
        public List<ControllerMapEnabler.RuleSet> ruleSets = new List<ControllerMapEnabler.RuleSet>();

        /// <summary>Default maps, copied to each controller of the map's type.</summary>
        public List<ControllerMap> defaultMaps = new List<ControllerMap>();

        /// <summary>Stand-in: adds an action with the next id.</summary>
        public InputAction AddAction(string name, InputActionType type, string categoryName = "Default", string descriptiveName = null)
        {
            var action = new InputAction
            {
                id = actions.Count == 0 ? 0 : actions.Max(a => a.id) + 1,
                name = name,
                type = type,
                categoryName = categoryName,
                descriptiveName = descriptiveName ?? name
            };
            actions.Add(action);
            return action;
        }

        /// <summary>Stand-in: adds a default map for a controller type.</summary>
        public ControllerMap AddDefaultMap(ControllerType controllerType, string categoryName, string layoutName = "Default")
        {
            var map = new ControllerMap(controllerType, categoryName, layoutName);
            defaultMaps.Add(map);
            return map;
        }
    }

    public abstract class UserDataStore : MonoBehaviour
    {
        public abstract void Save();
        public abstract void Load();
    }

    /// <summary>Keeps player 0's maps and sensitivities in PlayerPrefs under "RewiredUserData".</summary>
    public class UserDataStore_PlayerPrefs : UserDataStore
    {
        private const string Key = "RewiredUserData";

        private class MapRecord
        {
            public ControllerType Type { get; set; }
            public int ControllerId { get; set; }
            public string Category { get; set; }
            public string Layout { get; set; }
            public List<BindingRecord> Bindings { get; set; } = new List<BindingRecord>();
        }

        private class BindingRecord
        {
            public int ActionId { get; set; }
            public int ElementId { get; set; }
            public ControllerElementType ElementType { get; set; }
            public AxisRange AxisRange { get; set; }
            public Pole Contribution { get; set; }
            public string Name { get; set; }
            public string PositiveName { get; set; }
            public string NegativeName { get; set; }
        }

        private class Record
        {
            public List<MapRecord> Maps { get; set; } = new List<MapRecord>();
            public Dictionary<string, float> Sensitivities { get; set; } = new Dictionary<string, float>();
            public float MouseSensitivity { get; set; } = 1f;
        }

        /// <summary>
        /// This stub writes only player 0's maps and sensitivities, as one JSON record under one
        /// key, while Rewired's own PlayerPrefs store saves the data of every player.
        /// </summary>
        public override void Save()
        {
            Player player = ReInput.players.GetPlayer(0);
            var record = new Record { MouseSensitivity = ReInput.mapping.GetInputBehavior(0, 0).mouseXYAxisSensitivity };
            foreach (Controller c in player.controllers.Controllers)
            {
                foreach (ControllerMap m in player.controllers.maps.MapsOf(c.type, c.id))
                    record.Maps.Add(new MapRecord
                    {
                        Type = c.type,
                        ControllerId = c.id,
                        Category = m.categoryName,
                        Layout = m.layoutName,
                        Bindings = m.AllMaps.Select(e => new BindingRecord
                        {
                            ActionId = e.actionId,
                            ElementId = e.elementIdentifierId,
                            ElementType = e.elementType,
                            AxisRange = e.axisRange,
                            Contribution = e.axisContribution,
                            Name = e.elementName,
                            PositiveName = e.elementPositiveName,
                            NegativeName = e.elementNegativeName
                        }).ToList()
                    });
                if (c is ControllerWithAxes withAxes)
                    foreach (var axis in withAxes.calibrationMap.All)
                        record.Sensitivities[c.type + "/" + c.id + "/" + axis.Key] = axis.Value.sensitivity;
            }
            PlayerPrefs.SetString(Key, JsonSerializer.Serialize(record));
            PlayerPrefs.Save();
        }

        public override void Load()
        {
            string json = PlayerPrefs.GetString(Key, "");
            if (json.Length == 0)
                return;
            Record record = JsonSerializer.Deserialize<Record>(json);
            Player player = ReInput.players.GetPlayer(0);
            ReInput.mapping.GetInputBehavior(0, 0).mouseXYAxisSensitivity = record.MouseSensitivity;
            foreach (MapRecord r in record.Maps)
            {
                ControllerMap map = player.controllers.maps.GetMap(r.Type, r.ControllerId, r.Category, r.Layout);
                if (map == null)
                    continue;
                foreach (ActionElementMap e in map.AllMaps.ToList())
                    map.DeleteElementMap(e.id);
                foreach (BindingRecord b in r.Bindings)
                {
                    ActionElementMap e = map.CreateElementMap(b.ActionId, b.Contribution, b.ElementId, b.Name, b.ElementType, b.AxisRange);
                    e.elementPositiveName = b.PositiveName;
                    e.elementNegativeName = b.NegativeName;
                }
            }
            foreach (Controller c in player.controllers.Controllers)
                if (c is ControllerWithAxes withAxes)
                    foreach (var s in record.Sensitivities.Where(s => s.Key.StartsWith(c.type + "/" + c.id + "/")))
                        withAxes.calibrationMap.GetAxis(int.Parse(s.Key.Substring(s.Key.LastIndexOf('/') + 1))).sensitivity = s.Value;
        }
    }
}

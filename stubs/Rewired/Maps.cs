// Stand-in for Rewired's controller maps: a map binds elements of one controller to actions,
// within a map category and layout; the map enabler's rule sets switch maps on and off by
// category. The element names shown to users come from the elements bound.
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2
    }

    public enum AxisType
    {
        None = 0,
        Normal = 1,
        Split = 2
    }

    public enum Pole
    {
        Positive = 0,
        Negative = 1
    }

    public class ActionElementMap
    {
        private static int nextId;

        internal ActionElementMap()
        {
            id = ++nextId;
        }

        public int id { get; }
        public int actionId { get; set; }
        public int elementIdentifierId { get; set; }
        public ControllerElementType elementType { get; set; }
        public AxisRange axisRange { get; set; }
        public Pole axisContribution { get; set; }

        /// <summary>Stand-in: the element's names (the library reads them from the controller).</summary>
        public string elementName { get; set; }
        public string elementPositiveName { get; set; }
        public string elementNegativeName { get; set; }

        /// <summary>None for a button or key; Normal for a whole axis; Split for half an axis.</summary>
        public AxisType axisType => elementType == ControllerElementType.Button ? AxisType.None
            : axisRange == AxisRange.Full ? AxisType.Normal : AxisType.Split;

        /// <summary>The element's name; for half an axis the name of that half.</summary>
        public string elementIdentifierName
        {
            get
            {
                if (elementType == ControllerElementType.Axis && axisRange == AxisRange.Positive)
                    return elementPositiveName ?? elementName + " +";
                if (elementType == ControllerElementType.Axis && axisRange == AxisRange.Negative)
                    return elementNegativeName ?? elementName + " -";
                return elementName;
            }
        }

        /// <summary>Whether this binding belongs in a field for that range of an action.</summary>
        public bool ShowInField(AxisRange fieldRange)
        {
            if (elementType == ControllerElementType.Button)
                return fieldRange == (axisContribution == Pole.Positive ? AxisRange.Positive : AxisRange.Negative);
            return axisRange == fieldRange;
        }

        internal ActionElementMap Copy() => new ActionElementMap
        {
            actionId = actionId,
            elementIdentifierId = elementIdentifierId,
            elementType = elementType,
            axisRange = axisRange,
            axisContribution = axisContribution,
            elementName = elementName,
            elementPositiveName = elementPositiveName,
            elementNegativeName = elementNegativeName
        };
    }

    public class ControllerMap
    {
        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        public ControllerMap(ControllerType controllerType, string categoryName, string layoutName)
        {
            this.controllerType = controllerType;
            this.categoryName = categoryName;
            this.layoutName = layoutName;
        }

        public ControllerType controllerType { get; }
        public int controllerId { get; internal set; }
        public string categoryName { get; }
        public string layoutName { get; }
        public bool enabled { get; set; } = true;

        public IList<ActionElementMap> AllMaps => elementMaps.AsReadOnly();

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
            => elementMaps.Where(m => m.actionId == actionId).ToList();

        public ActionElementMap GetElementMap(int elementMapId) => elementMaps.FirstOrDefault(m => m.id == elementMapId);

        /// <summary>Binds an element of the controller to an action.</summary>
        public ActionElementMap CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, string elementName,
            ControllerElementType elementType, AxisRange axisRange = AxisRange.Full)
        {
            var m = new ActionElementMap
            {
                actionId = actionId,
                axisContribution = axisContribution,
                elementIdentifierId = elementIdentifierId,
                elementName = elementName,
                elementType = elementType,
                axisRange = axisRange
            };
            elementMaps.Add(m);
            return m;
        }

        public bool DeleteElementMap(int elementMapId) => elementMaps.RemoveAll(m => m.id == elementMapId) > 0;

        internal ControllerMap Copy(int forControllerId)
        {
            var copy = new ControllerMap(controllerType, categoryName, layoutName) { enabled = enabled, controllerId = forControllerId };
            copy.elementMaps.AddRange(elementMaps.Select(m => m.Copy()));
            return copy;
        }
    }

    /// <summary>Switches a player's maps on and off by category through tagged rule sets.</summary>
    public class ControllerMapEnabler
    {
        private readonly Player player;

        internal ControllerMapEnabler(Player player)
        {
            this.player = player;
        }

        public List<RuleSet> ruleSets { get; } = new List<RuleSet>();

        /// <summary>Applies the enabled rule sets in order: each rule sets its category's maps on or off.</summary>
        public void Apply()
        {
            foreach (RuleSet set in ruleSets.Where(r => r.enabled))
                foreach (Rule rule in set.rules)
                    foreach (ControllerMap map in player.controllers.maps.AllMaps.Where(m => m.categoryName == rule.categoryName))
                        map.enabled = rule.enable;
        }

        public class RuleSet
        {
            public string tag { get; set; }
            public bool enabled { get; set; }
            public List<Rule> rules { get; set; } = new List<Rule>();

            internal RuleSet Copy() => new RuleSet
            {
                tag = tag,
                enabled = enabled,
                rules = rules.Select(r => new Rule { categoryName = r.categoryName, enable = r.enable }).ToList()
            };
        }

        public class Rule
        {
            /// <summary>Stand-in: the map category the rule acts on (the library keeps category ids).</summary>
            public string categoryName { get; set; }
            public bool enable { get; set; } = true;
        }
    }
}

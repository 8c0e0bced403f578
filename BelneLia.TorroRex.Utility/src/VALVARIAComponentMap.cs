using System.Collections.Generic;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Translates between a pure component's engine name and the name shown to the user, through
    /// the component list registered in the container. Unknown names come back unchanged.
    /// </summary>
    public class VALVARIAComponentMap
    {
        private readonly IValvariaComponentList _components;

        public VALVARIAComponentMap(IUnityContainer container)
        {
            _components = container.Resolve<IValvariaComponentList>();
        }

        public string GetComponentDisplayNameByName(string name)
        {
            IValvariaComponent component = _components.FindComponent(name);
            return component == null || string.IsNullOrEmpty(component.DisplayName) ? name : component.DisplayName;
        }

        public string GetValvariaComponentNameByDisplayName(string displayName)
        {
            string name = _components.GetComponentNameByDisplayName(displayName);
            return string.IsNullOrEmpty(name) ? displayName : name;
        }
    }

    /// <summary>
    /// A property value of a component with the unit it is given in.
    /// </summary>
    public class ComponentPropertyValueAndUnit : System.ComponentModel.INotifyPropertyChanged
    {
        private string _unit;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public object Value { get; set; }

        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Unit"));
                }
            }
        }
    }

    /// <summary>
    /// The property values of one component, by property name.
    /// </summary>
    public class VALVARIAComponent
    {
        private readonly Dictionary<string, ComponentPropertyValueAndUnit> _propertyData = new Dictionary<string, ComponentPropertyValueAndUnit>();

        public ComponentPropertyValueAndUnit NormalBoilingPoint { get; set; }

        public bool ContainPropertyData(string propertyName)
        {
            return _propertyData.ContainsKey(propertyName);
        }

        public ComponentPropertyValueAndUnit GetPropertyData(string propertyName)
        {
            ComponentPropertyValueAndUnit data;
            return _propertyData.TryGetValue(propertyName, out data) ? data : null;
        }
    }
}

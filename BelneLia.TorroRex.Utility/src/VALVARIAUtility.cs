/*
 * ObjectWrapper lets any object sit in a combo box, showing and matching it by the text its
 * ToString produced at construction. Property_SortByName orders properties by Name.
 */
namespace BelneLia.TorroRex.Utility
{
    using System.Collections.Generic;
    using System.Collections;
    using BelneLia.TorroRex.Infrastructure;
    using System.Windows;
    using System.Windows.Threading;
    using Infragistics.Controls.Editors;
    using BelneLia.TorroRex.Localization;

    public class ObjectWrapper
    {
        public ObjectWrapper(object target)
        {
            this.Target = target;
            // Both names are taken once, here. Later changes to the target's text are not
            // reflected.
            this.Name = this.Target.ToString();
            this.DisplayName = this.Target.ToString();
        }

        #region Properties
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public object Target { get; set; }
        #endregion

        #region Override
        public override string ToString()
        {
            return this.Name;
        }
        #endregion
    }

    class Property_SortByName : IComparer<IValvariaProperty>
    {
        #region IComparer Members

        public int Compare(IValvariaProperty x, IValvariaProperty y)
        {
            // string.Compare is culture-sensitive and sorts a null Name before any other value.
            return string.Compare(x.Name, y.Name);
        }

        #endregion
    }
}

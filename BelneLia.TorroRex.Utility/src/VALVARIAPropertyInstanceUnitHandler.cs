/*
 * Drives the unit selector of a grid cell that shows a property instance. It offers the units of
 * the instance's dimension and preselects the one whose name matches the instance's current unit.
 * On a new choice it stores that unit on the tag and rewrites the cell's text, and DoConvert
 * reports true only when the unit actually changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Default implementation of VALVARIAPropertyInstanceUnitHandler
    /// Implements the Interface VALVARIAUnitDataHandler.
    /// </summary>
    public class VALVARIAPropertyInstanceUnitHandler : VALVARIAUnitDataHandler
    {
        /// <summary>
        /// Sets DefaultUnit property
        /// </summary>
        public IValvariaUnitValue DefaultUnit
        {
            get;
            set;
        }

        /// <summary>
        /// Converts the attached PropertyInstance adornning to that selected unit.
        /// </summary>
        /// <param name="currentselunit"></param>
        /// <param name="PropertyUnits"></param>
        /// <param name="adorningControl"></param>
        /// <param name="datatag"></param>
        /// <returns></returns>
        public override bool DoConvert(IValvariaUnitValue currentselunit, IEnumerable<IValvariaUnitValue> PropertyUnits, System.Windows.Controls.Control adorningControl, VALVARIADataTag datatag)
        {
            // Only a GridControlCell can be updated, and any other control returns false before
            // the tag is examined.
            GridControlCell cell = adorningControl as GridControlCell;
            if (cell == null)
            {
                return false;
            }
            
            bool converted = false;
            if (datatag == null)
                return converted;
            VALVARIADataTag tag = datatag as VALVARIADataTag;

            if (tag == null)
                return false;
            // Without an instance or a current unit there is nothing to compare, so false is
            // returned and the cell is not focused.
            if (tag.PropertyInstance == null || tag.PropertyInstance.UnitValue == null)
                return false;

            // Names are compared ordinally and case-sensitively, so choosing the unit the instance
            // already has changes nothing and returns false.
            if (!String.Equals(tag.PropertyInstance.UnitValue.Name, currentselunit.Name))
            {
                // The unit object goes on the instance and its name on the parameter before the
                // description is rebuilt from the tag, so the cell text shows the new unit.
                tag.PropertyInstance.UnitValue = currentselunit;
                tag.PropertyParameter.UnitValue = currentselunit.Name;
                cell.Cell.Value = VALVARIAUtility.GetDescriptionStringFromTag(tag, tag.PropertyInstance.Property);
                converted = true;
            }
            // The cell gets focus back whether or not the unit changed.
            cell.Focus();
            
            return converted;
        }
        
        /// <summary>
        /// Gets the List of units for current property.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="grouplist"></param>
        /// <returns></returns>
        public override IEnumerable<IValvariaUnitValue> GetInitializedUnitList(VALVARIADataTag tag, IEnumerable<IValvariaPropertyGroup> grouplist)
        {
            if (tag == null)
                return null;

            if (tag.PropertyInstance == null)
                return null;
            // The list is the instance dimension's Values. A missing tag, instance or dimension
            // gives null.
            if (tag.PropertyInstance.UnitDimension != null)
            {
                return tag.PropertyInstance.UnitDimension.Values;
            }
            return null;
        }

        /// <summary>
        /// Returns the current unit.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="unitlist"></param>
        /// <returns></returns>
        public override IValvariaUnitValue GetInitializedUnit(VALVARIADataTag tag, IEnumerable<IValvariaUnitValue> unitlist)
        {
            if (tag == null)
                return null;
            if (tag.PropertyInstance == null)
                return null;
            
            if (tag.PropertyInstance.UnitDimension != null)
            {
                // The match is searched in the instance's own dimension rather than in unitlist,
                // and no unit with the current name gives null.
                return tag.PropertyInstance.UnitDimension.Values.FirstOrDefault(u => String.Equals(u.Name, tag.PropertyInstance.UnitValue.Name));
            }
            return null;
        }
    }
}

/*
 * Defines a bidirectionally routed event for customizing a unit, along with its payload: a
 * dimension name, a unit name and two conversion values toward SI. The constructor sets only the
 * two names, and the coefficient and offset stay NaN until they are set through their properties.
 */
using System;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomizeUnitEvent : RoutedCompositePresentationEvent<VALVARIACustomizeUnitEventArgs>
    {
        public VALVARIACustomizeUnitEvent()
            :base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Bidirectional;
        }
    }

    public class VALVARIACustomizeUnitEventArgs : EventArgs
    {
        private String _dimensionName = String.Empty;
        private String _unitName = String.Empty;
        /// <summary>
        /// NaN marks an unset value; because NaN never equals itself, test it with Double.IsNaN
        /// rather than comparing it with Double.NaN.
        /// </summary>
        private Double _toSICoefficient = Double.NaN;
        /// <summary>
        /// Shares the NaN default, so setting a coefficient without an offset still leaves this
        /// value NaN.
        /// </summary>
        private Double _toSIOffset = Double.NaN;



        public String DimensionName
        {
            get { return _dimensionName; }
            set { _dimensionName = value; }
        }

        public String UnitName
        {
            get { return _unitName; }
            set { _unitName = value; }
        }

        public Double ToSICoefficient
        {
            get { return _toSICoefficient; }
            set { _toSICoefficient = value; }
        }

        public Double ToSIOffset
        {
            get { return _toSIOffset; }
            set { _toSIOffset = value; }
        }

        public VALVARIACustomizeUnitEventArgs(string dimension, string unit)
        {
            _dimensionName = dimension;
            _unitName = unit;
        }
    }
}

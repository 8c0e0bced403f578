/*
 * Defines a bidirectionally routed event for customizing a component, along with its payload of
 * five strings: fluid package name, component name, formula, CAS number and a properties XML
 * string. Two constructors cover the cases with and without a formula. Neither constructor sets
 * the XML string, which stays String.Empty unless it is assigned through its setter.
 */
using System;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomizeComponentEvent : RoutedCompositePresentationEvent<VALVARIACustomizeComponentEventArgs>
    {
        public VALVARIACustomizeComponentEvent()
            :base()
        {
            RoutingStrategy = CompositeEventRoutingStrategy.Bidirectional;
        }
    }

    public class VALVARIACustomizeComponentEventArgs : EventArgs
    {
        /// <summary>
        /// Both the field and the public property keep the HYSSY spelling.
        /// </summary>
        private String _HYSSYFluidPackageName = String.Empty;
        private String _HYSYSComponentName = String.Empty;
        private String _formula = String.Empty;
        private String _CASNumber = String.Empty;
        private String _propertiesXMLString = String.Empty;

        public String HYSSYFluidPackageName
        {
            get { return _HYSSYFluidPackageName; }
            set { _HYSSYFluidPackageName = value; }
        }

        public String HYSYSComponentName
        {
            get { return _HYSYSComponentName; }
            set { _HYSYSComponentName = value; }
        }

        public String Formula
        {
            get { return _formula; }
            set { _formula = value; }
        }        

        public String CASNumber
        {
            get { return _CASNumber; }
            set { _CASNumber = value; }
        }

        public String PropertiesXMLString
        {
            get { return _propertiesXMLString; }
            set { _propertiesXMLString = value; }
        }

        /// <summary>
        /// The argument order differs from the field order: CAS number first, then formula, package
        /// name and component name.
        /// </summary>
        public VALVARIACustomizeComponentEventArgs(string casNo, string formula, string fpName, string compName)
        {
            _CASNumber = casNo;
            _formula = formula;
            _HYSSYFluidPackageName = fpName;
            _HYSYSComponentName = compName;
        }

        /// <summary>
        /// Leaves Formula at String.Empty; for example, ("cas1", "FP1", "C1") gives CASNumber
        /// "cas1", HYSSYFluidPackageName "FP1", HYSYSComponentName "C1" and an empty Formula.
        /// </summary>
        public VALVARIACustomizeComponentEventArgs(string casNo, string fpName, string compName)
        {
            _CASNumber = casNo;
            _HYSSYFluidPackageName = fpName;
            _HYSYSComponentName = compName;
        }
    }
}

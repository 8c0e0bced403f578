using System;
using System.Collections.Generic;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    // EventArgs for Missidfy Build Buy
    public class VALVARIABuildBuyEvent : RoutedCompositePresentationEvent<VALVARIABuildBuyEventArgs>
    {
    }

    public class VALVARIABuildBuyEventArgs : System.EventArgs
    {

    }


    // EventArgs for Missidfy Build Credit Distillation
    public class VALVARIABuildCrdDistlEvent : RoutedCompositePresentationEvent<VALVARIABuildCrdDistlEventArgs>
    {
    }

    public class VALVARIABuildCrdDistlEventArgs : System.EventArgs
    {

    }


    // EventArgs for Missidfy Build CurdeMap
    public class VALVARIABuildCrudeMapEvent : RoutedCompositePresentationEvent<VALVARIABuildCrudeMapEventArgs>
    {
    }

    public class VALVARIABuildCrudeMapEventArgs : System.EventArgs
    {

    }


    // EventArgs for Missidfy Build Setup
    public class VALVARIABuildSetupEvent : RoutedCompositePresentationEvent<VALVARIABuildSetupEventArgs>
    {
    }

    public class VALVARIABuildSetupEventArgs : System.EventArgs
    {
        /// <summary>
        /// Settable list, so subscribers must handle null when the publisher never assigns it.
        /// </summary>
        public List<string> AssayBranchNames { get; set; }
    }


    // EventArgs for Missidfy Build PropertyMap
    // Stands a second time in UI.Infrastructure (the fuller copy, which every caller here uses);
    // this copy stays out of the build.
#if VALVARIA_PIMS_OWN_BUILD_PROPERTY_MAP_EVENT
    public class VALVARIAPimsBuildPropertyMapEvent : RoutedCompositePresentationEvent<VALVARIAPimsBuildPropertyMapEventArgs>
    {

    }

    public class VALVARIAPimsBuildPropertyMapEventArgs : System.EventArgs
    {

    }
#endif


    //EventArgs for add assay to branches
    public class VALVARIAPimsAddAssayToBranchEvent : RoutedCompositePresentationEvent<VALVARIAPimsAddAssayToBranchEventArgs>
    {

    }

    public class VALVARIAPimsAddAssayToBranchEventArgs : System.EventArgs 
    {
        /// <summary>
        /// Assay Name
        /// </summary>
        public string AssayName { get; set; }

    }


    //EventArgs for Add Assays to Missidfy Assay Wizard
    public class VALVARIASetupAddRemoveAssayEvent : RoutedCompositePresentationEvent<VALVARIASetupAddRemoveAssayEventArgs>
    {

    }

    /// <summary>
    /// The parameterless constructor is private, so every instance must be created with an explicit
    /// add or remove type.
    /// </summary>
    public class VALVARIASetupAddRemoveAssayEventArgs : System.EventArgs
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        VALVARIASetupAddRemoveAssayEventArgs() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public VALVARIASetupAddRemoveAssayEventArgs(VALVARIASetupAddRemoveAssayType type)
        {
            Type = type;

        }
        /// <summary>
        /// Type of either Add or Remove
        /// </summary>
        public VALVARIASetupAddRemoveAssayType Type { get; private set; }

        /// <summary>
        /// Assay branch names list for setting up
        /// </summary>
        public IEnumerable<string> AssayBranchNames { get { return _assayBranchNames; } }

        /// <summary>
        /// Assay codes list for setting up
        /// </summary>
        public IEnumerable<string> AssayCodes { get { return _assayCodes; } }

        /// <summary>
        /// Add assay branch name for setting up
        /// </summary>
        public void AddAssayBranchName(string assayBranchName)
        {
            // Contains is a linear search, so each add costs O(n). The comparison is ordinal and
            // case-sensitive, so "A1" and "a1" are both kept. Null is accepted once.
            if (!_assayBranchNames.Contains(assayBranchName))
                _assayBranchNames.Add(assayBranchName);
        }

        /// <summary>
        /// Add assay code for setting up
        /// </summary>
        public void AddAssayCode(string assayCode)
        {
            // The same duplicate rule applies here: an exact string match is skipped and insertion
            // order is kept.
            if (!_assayCodes.Contains(assayCode))
                _assayCodes.Add(assayCode);
        }

        /// <summary>
        /// Assay branch names list 
        /// </summary>
        private List<string> _assayBranchNames = new List<string>();

        /// <summary>
        /// Assay codes list 
        /// </summary>
        private List<string> _assayCodes = new List<string>();
    }


    //EventArgs for Update All PIMS Tables
    public class VALVARIAUpdateAllPIMSTablesEvent : RoutedCompositePresentationEvent<VALVARIAUpdateAllPIMSTablesEventArgs>
    {

    }

    public class VALVARIAUpdateAllPIMSTablesEventArgs : System.EventArgs
    {
        /// <summary>
        /// Branch name
        /// </summary>
        public string BranchName { get; set; }

        /// <summary>
        /// Running status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Operation to run
        /// </summary>
        public OperationType Operation { get; set; }
    }


    //EventArgs for Update Assay Property Tables
    public class VALVARIAUpdateAllPIMSTableButtonEvent : RoutedCompositePresentationEvent<VALVARIAUpdateAllPIMSTableButtonEventArgs>
    {

    }

    public class VALVARIAUpdateAllPIMSTableButtonEventArgs : System.EventArgs
    {

    }


    //EventArgs for the Update Fractionation Model Button
    public class VALVARIAUpdateFractionationModelEvent : RoutedCompositePresentationEvent<VALVARIAUpdateFractionationModelEventArgs>
    {

    }

    public class VALVARIAUpdateFractionationModelEventArgs: System.EventArgs
    {
    }

    //EventArgs for the Validate Fractionation Model Button
    public class VALVARIAValidateFractionationModelEvent : RoutedCompositePresentationEvent<VALVARIAValidateFractionationModelEventArgs>
    {

    }

    public class VALVARIAValidateFractionationModelEventArgs : System.EventArgs
    {
    }
}

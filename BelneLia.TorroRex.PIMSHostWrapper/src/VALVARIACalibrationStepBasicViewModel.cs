using System.ComponentModel;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using System.Collections.Generic;
using System;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Represents a view model for workspace-based wizards
    /// </summary>
    public class VALVARIACalibrationStepBasicViewModel : VALVARIAWizardWorkspaceBaseViewModel
    {
        /// <summary>
        /// test data source
        /// </summary>
        private DataTable _table;

        /// <summary>
        /// Initializes a new instance of the VALVARIACalibrationStepBasicViewModel class.
        /// </summary>
        /// <param name="container"> Unity container instance</param>
        /// <param name="eventAggregator"> Event aggregator</param>
        public VALVARIACalibrationStepBasicViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator)
        {
        }
        /// <summary>
        ///  Initializes a new instance of the VALVARIACalibrationStepBasicViewModel class.
        /// </summary>
        public VALVARIACalibrationStepBasicViewModel()
            : base()
        {
        }

        /// <summary>
        ///  Gets or sets the test data source
        /// </summary>
        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                // Setting the same table again skips the clean-up but still raises change
                // notification.
                if (_table != value)
                {
                    // Clear the items of the old table before setting the new value.
                    BindingDataTable bindingTable = _table as BindingDataTable;
                    if (bindingTable != null)
                    {
                        VALVARIADataCollection items = bindingTable.ItemsSource as VALVARIADataCollection;
                        // The items source is detached before the old items are cleared, so the
                        // grid does not react to each removal.
                        bindingTable.ItemsSource = null;
                        if (items != null)
                        {
                            items.Clear();
                        }

                        // Only a BindingDataTable is emptied and reset; any other table type is
                        // replaced without clean-up.
                        bindingTable.Reset();
                    }
                    _table = value;

                }
                OnPropertyChanged("Table");
            }
        }
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// Gets or sets the RawData property.  
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            // Only this class can replace the collection; outside code changes its contents
            // instead.
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();

        /// <summary>
        /// Gets or sets the DataFields property.  
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected List<VALVARIADataField> DataFields
        {
            get { return _dataFields; }
            set
            {
                _dataFields = value;
                OnPropertyChanged("DataFields");
            }
        }
        private string _textStepTitle = VALVARIAPimsWrapperResource.TextConfigureStepTitle;

        /// <summary>
        /// Gets or sets the title of this step.
        /// </summary>
        public string TextStepTitle
        {
            get
            {
                return _textStepTitle;
            }
            set
            {
                _textStepTitle = value;
                OnPropertyChanged("TextStepTitle");
            }
        }

        private string _wizardIntroduction = string.Empty;

        /// <summary>
        /// Gets or sets the content of introduction.
        /// </summary>
        public string WizardIntroduction
        {
            get { return _wizardIntroduction; }
            set
            {
                _wizardIntroduction = value;
                OnPropertyChanged("WizardIntroduction");
            }
        }

        /// <summary>
        /// action when button click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">The button click event</param>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            //Ignore for other steps
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }

            // OK and Cancel both close the wizard the same way; any other button is ignored.
            switch (e.ClickedButton)
            {
                case VALVARIAWizardButton.OK:
                    this.CloseWizard(e.ClickedButton, false);
                    break;

                case VALVARIAWizardButton.Cancel:
                    this.CloseWizard(e.ClickedButton, false);
                    break;
            }
        }

        /// <summary>
        /// Closes the wizard. If the wizard may be closed, will save changes.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="canSaveOtherData">if set to <c>true</c> [save change].</param>
        protected void CloseWizard(VALVARIAWizardButton button, bool canSaveOtherData = true)
        {
            // canSaveOtherData is not passed on; WantCloseWizard always receives false, and
            // changes are saved before the close is raised only when closing is allowed.
            if (this.WantCloseWizard(button, false))
            {
                this.SaveChangeBeforeCloseWizard();
                RaiseCloseWizard(button);
            }
        }

        /// <summary>
        /// the current name
        /// </summary>
        private string _currentTower;

        /// <summary>
        /// Gets or Sets the Current Tower
        /// </summary>
        public string CurrentTower
        {
            get { return _currentTower; }
            set
            {
                _currentTower = value;
                OnPropertyChanged("CurrentTower");
            }
        }
       
    }
}

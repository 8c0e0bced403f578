/*
 * Opens a calibration wizard for one named branch of the current case. RunCommand passes the
 * branch name to RunCalibration, which looks up that branch's cut-crude data among the case's PIMS
 * assay tables. It then resets the calibration settings, asking the user first only when values
 * already exist, and makes sure every tower has a calibration entry. After that it builds a wizard
 * view model with five steps in a fixed order and shows it as a modal dialog. Each step helper
 * builds a control and a view model through the Unity container and registers the view model as a
 * child of the wizard.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// View model that starts the calibration wizard. It keeps no data between runs; every method
    /// reads the current case again through the container it was given.
    /// </summary>
    public class AFAMSCDCalibrationViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Only the container is kept. Every later path resolves the document or wizard parts
        /// through it, so it must be non-null before RunCommand is used.
        /// </summary>
        public AFAMSCDCalibrationViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
        }

        #region [Property Changed Handler]

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so an unsubscribed event does
        /// not cause a null delegate call.
        /// </summary>
        void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region [Run Command]

        /// <summary>
        /// Only the command name RunCalibration is handled; any other name is ignored without
        /// error. The argument is cast with as, so a non-string argument arrives as a null branch
        /// name.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "RunCalibration")
            {
                var branchName = args as string;
                RunCalibration(branchName);
            }
        }

        
        /// <summary>
        /// Returns the cut crudes of the first assay whose name equals the branch name under
        /// String.Equals, which is ordinal and case-sensitive. For example, assays named A and B
        /// with branch b give null. Null is also returned when the case has no PIMS tables or an
        /// empty assay list.
        /// </summary>
        private IValvariaCutCrudes GetCutCrudeObjectOfCurrentBranch(string branchname)
        {
            var pimsTablesRoot = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase().PIMSTables;
            if (pimsTablesRoot == null)
            {
                return null;
            }

            if (pimsTablesRoot.PIMSTableAssays == null || pimsTablesRoot.PIMSTableAssays.Count == 0)
            {
                return null;
            }
            // If two assays share the same name, the one earlier in the list wins.
            foreach (var assay in pimsTablesRoot.PIMSTableAssays)
            {
                if (String.Equals(assay.PIMSTableAssayName, branchname))
                {
                    return assay.CutCrudes;
                }

            }
            return null;
        }


        #endregion

        #region [Calibrate]

        /// <summary>
        /// Prepares the branch's calibration data, then builds the wizard's context, data object
        /// and steps, and finally shows the window. The steps are created and initialized only
        /// after the tower entries exist.
        /// </summary>
        void RunCalibration(string branchname)
        {
            VALVARIAWizardWindow window = new VALVARIAWizardWindow();
            // Setting Owner keeps the dialog above the main window and ties its lifetime to that
            // window.
            window.Owner = System.Windows.Application.Current.MainWindow;

            // The named registration must resolve to a VALVARIAWizardViewModel; the as cast yields
            // null for any other type.
            var wizardVM = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAWizardViewModel") as VALVARIAWizardViewModel;
            var stream = GetCutCrudeObjectOfCurrentBranch(branchname);
            
                // When no assay matches, the whole tower setup is skipped and the wizard still
                // opens, but without context items.
                if (stream != null)
                {
                    // Existing calibration values are discarded only if the user agrees: Yes
                    // reinitializes SCDCalib, and No keeps it as it is. A setting with no values
                    // at all is reinitialized without a prompt.
                    if (!CalibrationSettingIsClean(stream))
                    {
                        var result = VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIAPimsWrapperResource.WarningMessageClearCalibrationSetting
                                   , VALVARIAMessageBoxWindowButton.YesNo
                                   , VALVARIAMessageBoxWindowImage.Warning);

                        if (result == System.Windows.MessageBoxResult.Yes)
                        {
                    
                            stream.InitializeSCDCalib();
                        }
                    } 
                    else if (stream != null)
                    {
                        stream.InitializeSCDCalib();
                    }
             
                    // Collects every tower name for the wizard's context selector. Any tower
                    // without a calibration entry, keyed by tower name, gets a new one with a
                    // single light-stream cut named OffGas on a mass basis. Towers that already
                    // have an entry are left untouched, so no second OffGas cut is added.
                    IList<string> towers = new List<string>();
                    foreach (var tower in stream.TowerList.Towers)
                    {
                        towers.Add(tower.Name);

                        if (!stream.SCDCalib.Towers.ContainsKey(tower.Name))
                        {
                            var offgasCut = stream.SCDCalib.CreateTower(tower).TowerInput.LightStreamInput.Cuts.CreateCut();
                            if(offgasCut != null)
                            {
                                offgasCut.Name = "OffGas";
                                offgasCut.LightBasis = "mass";
                            }
                        }
                    }

                    // With no towers, the context commands are not sent. Otherwise the first tower
                    // is preselected, and the selector is labelled with the tower resource string.
                    if (towers.Count > 0)
                    {
                        wizardVM.RunCommand("SetContextItems", towers);
                    wizardVM.RunCommand("SelectContextItem", towers.First());
                    wizardVM.RunCommand("SetContextLabel", VALVARIAPimsWrapperResource.StringTower);
                    }

                }
            

            wizardVM.HeaderText = VALVARIAPimsWrapperResource.StringCalibrationWizard;
            wizardVM.HelpId = "553";

            // The settings view model is built up by the container, initialized with the branch
            // name and made the wizard's data object. This happens even when the branch name
            // matched no assay.
            var calibSettingVM = new VALVARIACalibrationSettingViewModel();
            UnityContainer.BuildUp(calibSettingVM);
            calibSettingVM.RunCommand("InitializeSettings", branchname);

        wizardVM.SetDataObject(calibSettingVM);

            // The order of these calls sets the order of wizardVM.Steps, so the configure-column
            // step comes first.
            AddWizardConfigureColumnStep(wizardVM);
            AddWizardLightProductStep(wizardVM);
            AddWizardHeavyProductStep(wizardVM);
            AddWizardCalibrationStep(wizardVM);
            AddWizardReviewResultStep(wizardVM);

            //Binding ActiveSteps for all wizard steps, as they are displayed in the sequence per their active switch state
            foreach (var step in wizardVM.Steps)
            {
                step.ActiveSteps = wizardVM.Steps;
            }

            // Steps cannot be empty here because five steps were just added; First would throw on
            // an empty sequence.
            wizardVM.CurrentStep = wizardVM.Steps.First();

            window.ViewModel = wizardVM;
            window.ShowInTaskbar = false;
            window.Height = 660;
            window.Width = 980;
            // ShowDialog blocks until the wizard window closes.
            window.ShowDialog();
        }


        /// <summary>
        /// Returns false as soon as any tower's heavy or light stream input has at least one value
        /// for any of its cuts. It returns true when no towers exist, when stream inputs are null,
        /// or when every cut is empty. For example, a tower whose OffGas light cut is empty but
        /// whose heavy cut holds one value gives false.
        /// </summary>
        private bool CalibrationSettingIsClean(IValvariaCutCrudes cutcrudes)
        {
            foreach (var calibDataInTower in cutcrudes.SCDCalib.Towers.Values)
            {
                if (calibDataInTower.TowerInput.HeavyStreamInput != null)
                {
                    foreach (var cut in calibDataInTower.TowerInput.HeavyStreamInput.Cuts.Cuts)
                    {
                        if (calibDataInTower.TowerInput.HeavyStreamInput.ValuesForCut(cut).Count() > 0)
                        {
                            return false;
                        }
                    }
                }

                if (calibDataInTower.TowerInput.LightStreamInput != null)
                {
                    foreach (var cut in calibDataInTower.TowerInput.LightStreamInput.Cuts.Cuts)
                    {
                        if (calibDataInTower.TowerInput.LightStreamInput.ValuesForCut(cut).Count() > 0)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        #endregion

    #region [VALVARIACalibrationWizard]
    /// <summary>
    /// Adds the configure-column step. Unlike the three data steps that follow, its view model is
    /// not sent Initialize, and it offers only Back and Next.
    /// </summary>
    private void AddWizardConfigureColumnStep(VALVARIAWizardViewModel wizardVM)
    {
        var navPaneTitle = VALVARIAPimsWrapperResource.PaneItemConfigureColumn;
        var navPaneItemImage = ImageResources.WizardTriangle;
        var navPaneItem = new VALVARIAWizardNavPaneItem(navPaneItemImage, navPaneTitle);

        var analytical = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();


        var stepCtrl = new VALVARIAConfigureColumnStepControl();
        // BuildUp injects container dependencies into objects made with new, so the control and
        // view model are filled in before they are linked.
        UnityContainer.BuildUp(stepCtrl);

        var stepVm = new VALVARIAConfigureColumnStepViewModel();
        UnityContainer.BuildUp(stepVm);
       

        // Links the step view model to the wizard before the control receives it as its ViewModel.
        SetWizardParentChildrenRelationship(wizardVM, stepVm);

        stepCtrl.ViewModel = stepVm;

        var step = new VALVARIAWizardStepBuilder
        {
            UnityContainer = UnityContainer,
            EventAggregator = null,
            StepName = navPaneTitle,
            NavPaneItemImage = navPaneItemImage,
            NavPaneTitle = navPaneTitle,
            WorkspaceCtrl = stepCtrl,
            WorkspaceVm = stepVm,
            VisiableButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next),
            EnabledButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next),
        };
        wizardVM.AddWizardStep(step);
    }

    /// <summary>
    /// Adds the light-product step. Its view model is built up before Initialize runs, so injected
    /// dependencies are in place during initialization. The DataInput button is shown and enabled
    /// alongside Back and Next.
    /// </summary>
    private void AddWizardLightProductStep(VALVARIAWizardViewModel wizardVM)
    {
        var navPaneTitle = VALVARIAPimsWrapperResource.PaneItemEnterLightProductData;
        var navPaneItemImage = ImageResources.WizardTriangle;
        var navPaneItem = new VALVARIAWizardNavPaneItem(navPaneItemImage, navPaneTitle);

        var analytical = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();


        var stepCtrl = new VALVARIALightProductStepControl();
        UnityContainer.BuildUp(stepCtrl);

        var stepVm = new VALVARIALightProductStepViewModel();
        UnityContainer.BuildUp(stepVm);
        stepVm.RunCommand("Initialize", null);

        SetWizardParentChildrenRelationship(wizardVM, stepVm);

        stepCtrl.ViewModel = stepVm;

        var step = new VALVARIAWizardStepBuilder
        {
            UnityContainer = UnityContainer,
            EventAggregator = null,
            StepName = navPaneTitle,
            NavPaneItemImage = navPaneItemImage,
            NavPaneTitle = navPaneTitle,
            WorkspaceCtrl = stepCtrl,
            WorkspaceVm = stepVm,
            VisiableButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.DataInput),
            EnabledButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.DataInput),
        };
        wizardVM.AddWizardStep(step);
    }

    /// <summary>
    /// Adds the heavy-product step in the same way as the light-product step, using the
    /// heavy-product control and view model with the same three buttons.
    /// </summary>
    private void AddWizardHeavyProductStep(VALVARIAWizardViewModel wizardVM)
    {
        var navPaneTitle = VALVARIAPimsWrapperResource.PaneItemEnterHeavyProductData;
        var navPaneItemImage = ImageResources.WizardTriangle;
        var navPaneItem = new VALVARIAWizardNavPaneItem(navPaneItemImage, navPaneTitle);

        var analytical = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();


        var stepCtrl = new VALVARIAHeavyProductStepControl();
        UnityContainer.BuildUp(stepCtrl);

        var stepVm = new VALVARIAHeavyProductStepViewModel();
        UnityContainer.BuildUp(stepVm);
        stepVm.RunCommand("Initialize", null);
        SetWizardParentChildrenRelationship(wizardVM, stepVm);

        stepCtrl.ViewModel = stepVm;

        var step = new VALVARIAWizardStepBuilder
        {
            UnityContainer = UnityContainer,
            EventAggregator = null,
            StepName = navPaneTitle,
            NavPaneItemImage = navPaneItemImage,
            NavPaneTitle = navPaneTitle,
            WorkspaceCtrl = stepCtrl,
            WorkspaceVm = stepVm,
            VisiableButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.DataInput),
            EnabledButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.DataInput),
        };
        wizardVM.AddWizardStep(step);


    }

    /// <summary>
    /// Adds the calibration step, built, initialized and linked like the two product steps, with
    /// Back, Next and DataInput.
    /// </summary>
    private void AddWizardCalibrationStep(VALVARIAWizardViewModel wizardVM)
    {
        var navPaneTitle = VALVARIAPimsWrapperResource.PaneItemCalibrate;
        var navPaneItemImage = ImageResources.WizardTriangle;
        var navPaneItem = new VALVARIAWizardNavPaneItem(navPaneItemImage, navPaneTitle);

        var analytical = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();


        var stepCtrl = new VALVARIACalibrationStepControl();
        UnityContainer.BuildUp(stepCtrl);

        var stepVm = new VALVARIACalibrationViewModel();
        UnityContainer.BuildUp(stepVm);
        stepVm.RunCommand("Initialize", null);

        SetWizardParentChildrenRelationship(wizardVM, stepVm);

        stepCtrl.ViewModel = stepVm;

        var step = new VALVARIAWizardStepBuilder
        {
            UnityContainer = UnityContainer,
            EventAggregator = null,
            StepName = navPaneTitle,
            NavPaneItemImage = navPaneItemImage,
            NavPaneTitle = navPaneTitle,
            WorkspaceCtrl = stepCtrl,
            WorkspaceVm = stepVm,
            VisiableButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.DataInput),
            EnabledButton = (VALVARIAWizardButton.Back | VALVARIAWizardButton.Next | VALVARIAWizardButton.DataInput),
        };
        wizardVM.AddWizardStep(step);
    }

    /// <summary>
    /// Adds the review step, which is the last one added. It offers Finish and Back but no Next.
    /// </summary>
    private void AddWizardReviewResultStep(VALVARIAWizardViewModel wizardVM)
    {
        var navPaneTitle = VALVARIAPimsWrapperResource.PaneItemReviewResult;
        var navPaneItemImage = ImageResources.WizardTriangle;
        var navPaneItem = new VALVARIAWizardNavPaneItem(navPaneItemImage, navPaneTitle);

        var analytical = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();


        var stepCtrl = new VALVARIAResultStepControl();
        UnityContainer.BuildUp(stepCtrl);

        var stepVm = new VALVARIAResultStepViewModel();
        UnityContainer.BuildUp(stepVm);
        stepVm.RunCommand("Initialize", null);

        SetWizardParentChildrenRelationship(wizardVM, stepVm);

        stepCtrl.ViewModel = stepVm;

        var step = new VALVARIAWizardStepBuilder
        {
            UnityContainer = UnityContainer,
            EventAggregator = null,
            StepName = navPaneTitle,
            NavPaneItemImage = navPaneItemImage,
            NavPaneTitle = navPaneTitle,
            WorkspaceCtrl = stepCtrl,
            WorkspaceVm = stepVm,
            VisiableButton = (VALVARIAWizardButton.Finish | VALVARIAWizardButton.Back),
            EnabledButton = (VALVARIAWizardButton.Finish | VALVARIAWizardButton.Back),
        };
        wizardVM.AddWizardStep(step);
    }


    /// <summary>
    /// Sets the wizard as the step's Parent and adds the step to the wizard's Children, creating
    /// that collection on first use. A null step is ignored. A step already in Children is not
    /// added again, though its Parent is still reassigned, so repeated calls leave a single entry.
    /// </summary>
    private void SetWizardParentChildrenRelationship(IValvariaViewModel wizardVM, IValvariaViewModel stepVM)
        {
            if (stepVM == null)
            {
                return;
            }

            stepVM.Parent = wizardVM;
            if (wizardVM.Children == null)
            {
                wizardVM.Children = new ObservableCollection<IValvariaViewModel>();
            }
            if (!wizardVM.Children.Contains(stepVM))
            {
                wizardVM.Children.Add(stepVM);
            }
        }

        #endregion
    }
}

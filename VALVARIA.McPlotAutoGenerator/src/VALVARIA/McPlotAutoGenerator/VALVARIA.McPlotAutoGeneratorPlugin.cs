/*
 * Adds an Auto-plot ribbon command that writes plot images for every assay of the current case
 * into a new Word document. When the command runs, the user picks a .doc path and WordOperator
 * starts Word. For each assay the plug-in asks the named plot manager for a plot screen and pulls
 * its PlotCtrl through a view model command. It renders that control to a bitmap, puts the bitmap
 * on the clipboard and pastes it into the document. The command is enabled only while the active
 * screen belongs to an assay under molecular characterization in edit status, and assay or screen
 * change events make the UI ask again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.IO;
using Microsoft.Office.Interop.Word;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.Controls.Plot;
using BelneLia.Visualisation.CommonShell;
using System.Diagnostics;

namespace VALVARIA.McPlotAutoGenerator
{
    public class VALVARIAMcPlotAutoGeneratorPlugin : VALVARIABasicPlugIn
    {
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;
        private ICommand _autoPlotCommand;
        /// <summary>
        /// PropertyList fills this field on first access.
        /// </summary>
        private IValvariaPropertyList _propertyList;


        /// <summary>
        /// Both subscriptions only make the command ask CanExecuteAutoPlotCommand again, because a
        /// new assay or a new active screen can change whether plotting is allowed.
        /// </summary>
        public VALVARIAMcPlotAutoGeneratorPlugin(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnAssayChange);
            _eventAggregator.GetEvent<ActiveScreenChangedEvent>().Subscribe(OnActiveScreenChanged);
        }

        private void OnAssayChange(VALVARIAAssayChangeEventArgs arg)
        {
            ((DelegateCommand<object>)AutoPlotCommand).RaiseCanExecuteChanged();
        }

        private void OnActiveScreenChanged(ActiveScreenChangedEventArgs args)
        {
            ((DelegateCommand<object>)AutoPlotCommand).RaiseCanExecuteChanged();
        }
        public override bool Initialize(object args)
        {
            // The command is created here, not in the constructor, so Initialize must run before
            // GetUICommandList; otherwise the ribbon entry would get a null command.
            AutoPlotCommand = new DelegateCommand<object>(
                ExecuteAutoPlotCommand, CanExecuteAutoPlotCommand);

            return true;
        }

        public override IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            List<IValvariaPlugInCommand> commandList = new List<IValvariaPlugInCommand>();
            // The tab, group and control names place the button in the host's ribbon, and the
            // command object is the same instance created in Initialize.
            IValvariaPlugInCommand plugInCommand = new VALVARIAPluginCommand()
            {
                TabItemName = "VALVARIATabHome",
                GroupItemName = "MolecularMethods",
                ControlItemName = "Auto-plot",
                ControlType = ControlType.Normal,
                ImplementCommand = AutoPlotCommand,
            };
            commandList.Add(plugInCommand);
            return commandList;
        }

        public ICommand AutoPlotCommand
        {
            get { return _autoPlotCommand; }
            private set { _autoPlotCommand = value; }
        }

        private bool CanExecuteAutoPlotCommand(object args)
        {
            // Each null check returns false, so the button is disabled whenever there is no shell,
            // window, screen or screen subject to inspect.
            var service = _container.Resolve<IShellApplication>();
            if (service == null) return false;
            if (service.ActiveWindow == null) return false;
            if (service.ActiveWindow.ActiveScreen == null) return false;
            // The button is enabled only when the active screen shows a VALVARIA subject whose
            // view model sits under an assay view model.
            if (!(service.ActiveWindow.ActiveScreen.ScreenSubject is VALVARIAScreenSubject)) return false;
            VALVARIAScreenSubject screenSubject = service.ActiveWindow.ActiveScreen.ScreenSubject as VALVARIAScreenSubject;
            if (screenSubject == null) return false;
            // The subject's own view model may be nested below the assay, so the search climbs
            // through parents until it reaches the assay view model.
            IValvariaViewModel viewModel = FindAssayViewModel(screenSubject.ViewModel);
            if (viewModel == null) return false;
            IValvariaAssay assay = viewModel.GetDataObject() as IValvariaAssay;
            if (assay == null) return false;
            // Both conditions must hold. An assay without molecular characterization, or one that
            // is not in edit status, leaves the button disabled.
            return assay.MolecularCharacterization && assay.Description.Status == ValvariaAssayStatus.Edit;
        }

        /// <summary>
        /// Walks up the Parent chain by recursion and matches on the Type string. It returns the
        /// first match, or null once it steps past the root.
        /// </summary>
        private IValvariaViewModel FindAssayViewModel(IValvariaViewModel vm)
        {
            if (vm == null) return null;
            if (vm.Type == "VALVARIAAssayViewModel")
                return vm;
            return FindAssayViewModel(vm.Parent);
        }

        private void ExecuteAutoPlotCommand(object args)
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            // A new dialog starts with no initial folder, so it opens in the folder of this
            // plug-in's assembly.
            if (string.IsNullOrEmpty(saveDlg.InitialDirectory))
            {
                String assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                saveDlg.InitialDirectory = Path.GetDirectoryName(assemblyPath);
            }
            saveDlg.Title = "Save plots";
            saveDlg.Filter = "Word document(*.doc)|*.doc";
            var showResult = saveDlg.ShowDialog();
            // Cancelling or closing the dialog ends the command before Word is touched.
            if (!showResult.HasValue || (!showResult.Value))
            {
                return;
            }
            object path = saveDlg.FileName;
            var helper = new WordOperator(path);
            // CreateApp returns false when an existing file at the chosen path is still open, and
            // nothing is written in that case.
            if (!helper.CreateApp())
            {
                return;
            }
            // Every assay of the current case is plotted, not only the one on the active screen,
            // and a break follows each assay's block.
            foreach (IValvariaAssay assay in ValvariaCase.Assays)
            {
                CopyPlotsForOneAssay(helper, assay);
                helper.InsertBreak();
            }
            // QuitApp saves and closes the document. Explorer is then started on the file path,
            // quoted so that spaces survive, which opens the file with its associated application.
            helper.QuitApp();
            MessageBox.Show("Finished!");
            Process.Start("explorer.exe", "\"" + (path as string) + "\"");
        }

        /// <summary>
        /// The case is resolved again on each access, so it reflects the document's current case
        /// rather than one captured earlier.
        /// </summary>
        public IValvariaCase ValvariaCase
        {
            get
            {
                var document = _container.Resolve<IValvariaDocument>();
                return document.GetCurrentCase();
            }
        }

        /// <summary>
        /// Turns each property instance into a data tag expressed in the case's current units, then
        /// hands them to the overload below. A null list of either kind yields null.
        /// </summary>
        private List<object> GetAttachDataForPlot(List<IValvariaAssay> assays, List<IValvariaPropertyInstance> propInstances)
        {
            if (assays == null) return null;
            if (propInstances == null) return null;
            var dataTags = new List<VALVARIADataTag>();
            propInstances.ToList().ForEach(
                p =>
                {
                    var dataTag = new VALVARIADataTag();
                    var param = VALVARIAUtility.GetPropertyParameterFromInstance(p, ValvariaCase.CurrentUnits);
                    dataTag.PropertyParameter = param;
                    dataTags.Add(dataTag);
                });
            return GetAttachDataForPlot(assays, dataTags);
        }

        private List<object> GetAttachDataForPlot(List<IValvariaAssay> assays, List<VALVARIADataTag> properties)
        {
            if (assays == null) return null;
            var guids = assays.Select(x => x.uuid).ToList();
            // The returned pair has the same attach data shape the plot methods build by hand:
            // element 0 is the list of assay ids and element 1 is the data tags.
            return (new List<object>() { guids, properties });
        }

        private IValvariaPropertyList PropertyList
        {
            get
            {
                // The list is resolved once and reused for later reads.
                if (_propertyList == null)
                {
                    _propertyList = _container.Resolve<IValvariaPropertyList>();
                }
                return _propertyList;
            }
        }

        /// <summary>
        /// Writes a dashed heading with the assay name, then the distillation plot, twelve property
        /// plots in this fixed order, and the PNA plot. Each property plot and the PNA plot start
        /// with their own break.
        /// </summary>
        private void CopyPlotsForOneAssay(WordOperator wo, IValvariaAssay assay)
        {
            wo.WriteText(string.Format("----------{0}----------", assay.Name));
            CopyDistillationPlot(wo, assay);
            CopyPropertyPlot(wo, assay, "StdLiquidDensity");
            CopyPropertyPlot(wo, assay, "SulfurByWt");
            CopyPropertyPlot(wo, assay, "NitrogenByWt");
            CopyPropertyPlot(wo, assay, "BasicNitrogenByWt");
            CopyPropertyPlot(wo, assay, "AsphalteneByWt");
            CopyPropertyPlot(wo, assay, "CtoHRatioByWt");
            CopyPropertyPlot(wo, assay, "HydrogenByWt");
            CopyPropertyPlot(wo, assay, "ConradsonCarbonByWt");
            CopyPropertyPlot(wo, assay, "MolecularWeight");
            CopyPropertyPlot(wo, assay, "TotalAcidNumber");
            CopyPropertyPlot(wo, assay, "NickelByWt");
            CopyPropertyPlot(wo, assay, "VanadiumByWt");
            CopyPNAPlot(wo, assay);
        }

        private void CopyDistillationPlot(WordOperator wo, IValvariaAssay assay)
        {
            var plotAgent = _container.Resolve<IValvariaPlotManager>("VALVARIAPlotManager");
            wo.WriteText("Distillation plot:");
            // The attach data is the assay id list followed by null, because this plot kind takes
            // no property tags.
            var attachData = new List<object>();
            var guids = GetGuids(assay);
            attachData.Add(guids);
            attachData.Add(null);
            var plotVm = plotAgent.CreateOrActivePlotScreen("cut-dist", attachData);
            var command = new VALVARIAViewModelCommand() { Name = "GetPlotCtrl" };
            // The plot control comes back through the command's output. Anything other than
            // exactly one PlotCtrl leaves the heading in the document with no image.
            plotVm.RunCommand("GetPlotCtrl", command);
            if (command.Output.ParameterLength != 1) return;
            if (!(command.Output.Parameters.ElementAt(0) is PlotCtrl)) return;
            var pltCtrl = command.Output.Parameters.ElementAt(0) as PlotCtrl;
            // The clipboard carries the bitmap to Word, so SetImage must come before PasteData,
            // which pastes whatever the clipboard holds at the end of the document. Whatever the
            // user had on the clipboard is replaced.
            Clipboard.SetImage(pltCtrl.RenderPlotToBitmap((int)pltCtrl.ActualHeight, (int)pltCtrl.ActualHeight));
            wo.PasteData();
        }
        private void CopyPropertyPlot(WordOperator wo, IValvariaAssay assay, string propertyName)
        {
            var plotAgent = _container.Resolve<IValvariaPlotManager>("VALVARIAPlotManager");
            // The break and heading are written before any check, so a property the assay lacks
            // still leaves its heading in the document.
            wo.InsertBreak();

            wo.WriteText(string.Format("{0} plot:", propertyName));
            var attachData = new List<object>();
            var guids = GetGuids(assay);
            attachData.Add(guids);
            var dataTags = GetDataTags(assay, propertyName);
            attachData.Add(dataTags);
            // GetDataTags always returns one tag, whose parameter is null when the assay has no
            // property of that name. For example, an assay without NickelByWt gets the heading
            // "NickelByWt plot:" and no image.
            if (dataTags.Exists(x => x == null || x.PropertyParameter == null))
            {
                return;
            }
            var plotVm = plotAgent.CreateOrActivePlotScreen("prop-prof", attachData);
            // This is sent to the property plot view model before its control is fetched. The
            // distillation and PNA plots do not send it.
            plotVm.RunCommand("SetCheckDataMatchTrue", null);
            var command = new VALVARIAViewModelCommand() { Name = "GetPlotCtrl" };
            plotVm.RunCommand("GetPlotCtrl", command);
            if (command.Output.ParameterLength != 1) return;
            if (!(command.Output.Parameters.ElementAt(0) is PlotCtrl)) return;
            var pltCtrl = command.Output.Parameters.ElementAt(0) as PlotCtrl;
            Clipboard.SetImage(pltCtrl.RenderPlotToBitmap((int)pltCtrl.ActualHeight, (int)pltCtrl.ActualHeight));
            wo.PasteData();
        }

        static List<Guid> GetGuids(IValvariaAssay assay)
        {
            return new List<Guid>() { assay.uuid };
        }

        /// <summary>
        /// Always returns a one-element list. The tag's parameter is set only when the assay is not
        /// null and has a property instance with exactly this name; the first match is used,
        /// converted to the case's current units.
        /// </summary>
        private List<VALVARIADataTag> GetDataTags(IValvariaAssay assay, string propertyName)
        {
            var dataTags = new List<VALVARIADataTag>();
            var dataTag = new VALVARIADataTag();
            if (assay != null)
            {
                var prop = assay.Characterization.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name == propertyName);
                if (prop != null)
                {
                    dataTag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(prop, ValvariaCase.CurrentUnits);
                }
            }
            dataTags.Add(dataTag);
            return dataTags;
        }

        private void CopyPNAPlot(WordOperator wo, IValvariaAssay assay)
        {
            var plotAgent = _container.Resolve<IValvariaPlotManager>("VALVARIAPlotManager");
            wo.InsertBreak();
            wo.WriteText(string.Format("{0} plot:", "PNA"));
            var attachData = new List<object>();
            var guids = GetGuids(assay);
            attachData.Add(guids);
            attachData.Add(null);
            // Follows the same flow as the distillation plot, using the PNA plot key and null
            // tags.
            var plotVm = plotAgent.CreateOrActivePlotScreen("pna", attachData);
            var command = new VALVARIAViewModelCommand() { Name = "GetPlotCtrl" };
            plotVm.RunCommand("GetPlotCtrl", command);
            if (command.Output.ParameterLength != 1) return;
            if (!(command.Output.Parameters.ElementAt(0) is PlotCtrl)) return;
            var pltCtrl = command.Output.Parameters.ElementAt(0) as PlotCtrl;
            Clipboard.SetImage(pltCtrl.RenderPlotToBitmap((int)pltCtrl.ActualHeight, (int)pltCtrl.ActualHeight));
            wo.PasteData();
        }
    }

    /// <summary>
    /// Adds no members to its base. GetUICommandList fills its properties through an object
    /// initializer.
    /// </summary>
    public class VALVARIAPluginCommand : ValvariaBasicPlugInCommand
    {
        public VALVARIAPluginCommand()
        {
        }
    }
}

// Stand-ins for the host program's navigator tree view models, which the plug-ins find by their Type
// names: the case node (VALVARIACaseViewModel) with its assays folder and one node per case assay,
// and the library folder (VALVARIALibraryViewModel) with one node per custom and built-in library.
// The assay and library nodes name the host's plain screens (HostScreens.cs). No more than the
// plug-ins' calls need.
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.Host
{
    /// <summary>A node of the host's tree: its name is its display text; a folder opens no screen.</summary>
    public abstract class HostNodeViewModel : VALVARIABasicViewModel
    {
        protected virtual string ScreenFactoryKey
        {
            get { return null; }
        }

        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig
                {
                    NodeDisplayText = Name,
                    MainFactoryKey = ScreenFactoryKey,
                    MainSubject = new VALVARIAScreenSubject { ViewModel = this }
                };
            }
            set
            {
            }
        }

        protected void AddChild(IValvariaViewModel child)
        {
            child.Parent = this;
            Children.Add(child);
        }
    }

    /// <summary>The current case's node; its one child is the assays folder.</summary>
    public class VALVARIACaseViewModel : HostNodeViewModel
    {
        private readonly IValvariaDocument _document;

        public VALVARIACaseViewModel(IValvariaDocument document)
        {
            _document = document;
            Type = VALVARIAViewModelTypes.VALVARIACaseViewModel;
            Name = "Case";
            AddChild(new VALVARIAAssaysViewModel());
            UpdateChildren();
        }

        public override object GetDataObject()
        {
            return _document.GetCurrentCase();
        }

        public override void UpdateChildren()
        {
            Children[0].UpdateChildren();
        }
    }

    /// <summary>The assays folder of the case: one node per case assay.</summary>
    public class VALVARIAAssaysViewModel : HostNodeViewModel
    {
        private List<IValvariaViewModel> _selected = new List<IValvariaViewModel>();

        public VALVARIAAssaysViewModel()
        {
            Type = "VALVARIAAssaysViewModel";
            Name = "Assays";
        }

        /// <summary>Drops the nodes of assays no longer in the case and adds one for each assay without one.</summary>
        public override void UpdateChildren()
        {
            List<IValvariaAssay> assays = ((IValvariaCase)Parent.GetDataObject()).Assays;
            foreach (IValvariaViewModel node in Children.Where(n => !assays.Contains((IValvariaAssay)n.GetDataObject())).ToList())
            {
                Children.Remove(node);
            }
            foreach (IValvariaAssay assay in assays.Where(a => Children.All(n => n.GetDataObject() != a)).ToList())
            {
                var node = new VALVARIAAssayViewModel { Name = assay.Name };
                node.SetDataObject(assay);
                AddChild(node);
            }
            RaiseStatusChanged();
        }

        /// <summary>
        /// "SelectAssay" selects the given assay nodes; "CharacterMatchCut" characterizes the selected
        /// assays, matching their cuts rather than the whole crude.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SelectAssay":
                    _selected = new List<IValvariaViewModel>((List<IValvariaViewModel>)args);
                    break;
                case "CharacterMatchCut":
                    foreach (IValvariaViewModel node in _selected)
                    {
                        var assay = (IValvariaAssay)node.GetDataObject();
                        assay.AdjustBulk = false;
                        assay.Characterize();
                        node.RaiseStatusChanged();
                    }
                    break;
            }
        }
    }

    /// <summary>A case assay's node: its data object is the assay, its id the assay's, and it opens the host's assay screen.</summary>
    public class VALVARIAAssayViewModel : HostNodeViewModel
    {
        public const string ScreenKey = "VALVARIAAssayScreenFactory";

        private IValvariaAssay _assay;

        public VALVARIAAssayViewModel()
        {
            Type = "VALVARIAAssayViewModel";
        }

        protected override string ScreenFactoryKey
        {
            get { return ScreenKey; }
        }

        public override void SetDataObject(object data)
        {
            _assay = (IValvariaAssay)data;
            DataId = _assay.uuid;
        }

        public override object GetDataObject()
        {
            return _assay;
        }

        /// <summary>The pane of its assay screen, named after the node's id as its navigator node names it.</summary>
        public override void GetPaneName(List<string> names)
        {
            names.Add(MakeLegalPaneName(DataId.ToString()));
        }
    }

    /// <summary>
    /// The library folder: the custom libraries folder, then one node per built-in library of the
    /// library configuration, added when the libraries reload.
    /// </summary>
    public class VALVARIALibraryViewModel : HostNodeViewModel
    {
        public VALVARIALibraryViewModel(IEventAggregator eventAggregator)
        {
            Type = "VALVARIALibraryViewModel";
            Name = "Libraries";
            AddChild(new VALVARIAAssayLibrarySummaryViewModel(eventAggregator));
            eventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(e => UpdateChildren());
            UpdateChildren();
        }

        public override void UpdateChildren()
        {
            foreach (LibraryConfig config in VALVARIALibraryConfiguration.Libraries.Where(c => c.IsBuildIn && Children.All(n => n.GetDataObject() != c)).ToList())
            {
                var node = new VALVARIAUserAssayLibraryViewModel { Type = VALVARIAViewModelTypes.BuiltInAssayLibraryViewModel };
                node.SetDataObject(config);
                AddChild(node);
            }
            RaiseStatusChanged();
        }
    }

    /// <summary>
    /// One node per custom library of the library configuration, rebuilt when a custom library
    /// changes or the libraries reload. A library keeps its node (and so the pane names of its
    /// screens) while its configuration entry stays.
    /// </summary>
    public class VALVARIAAssayLibrarySummaryViewModel : HostNodeViewModel
    {
        public VALVARIAAssayLibrarySummaryViewModel(IEventAggregator eventAggregator)
        {
            Type = "VALVARIAAssayLibrarySummaryViewModel";
            Name = "Custom libraries";
            eventAggregator.GetEvent<VALVARIACustomLibraryChangedEvent>().Subscribe(e => UpdateChildren());
            eventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(e => UpdateChildren());
            UpdateChildren();
        }

        public override void UpdateChildren()
        {
            List<LibraryConfig> configs = VALVARIALibraryConfiguration.Libraries.Where(c => !c.IsBuildIn).ToList();
            foreach (IValvariaViewModel node in Children.Where(n => !configs.Contains((LibraryConfig)n.GetDataObject())).ToList())
            {
                Children.Remove(node);
            }
            foreach (LibraryConfig config in configs.Where(c => Children.All(n => n.GetDataObject() != c)))
            {
                var node = new VALVARIAUserAssayLibraryViewModel();
                node.SetDataObject(config);
                AddChild(node);
            }
            RaiseStatusChanged();
        }

        /// <summary>The library manager has the nodes checked before it lists the libraries: they follow the configuration.</summary>
        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "CheckLibrary")
            {
                UpdateChildren();
            }
        }
    }

    /// <summary>
    /// A custom library's node (or, by its Type, a built-in library's): its data object is the
    /// library's configuration entry, and it opens the host's library screen.
    /// </summary>
    public class VALVARIAUserAssayLibraryViewModel : HostNodeViewModel
    {
        public const string ScreenKey = "VALVARIAAssayLibraryScreenFactory";

        private LibraryConfig _config;

        public VALVARIAUserAssayLibraryViewModel()
        {
            Type = "VALVARIAUserAssayLibraryViewModel";
        }

        protected override string ScreenFactoryKey
        {
            get { return ScreenKey; }
        }

        public override void SetDataObject(object data)
        {
            _config = (LibraryConfig)data;
            Name = _config.NodeText;
        }

        public override object GetDataObject()
        {
            return _config;
        }

        /// <summary>"UpdateViewModelName" takes the renamed library's node text; "DeleteLibraryViewModel" takes the node out of the tree.</summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "UpdateViewModelName":
                    Name = _config.NodeText;
                    RaiseStatusChanged();
                    break;
                case "DeleteLibraryViewModel":
                    Parent.Children.Remove(this);
                    Parent.RaiseStatusChanged();
                    break;
            }
        }
    }
}

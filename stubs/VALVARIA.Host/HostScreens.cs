// Stand-ins for the host program's own window parts: its navigator pane (the case and library trees
// of the document) and the plain screens its assay and library nodes open. They name WPF types, so
// the example registers them (HostShell.Register) and the tests, which call HostStandIns.Register,
// do not.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;

namespace VALVARIA.Host
{
    public static class HostShell
    {
        /// <summary>Registers the host's screens with the screen catalog and its navigator with the navigator region.</summary>
        public static void Register(IUnityContainer container)
        {
            IScreenFactoryCatalog catalog = container.Resolve<IScreenFactoryCatalog>();
            catalog.RegisterScreenFactory(VALVARIAAssayViewModel.ScreenKey, typeof(HostAssayScreen));
            catalog.RegisterScreenFactory(VALVARIAUserAssayLibraryViewModel.ScreenKey, typeof(HostLibraryScreen));
            container.Resolve<ICommonShellViewRegistry>().RegisterViewWithRegion(CommonShellRegions.NavigatorRegion,
                c => new HostNavigatorView(c.Resolve<IValvariaDocument>()));
        }
    }

    /// <summary>The host's navigator: a node tree per document model; selecting a node shows its screen.</summary>
    public class HostNavigatorView : TreeView
    {
        private readonly IValvariaDocument _document;

        public HostNavigatorView(IValvariaDocument document)
        {
            _document = document;
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children"), VisualTree = text };
            AddNodes(document.Models);
            ((INotifyCollectionChanged)document.Models).CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    AddNodes(e.NewItems.Cast<IValvariaViewModel>());
                }
            };
            SelectedItemChanged += (sender, e) => (e.NewValue as SimpleNavigatorTreeNode)?.ExecuteShowScreen(null);
        }

        /// <summary>The PIMS tables node has a navigator of its own.</summary>
        private void AddNodes(IEnumerable<IValvariaViewModel> models)
        {
            foreach (IValvariaViewModel model in models.Where(m => m.Type != VALVARIAViewModelTypes.VALVARIAPimsTableViewModel))
            {
                Items.Add(CreateNode(model));
            }
        }

        private NavigatorTreeNode CreateNode(IValvariaViewModel vm)
        {
            NavigatorTreeNode node = _document.CreateNodeByViewModel(vm);
            foreach (IValvariaViewModel child in vm.Children)
            {
                node.Children.Add(CreateNode(child));
            }
            return node;
        }
    }

    /// <summary>The host's assay screen: the assay of its node, by name and status.</summary>
    public class HostAssayScreen : ScreenDocumentControl
    {
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            var assay = (IValvariaAssay)((VALVARIAScreenSubject)screenSubjectOpaque).ViewModel.GetDataObject();
            Header = assay.Name;
            Content = new TextBlock { Text = assay.Name + ": " + assay.Description.Status, Margin = new Thickness(8) };
        }
    }

    /// <summary>The host's library screen: the assays of its node's custom library.</summary>
    public class HostLibraryScreen : ScreenDocumentControl
    {
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            var config = (LibraryConfig)((VALVARIAScreenSubject)screenSubjectOpaque).ViewModel.GetDataObject();
            IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineObjectByConfig(container.Resolve<IValvariaAssayLibraryManager>(), config);
            Header = config.LibraryText;
            Content = new ListBox { ItemsSource = library.AssayNames };
        }
    }
}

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
using BelneLia.TorroRex.PIMSHostWrapper;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;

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
                c => new HostNavigatorView(c.Resolve<IValvariaDocument>(), c.Resolve<IEventAggregator>()));
        }
    }

    /// <summary>
    /// The host's navigator: a node tree per document model; selecting a node shows its screen. It
    /// follows the nodes the plug-ins add and delete, and goes to the node they navigate to (the
    /// document shows that node's screen).
    /// </summary>
    public class HostNavigatorView : TreeView
    {
        private readonly IValvariaDocument _document;
        private bool _navigating;

        public HostNavigatorView(IValvariaDocument document, IEventAggregator events)
        {
            _document = document;
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Text"));
            ItemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children"), VisualTree = text };
            ItemContainerStyle = new Style(typeof(TreeViewItem));
            ItemContainerStyle.Setters.Add(new Setter(TreeViewItem.IsExpandedProperty, new Binding("IsExpanded") { Mode = BindingMode.TwoWay }));
            ItemContainerStyle.Setters.Add(new Setter(TreeViewItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            AddNodes(document.Models);
            ((INotifyCollectionChanged)document.Models).CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    AddNodes(e.NewItems.Cast<IValvariaViewModel>());
                }
            };
            SelectedItemChanged += (sender, e) =>
            {
                if (!_navigating)
                {
                    (e.NewValue as SimpleNavigatorTreeNode)?.ExecuteShowScreen(null);
                }
            };
            events.GetEvent<VALVARIAAddNodeEvent>().Subscribe(e => Follow(e.Updatenode, e.SubModels, true));
            events.GetEvent<VALVARIADeleteNodeEvent>().Subscribe(e => Follow(e.Updatenode, e.SubModels, false));
            events.GetEvent<VALVARIANavigatorToEvent>().Subscribe(NavigateTo);
        }

        /// <summary>Adds the nodes of the added view models under the node of their parent, or takes the deleted ones out.</summary>
        private void Follow(IValvariaViewModel parent, IEnumerable<IValvariaViewModel> subModels, bool add)
        {
            List<NavigatorTreeNode> path = parent == null ? null : PathTo(Items.Cast<NavigatorTreeNode>(), parent.DataId.ToString());
            if (path == null)
            {
                return;
            }
            NavigatorTreeNode node = path.Last();
            foreach (IValvariaViewModel vm in subModels)
            {
                NavigatorTreeNode child = node.Children.FirstOrDefault(n => n.Key == vm.DataId.ToString());
                NavigatorTreeNode added = add && child == null ? PIMSTableNavigatorView.CreateNode(_document, vm) : null;
                if (added != null)
                {
                    node.Children.Add(added);
                }
                else if (!add && child != null)
                {
                    (child as VALVARIANavigatorTreeNode)?.ClearViewModel();
                    node.Children.Remove(child);
                }
            }
        }

        /// <summary>Selects the node the path ends in, its folders expanded, without showing its screen again.</summary>
        private void NavigateTo(VALVARIANavigatorToEventArgs e)
        {
            List<NavigatorTreeNode> path = e.Path.Count == 0 ? null : PathTo(Items.Cast<NavigatorTreeNode>(), e.Path.Last());
            if (path == null)
            {
                return;
            }
            path.Take(path.Count - 1).ToList().ForEach(n => n.IsExpanded = true);
            _navigating = true;
            path.Last().IsSelected = true;
            _navigating = false;
        }

        /// <summary>The nodes from a root down to the node with the key (a view model's id), or null.</summary>
        private static List<NavigatorTreeNode> PathTo(IEnumerable<NavigatorTreeNode> nodes, string key)
        {
            foreach (NavigatorTreeNode node in nodes)
            {
                List<NavigatorTreeNode> path = node.Key == key ? new List<NavigatorTreeNode>() : PathTo(node.Children, key);
                if (path != null)
                {
                    path.Insert(0, node);
                    return path;
                }
            }
            return null;
        }

        /// <summary>The PIMS tables node has a navigator of its own.</summary>
        private void AddNodes(IEnumerable<IValvariaViewModel> models)
        {
            foreach (IValvariaViewModel model in models.Where(m => m.Type != VALVARIAViewModelTypes.VALVARIAPimsTableViewModel))
            {
                NavigatorTreeNode node = PIMSTableNavigatorView.CreateNode(_document, model);
                if (node != null)
                {
                    Items.Add(node);
                }
            }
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

    /// <summary>The host's library screen: the assays of its node's library, and the host's adding of the chosen ones to the case.</summary>
    public class HostLibraryScreen : ScreenDocumentControl
    {
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            var config = (LibraryConfig)((VALVARIAScreenSubject)screenSubjectOpaque).ViewModel.GetDataObject();
            IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineObjectByConfig(container.Resolve<IValvariaAssayLibraryManager>(), config);
            Header = config.LibraryText;
            var assays = new ListBox { ItemsSource = library.AssayNames, SelectionMode = SelectionMode.Extended };
            var add = new Button { Content = "Add to case", HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(4) };
            add.Click += (sender, e) => container.Resolve<IValvariaDocument>().SendLibraryAssaysToCase(assays.SelectedItems.Cast<string>().ToList(), config.Name);
            var content = new DockPanel();
            DockPanel.SetDock(add, Dock.Top);
            content.Children.Add(add);
            content.Children.Add(assays);
            Content = content;
        }
    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Ribbon;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The navigator of the PIMS tables: a tree of the PIMS tables node and its children. Selecting
    /// a node shows its screen; commands go to the PIMS tables node.
    /// </summary>
    public partial class PIMSTableNavigatorView : UserControl, IValvariaNavigatorView
    {
        private readonly Dictionary<string, RibbonGroupCollection> _ribbonGroups = new Dictionary<string, RibbonGroupCollection>();
        private TreeNavigatorViewModel _viewModel;
        private bool _isTreeBuiltHere;

        public PIMSTableNavigatorView()
        {
            InitializeComponent();
            ViewModel = new TreeNavigatorViewModel();
            Loaded += PIMSTableNavigatorView_Loaded;
        }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        public string Type
        {
            get { return VALVARIANavigatorViewTypes.PimsTables; }
        }

        public bool IsSelected
        {
            get { return IsVisible; }
        }

        public TreeNavigatorViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        public int Id { get; set; }

        public void SetNodeVisibility(bool bVisible)
        {
            foreach (NavigatorTreeNode node in ViewModel.Nodes)
            {
                node.IsVisible = bVisible;
            }
        }

        /// <summary>
        /// The ribbon groups kept under a tab name; the first call for a name starts an empty
        /// collection.
        /// </summary>
        public RibbonGroupCollection GetGroupInTabItem(string name)
        {
            RibbonGroupCollection groups;
            if (!_ribbonGroups.TryGetValue(name, out groups))
            {
                groups = new RibbonGroupCollection();
                _ribbonGroups[name] = groups;
            }
            return groups;
        }

        public void RunCommand(string commandname, object args)
        {
            IValvariaViewModel pimsTable = UnityContainer.Resolve<IValvariaDocument>().GetPimsTableModel();
            if (pimsTable != null)
            {
                pimsTable.RunCommand(commandname, args);
            }
        }

        /// <summary>
        /// When the shell gave no nodes, the tree is built from the document's PIMS tables node, and
        /// built again whenever a node is added (the tables node itself or one under it).
        /// </summary>
        private void PIMSTableNavigatorView_Loaded(object sender, RoutedEventArgs e)
        {
            if ((ViewModel.Nodes.Count != 0 && !_isTreeBuiltHere) || UnityContainer == null)
            {
                return;
            }
            if (!_isTreeBuiltHere)
            {
                UnityContainer.Resolve<IEventAggregator>().GetEvent<VALVARIAAddNodeEvent>().Subscribe(AddNodeEventHandler, true);
                _isTreeBuiltHere = true;
            }
            AddNodeEventHandler(null);
        }

        private void AddNodeEventHandler(VALVARIAAddNodeEventArgs e)
        {
            IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
            IValvariaViewModel pimsTable = document.GetPimsTableModel();
            ViewModel.Nodes.Clear();
            if (pimsTable != null)
            {
                ViewModel.Nodes.Add(CreateNode(document, pimsTable));
            }
        }

        /// <summary>A view model's node with its children's nodes; a view model the document gives no node has none.</summary>
        public static NavigatorTreeNode CreateNode(IValvariaDocument document, IValvariaViewModel vm)
        {
            NavigatorTreeNode node = document.CreateNodeByViewModel(vm);
            if (node == null)
            {
                return null;
            }
            foreach (IValvariaViewModel child in vm.Children)
            {
                NavigatorTreeNode childNode = CreateNode(document, child);
                if (childNode != null)
                {
                    node.Children.Add(childNode);
                }
            }
            return node;
        }

        private void NavigatorTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SimpleNavigatorTreeNode node = e.NewValue as SimpleNavigatorTreeNode;
            if (node != null)
            {
                node.ExecuteShowScreen(null);
            }
        }
    }
}

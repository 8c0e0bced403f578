/*
 * Mirrors a tree of view models as navigator nodes in a WPF tree and opens their screens. When a
 * node's view model raises StatusChanged, the node refreshes its text, key, image, visibility and
 * tooltip from the NodeConfig, then matches its children against ViewModel.Children by DataId: it
 * drops nodes that are gone, inserts new ones built from each child's config, and can sort them by
 * Text. Showing a screen publishes one ShowScreenEvent for the main screen and one for each
 * additional subject through EventAggregator, with pane names passed through MakeLegalPaneName.
 * Mode and the before/after commands are static, so SetRunMode and ResetCommand on any node change
 * them for every node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Input;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The static members below are shared state that any instance can change, while ViewModel and
    /// AdditionalScreen belong to each node.
    /// </summary>
    public class VALVARIANavigatorTreeNode : SimpleNavigatorTreeNode, IValvariaNavigatorTreeNode
    {
        /// <summary>
        /// Publishes the main screen in a new tab, then one tab per VALVARIA additional subject. In
        /// Normal mode the before/after commands run around this, and only when the caller did not
        /// ask for a new tab.
        /// </summary>
        protected override void InternalExecuteShowScreen(ShowScreenOptions options)
        {
            // Mode is static, so this reads whatever SetRunMode last set on any node; at its
            // default of Print neither the Before nor the After command runs.
            if (VALVARIANavigatorTreeNode.Mode == VALVARIARunMode.Normal)
            {
                if (options == null || options.CreateNewTab == null || options.CreateNewTab == false)
                {
                    if (VALVARIANavigatorTreeNode.BeforePopupScreenCommand != null)
                    {
                        VALVARIANavigatorTreeNode.BeforePopupScreenCommand.Execute(this.ViewModel.DataId);
                    }
                }                
            }

            // With no aggregator nothing is published; the Before command above may already have
            // run, and the After command is not reached.
            if (EventAggregator == null)
            {
                return;
            }

            // The pane name comes from Key, so a numeric DataId such as "42" becomes "_42".
            var eventArgs = new ShowScreenEventArgs
            {
                ScreenFactoryKey = this.ScreenFactoryKey,
                ScreenSubject = this.ScreenSubject,
                PaneName = VALVARIANavigatorTreeNode.MakeLegalPaneName(this.Key),
                CreateNewTab = true,
                InitialLocation = ScreenLocation.NewTab
            };

            // A null options value would make the main screen lose the tab settings that are built
            // into eventArgs above. The After check below uses the options the caller passed.
            var callerOptions = options;
            if (options == null)
            {
                options = new ShowScreenOptions()
                {
                    PaneName = VALVARIANavigatorTreeNode.MakeLegalPaneName(this.Key),
                    CreateNewTab = true,
                    InitialLocation = ScreenLocation.NewTab
                };
            }
            eventArgs.ApplyShowScreenOptions(options);
            EventAggregator.GetEvent<ShowScreenEvent>().Publish(eventArgs);
            // Subjects that are not VALVARIAAdditionalScreenSubject are passed over without
            // publishing anything.
            foreach (var subject in AdditionalScreen)
            {
                var afamsubject = subject as VALVARIAAdditionalScreenSubject;
                if (afamsubject != null)
                {
                    var eventargs = new ShowScreenEventArgs
                    {
                        ScreenFactoryKey = afamsubject.FactoryKey,
                        ScreenSubject = subject,
                    };
                    var optionsin = new ShowScreenOptions()
                    {
                        CreateNewTab = true,
                        PaneName = VALVARIANavigatorTreeNode.MakeLegalPaneName(afamsubject.AdditionalString + " " + afamsubject.FactoryKey)
                    };
                    eventargs.ApplyShowScreenOptions(optionsin);
                    EventAggregator.GetEvent<ShowScreenEvent>().Publish(eventargs);
                }
            }
            // This is published after every tab event and names the main pane; it is sent only
            // when there are additional subjects.
            if (AdditionalScreen.Count > 0)
            {
                EventAggregator.GetEvent<VALVARIAActiveScreenEvent>().Publish(new VALVARIAActiveScreenEventArgs { PaneName = eventArgs.PaneName });
            }
            if (VALVARIANavigatorTreeNode.Mode == VALVARIARunMode.Normal)
            {
                // The check uses callerOptions, so a caller who passed null still counts as not
                // asking for a new tab, just as in the Before check.
                if (callerOptions == null || callerOptions.CreateNewTab == null || callerOptions.CreateNewTab == false)
                {
                    if (VALVARIANavigatorTreeNode.AfterPopupScreenCommand != null)
                    {
                        VALVARIANavigatorTreeNode.AfterPopupScreenCommand.Execute(this.ViewModel.DataId);
                    }
                }
            }
        }

        /// <summary>
        /// Only a ReCutScreenSubject is switched to OpenExisting; any other subject is left as it
        /// is.
        /// </summary>
        private void SetReCutStartupType()
        {
            if (this.ScreenSubject is ReCutScreenSubject)
            {
                var subject = this.ScreenSubject as ReCutScreenSubject;
                if (subject != null)
                {
                    subject.StartupType = VALVARIAReCutStartupType.OpenExisting;
                }
            }
        }

        /// <summary>
        /// Starts empty; CreateNodeByViewModel fills it from NodeConfig.AdditionalSubjects.
        /// </summary>
        private List<ScreenSubject> _additionalScreen = new List<ScreenSubject>();

        public List<ScreenSubject> AdditionalScreen
        {
            get { return _additionalScreen; }
            set { _additionalScreen = value; }
        }

        /// <summary>
        /// Legal means a letter or '_' first, then only letters, digits or '_'; "a1_b" passes,
        /// while "1a", "a-b", null and "" fail. Char.IsLetter also accepts non-ASCII letters.
        /// </summary>
        public static bool IsLegalPaneName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (!Char.IsLetter(name[0]) && name[0] != '_')
            {
                return false;
            }
            int i = 0;
            foreach (char ch in name)
            {
                i++;
                if (ch != '_' && !Char.IsLetter(ch))
                {
                    if (i == 1)
                    {
                        return false;
                    }
                    if (!Char.IsDigit(ch))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A legal name is returned unchanged. Any other non-empty name yields a legal one, because
        /// a '_' goes in front of a bad first character and every other character that is not
        /// allowed becomes letters and digits. An empty name comes back empty.
        /// </summary>
        public static string MakeLegalPaneName(string name)
        {
            if (IsLegalPaneName(name))
            {
                return name;
            }

            var sb = new StringBuilder();
            bool first = true;
            foreach (char ch in name)
            {
                // The UTF-16 code unit value is written as lowercase hex without padding, e.g. '-'
                // (45) gives "0x2d".
                int cha = Convert.ToInt32(ch);
                if (first)
                {
                    // The prefix only guards the start, and the character itself is still handled
                    // below, so "-x" becomes "_0x2dx".
                    if (!Char.IsLetter(ch) && ch != '_')
                    {
                        sb.Append('_');
                    }
                    first = false;
                }
                if (ch == '_' || Char.IsLetterOrDigit(ch))
                {
                    sb.Append(ch);
                }
                else
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "0x{0:x}", cha));               
                }
            }

            return sb.ToString();
        }

        private ContextMenu _cm; 

        /// <summary>
        /// Each call builds a fresh menu and replaces _cm. An entry keyed "Seperator" with a null
        /// command becomes a separator. Icons are matched by the first MenuIcons key equal to the
        /// command key. Unlike OnContextMenuOpening, a trailing separator is kept here.
        /// </summary>
        public ContextMenu GetContextMenu()
        {            
            if (this.ViewModel == null)
            {
                return null;
            }

            _cm = new ContextMenu();

            foreach (var command in this.ViewModel.NodeConfig.MenuCommands)
            {
                Image image = null;
                foreach (var icon in this.ViewModel.NodeConfig.MenuIcons)
                {
                    if (icon.Key.Equals(command.Key))
                    {
                        image = icon.Value;
                        break;                        
                    }
                }
                if (string.Equals(command.Key, "Seperator") && command.Value == null)
                {
                    this._cm.Items.Add(new Separator());
                }
                else
                {
                    // CommandParameter is the node, so each command receives this node, not the
                    // view model.
                    this._cm.Items.Add(new MenuItem
                    {
                        Command = command.Value,
                        CommandParameter = this,
                        Header = command.Key,
                        Icon = image,
                    });
                }
            }

            return _cm;
        }

        /// <summary>
        /// Lets the view model add its own items first, then appends the configured entries and
        /// drops one trailing separator. The configured entries are skipped when ViewModel is
        /// null.
        /// </summary>
        public override void OnContextMenuOpening(System.Windows.Controls.ContextMenuEventArgs e, System.Windows.Controls.ContextMenu contextMenuToShow)
        {
            // With no menu, nothing is added, but the base handler still runs.
            if (contextMenuToShow != null)
            {
                if (this.ViewModel != null)
                {
                    this.ViewModel.HandleNodeContextMenu(contextMenuToShow);
                }

                if (this.ViewModel != null)
                foreach (var command in this.ViewModel.NodeConfig.MenuCommands)
                {
                    Image image = null;
                    foreach (var icon in this.ViewModel.NodeConfig.MenuIcons)
                    {
                        if (icon.Key.Equals(command.Key))
                        {
                            image = icon.Value;
                            break;
                        }
                    }

                    if (string.Equals(command.Key, "Seperator") && command.Value == null)
                    {
                        contextMenuToShow.Items.Add(new Separator());
                    }
                    else
                    {
                        contextMenuToShow.Items.Add(new MenuItem
                        {
                            Command = command.Value,
                            CommandParameter = this,
                            Header = command.Key,
                            Icon = image,
                        });
                    }
                }

                // Only the last item is checked, so a single trailing separator is removed,
                // whether it came from the config or from HandleNodeContextMenu.
                int idx = contextMenuToShow.Items.Count - 1;
                if (idx >= 0)
                {
                    object obj = contextMenuToShow.Items.GetItemAt(idx);
                    if (obj is Separator)
                    {
                        contextMenuToShow.Items.Remove(obj);
                    }
                }
            }
            base.OnContextMenuOpening(e, contextMenuToShow);
        

        }
        
        private IValvariaViewModel _viewModel;

        public IValvariaViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            // The handler moves from the old view model to the new one, so a replaced or cleared
            // view model no longer drives this node; ClearViewModel depends on this.
            set
            {
                if (_viewModel != null)
                {
                    _viewModel.StatusChanged -= ViewModel_StatusChanged;             
                }
                _viewModel = value;
                if (_viewModel != null)
                {
                    _viewModel.StatusChanged += ViewModel_StatusChanged;
                }
            }
        }

        /// <summary>
        /// Children are cleared before the node itself, which detaches the whole subtree from
        /// StatusChanged; children of other node types and their subtrees are skipped.
        /// </summary>
        public void ClearViewModel()
        {
            foreach (var child in this.Children)
            {
                VALVARIANavigatorTreeNode node = child as VALVARIANavigatorTreeNode;
                if (node != null)
                {
                    node.ClearViewModel();
                }
            }
            ViewModel = null;
        }

        /// <summary>
        /// Returns null when NodeConfig is null, and the caller skips that view model. Key is
        /// DataId.ToString(), the same value ViewModel_StatusChanged assigns later.
        /// </summary>
        private VALVARIANavigatorTreeNode CreateNodeByViewModel(IValvariaViewModel vm)
        {
            var nodeconfig = vm.NodeConfig;
            if (nodeconfig == null)
            {
                return null;
            }
            var vmNode = new VALVARIANavigatorTreeNode()
            {
                Text = nodeconfig.NodeDisplayText,
                Key = vm.DataId.ToString(),
                EventAggregator = EventAggregator,
                ScreenFactoryKey = nodeconfig.MainFactoryKey,
                ScreenSubject = nodeconfig.MainSubject as ScreenSubject,
                ViewModel = vm,                 
                Image = nodeconfig.Image,
                IsVisible = vm.IsEnable,
                Tooltip = nodeconfig.ToolTip,
            };
            // The expand image only applies when the config has no fixed Image, and it follows the
            // new node's current IsExpanded.
            ApplyExpandImage(nodeconfig, vmNode);
            
            // The typed foreach casts each element to ScreenSubject.
            foreach (ScreenSubject subject in vm.NodeConfig.AdditionalSubjects)
            {
                vmNode.AdditionalScreen.Add(subject);
            }
            return vmNode;            
        }

        /// <summary>
        /// Index 0 is the expanded image and index 1 the collapsed one; it takes at least two
        /// images and a null Image, otherwise the node's image is left alone.
        /// </summary>
        public static void ApplyExpandImage(VALVARIANodeConfig nodeconfig, VALVARIANavigatorTreeNode node)
        {
            if (nodeconfig.Image == null && nodeconfig.ExpandImages != null && nodeconfig.ExpandImages.Count >= 2)
            {
                if (node.IsExpanded)
                {
                    node.Image = nodeconfig.ExpandImages[0];
                }
                else 
                {
                    node.Image = nodeconfig.ExpandImages[1];
                }
            }
        }

        void ViewModel_StatusChanged(object sender, EventArgs e)
        {
            // Captured before Key is reset from DataId, so the close request targets the pane name
            // the node had until now.
            string oldPaneName = this.Key;
            if (this.ViewModel != null)
            {
                var nodeconfig = ViewModel.NodeConfig;
                this.Text = nodeconfig.NodeDisplayText;
                this.Key = ViewModel.DataId.ToString();
                var subject = this.ScreenSubject as VALVARIAScreenSubject;
                if (subject != null)
                {
                    subject.ViewModel = ViewModel;    
                }
                // Image is reset from the config first, so ApplyExpandImage can replace it when
                // the config has none.
                this.Image = nodeconfig.Image;
                ApplyExpandImage(nodeconfig, this);
                this.IsVisible = ViewModel.IsEnable;
                this.Tooltip = nodeconfig.ToolTip;
            }

            // With no view model this tests the node's existing visibility.
            if (!this.IsVisible)
            {
                var args = new VALVARIACloseScreensEventArgs();
                args.PaneNames.Add(VALVARIABasicViewModel.MakeLegalPaneName(oldPaneName));
                EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(args);
            }

            //remove unowned child nodes
            var removelist = new List<NavigatorTreeNode>();
            // Removals are gathered first because removing from Children inside this loop would
            // change the collection while it is being enumerated.
            foreach (var child in this.Children)
            {
                var node = child as VALVARIANavigatorTreeNode;
                if (node == null)
                {
                    continue;
                }

                var vm = ViewModel.Children.FirstOrDefault(x => x.DataId.Equals(node.ViewModel.DataId));
                if (vm == null)
                {
                    node.ClearViewModel();
                    removelist.Add(child);
                }
            }
            foreach (var child in removelist)
            {
                this.Children.Remove(child);
            }

            //add lack child
            int idx = 0;
            foreach (var vm in ViewModel.Children)
            {
                bool existflag = false;
                foreach (var child in this.Children)
                {
                    var node = child as VALVARIANavigatorTreeNode;
                    if (node != null)
                    {
                        if (node.ViewModel.DataId.Equals(vm.DataId))
                        {
                            existflag = true;
                            break;
                        }
                    }
                }
                
                if (!existflag)
                {
                    var newnode = CreateNodeByViewModel(vm);
                    // A view model without NodeConfig yields no node and does not advance idx.
                    if (newnode != null)
                    {
                        this.Children.Insert(idx, newnode);
                    }
                    else
                    {
                        continue;
                    }
                }
                idx++;
            }

            // Nodes are sorted by Text with NameComparer, then each is moved to index i in
            // ascending order, so positions already filled stay put. Children that are not
            // SimpleNavigatorTreeNode end up after the sorted ones. List.Sort is unstable, so
            // nodes with equal Text may swap places.
            if(ViewModel != null && ViewModel.NodeConfig != null && ViewModel.NodeConfig.IsSortSubNode)
            {
                List<NavigatorTreeNode> childs = this.Children.ToList<NavigatorTreeNode>();
                List<SimpleNavigatorTreeNode> nodes = new List<SimpleNavigatorTreeNode>();
                foreach(var node in childs)
                {
                    var nmNode = node as SimpleNavigatorTreeNode;
                    if (nmNode != null)
                        nodes.Add(nmNode);
                }

                nodes.Sort(new NameComparer());
                var count = nodes.Count;
                for(var i = 0; i < count; i++)
                {
                    var oldIndex = Children.IndexOf(nodes[i]); 
                    Children.Move(oldIndex, i);
                }
            }
        }

        /// <summary>
        /// Shared by every node and called with the node's ViewModel.DataId; a null value skips the
        /// call.
        /// </summary>
        public static ICommand BeforePopupScreenCommand { get; set; } 

        public static ICommand AfterPopupScreenCommand { get; set; }

        /// <summary>
        /// Print is the default, so before/after commands stay off until SetRunMode selects Normal.
        /// </summary>
        private static VALVARIARunMode _mode = VALVARIARunMode.Print;

        public static VALVARIARunMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// The base runs first so IsExpanded has its new value when the expand image is picked.
        /// </summary>
        protected override void OnIsExpandedChanged()
        {
            base.OnIsExpandedChanged();
            if(ViewModel != null)
                ApplyExpandImage(ViewModel.NodeConfig, this);
        }

        /// <summary>
        /// Names must match exactly and case-sensitively; any other name is ignored. The change is
        /// static and affects all nodes.
        /// </summary>
        public void ResetCommand(string cmdname, ICommand command)
        {
            if (string.Equals("BeforePopupScreenCommand", cmdname))
            {
                VALVARIANavigatorTreeNode.BeforePopupScreenCommand = command;
            }
            if (string.Equals("AfterPopupScreenCommand", cmdname))
            {
                VALVARIANavigatorTreeNode.AfterPopupScreenCommand = command;
            }
        }

        public void SetRunMode(VALVARIARunMode mode)
        {
            VALVARIANavigatorTreeNode.Mode = mode;
        }


        /// <summary>
        /// Reads the tooltip straight from NodeConfig, not from the Tooltip property, and gives an
        /// empty string when there is no view model.
        /// </summary>
        public override string TooltipReadOnly
        {
            get
            {
                if (ViewModel != null)
                {
                    return ViewModel.NodeConfig.ToolTip;
                }
                return string.Empty;
            }
        }            
    }

    public class NameComparer : IComparer<SimpleNavigatorTreeNode>
    {
        public int Compare(SimpleNavigatorTreeNode x, SimpleNavigatorTreeNode y)
        {
            // String.CompareTo compares with the current culture, so the sort order can depend on
            // the culture the program runs under.
            return x.Text.CompareTo(y.Text);
        }
    }
}

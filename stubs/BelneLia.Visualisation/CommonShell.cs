// Stand-in for the host shell API (BelneLia.Visualisation.CommonShell), which is not in this repository.
// A plain working replacement written from the plug-ins' calls: screen subjects and screens, the screen
// factory catalog and view registry (both really keep what is registered), the shell's events, its
// window's active screen and the navigator tree nodes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>How far a routed event travels between shell windows.</summary>
    public enum CompositeEventRoutingStrategy
    {
        Direct,
        Broadcast,
        Bidirectional,
        Enhanced
    }

    /// <summary>
    /// An event that carries a routing strategy. This shell has one window, so every strategy
    /// reaches every subscriber.
    /// </summary>
    public class RoutedCompositePresentationEvent<TPayload> : CompositePresentationEvent<TPayload>
    {
        public CompositeEventRoutingStrategy RoutingStrategy { get; set; }
    }

    /// <summary>What a screen shows; two subjects that satisfy each other share one screen.</summary>
    public abstract class ScreenSubject
    {
        public virtual bool SatisfiesScreenRequirements(ScreenSubject screenSubject)
        {
            return ReferenceEquals(this, screenSubject);
        }
    }

    /// <summary>The saved state a screen is opened with.</summary>
    public class ScreenState
    {
    }

    /// <summary>Where a screen opens.</summary>
    public enum ScreenLocation
    {
        Default,
        NewTab
    }

    /// <summary>A headed control whose content can be zoomed.</summary>
    public class ScreenContentControl : HeaderedContentControl
    {
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(ScreenContentControl), new PropertyMetadata(1.0));

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
    }

    /// <summary>A screen the shell shows in a document pane.</summary>
    public class ScreenDocumentControl : ScreenContentControl
    {
        private readonly ObservableCollection<object> _contextualRibbons = new ObservableCollection<object>();

        public IUnityContainer UnityContainer { get; private set; }

        public IEventAggregator EventAggregator { get; private set; }

        public ScreenSubject ScreenSubject { get; private set; }

        public ScreenState ScreenState { get; private set; }

        public bool AllowDocking { get; set; }

        /// <summary>Ribbons shown while this screen is active.</summary>
        public ObservableCollection<object> ContextualRibbons
        {
            get { return _contextualRibbons; }
        }

        public event EventHandler Closed;

        public virtual void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            UnityContainer = container;
            EventAggregator = container.Resolve<IEventAggregator>();
            ScreenSubject = screenSubjectOpaque;
            ScreenState = screenState;
        }

        /// <summary>Asks the screen to close; returns false when OnClosing cancelled it.</summary>
        public bool Close()
        {
            var args = new CancelEventArgs();
            OnClosing(args);
            if (args.Cancel)
            {
                return false;
            }
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
            return true;
        }

        protected virtual void OnClosing(CancelEventArgs args)
        {
        }
    }

    /// <summary>A shell window holding screens.</summary>
    public interface IShellWindow
    {
        ScreenDocumentControl ActiveScreen { get; }

        void CloseScreen(ScreenDocumentControl screen);
    }

    /// <summary>The running shell.</summary>
    public interface IShellApplication
    {
        IShellWindow ActiveWindow { get; }
    }

    /// <summary>The shell's one window: its active screen is the one activated last.</summary>
    public class ShellWindow : IShellWindow
    {
        public ScreenDocumentControl ActiveScreen { get; internal set; }

        /// <summary>Closes the window the screen is shown in, which asks the screen first.</summary>
        public void CloseScreen(ScreenDocumentControl screen)
        {
            Window.GetWindow(screen).Close();
        }
    }

    /// <summary>The shell application object that hands out its active window.</summary>
    public class CommonShellApplication : IShellApplication
    {
        private readonly ShellWindow _window = new ShellWindow();

        public IShellWindow ActiveWindow
        {
            get { return _window; }
        }

        /// <summary>Makes the screen (null: none) the active one and, when that changes it, tells the plug-ins.</summary>
        public void ActivateScreen(ScreenDocumentControl screen, IEventAggregator eventAggregator)
        {
            if (_window.ActiveScreen == screen)
            {
                return;
            }
            _window.ActiveScreen = screen;
            eventAggregator.GetEvent<ActiveScreenChangedEvent>().Publish(new ActiveScreenChangedEventArgs { ActiveScreen = screen });
        }
    }

    /// <summary>Keeps which screen class is created for which factory key.</summary>
    public interface IScreenFactoryCatalog
    {
        void RegisterScreenFactory(string screenFactoryKey, Type screenType);

        ScreenDocumentControl CreateScreen(string screenFactoryKey);
    }

    public class ScreenFactoryCatalog : IScreenFactoryCatalog
    {
        private readonly Dictionary<string, Type> _factories = new Dictionary<string, Type>();

        public void RegisterScreenFactory(string screenFactoryKey, Type screenType)
        {
            _factories[screenFactoryKey] = screenType;
        }

        public ScreenDocumentControl CreateScreen(string screenFactoryKey)
        {
            return (ScreenDocumentControl)Activator.CreateInstance(_factories[screenFactoryKey]);
        }

        public IEnumerable<string> ScreenFactoryKeys
        {
            get { return _factories.Keys; }
        }
    }

    /// <summary>Names of the shell's regions.</summary>
    public static class CommonShellRegions
    {
        public const string NavigatorRegion = "NavigatorRegion";
    }

    /// <summary>Keeps the views registered with each region.</summary>
    public interface ICommonShellViewRegistry
    {
        void RegisterViewWithRegion(string regionName, Func<IUnityContainer, object> getContentDelegate);

        IEnumerable<object> GetContents(string regionName, IUnityContainer container);
    }

    public class CommonShellViewRegistry : ICommonShellViewRegistry
    {
        private readonly Dictionary<string, List<Func<IUnityContainer, object>>> _views = new Dictionary<string, List<Func<IUnityContainer, object>>>();

        public void RegisterViewWithRegion(string regionName, Func<IUnityContainer, object> getContentDelegate)
        {
            List<Func<IUnityContainer, object>> list;
            if (!_views.TryGetValue(regionName, out list))
            {
                list = new List<Func<IUnityContainer, object>>();
                _views[regionName] = list;
            }
            list.Add(getContentDelegate);
        }

        /// <summary>Creates the views of one region, in the order they were registered.</summary>
        public IEnumerable<object> GetContents(string regionName, IUnityContainer container)
        {
            List<Func<IUnityContainer, object>> list;
            if (!_views.TryGetValue(regionName, out list))
            {
                yield break;
            }
            foreach (var create in list)
            {
                yield return create(container);
            }
        }
    }

    /// <summary>Settings a caller may lay over a show-screen request; unset ones are left alone.</summary>
    public class ShowScreenOptions
    {
        public string PaneName { get; set; }

        public bool? CreateNewTab { get; set; }

        public ScreenLocation? InitialLocation { get; set; }
    }

    /// <summary>A request to the shell to show the screen for a subject.</summary>
    public class ShowScreenEventArgs : EventArgs
    {
        public string ScreenFactoryKey { get; set; }

        public ScreenSubject ScreenSubject { get; set; }

        public string PaneName { get; set; }

        public bool CreateNewTab { get; set; }

        public ScreenLocation InitialLocation { get; set; }

        public void ApplyShowScreenOptions(ShowScreenOptions options)
        {
            if (options == null)
            {
                return;
            }
            if (options.PaneName != null)
            {
                PaneName = options.PaneName;
            }
            if (options.CreateNewTab.HasValue)
            {
                CreateNewTab = options.CreateNewTab.Value;
            }
            if (options.InitialLocation.HasValue)
            {
                InitialLocation = options.InitialLocation.Value;
            }
        }
    }

    public class ShowScreenEvent : CompositePresentationEvent<ShowScreenEventArgs>
    {
    }

    /// <summary>Tells that another screen became the active one.</summary>
    public class ActiveScreenChangedEventArgs : EventArgs
    {
        public ScreenDocumentControl ActiveScreen { get; set; }
    }

    public class ActiveScreenChangedEvent : CompositePresentationEvent<ActiveScreenChangedEventArgs>
    {
    }

    /// <summary>A node of the navigator tree.</summary>
    public class NavigatorTreeNode : INotifyPropertyChanged
    {
        private readonly ObservableCollection<NavigatorTreeNode> _children = new ObservableCollection<NavigatorTreeNode>();
        private string _text;
        private ImageSource _image;
        private bool _isVisible = true;
        private bool _isExpanded;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; set; }

        public string Tooltip { get; set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; RaisePropertyChanged("Text"); }
        }

        public ImageSource Image
        {
            get { return _image; }
            set { _image = value; RaisePropertyChanged("Image"); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; RaisePropertyChanged("IsVisible"); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    OnIsExpandedChanged();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        public virtual string TooltipReadOnly
        {
            get { return Tooltip; }
        }

        public ObservableCollection<NavigatorTreeNode> Children
        {
            get { return _children; }
        }

        protected virtual void OnIsExpandedChanged()
        {
        }

        public virtual void OnContextMenuOpening(ContextMenuEventArgs e, ContextMenu contextMenuToShow)
        {
        }

        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>A navigator node that shows a screen for its subject when executed.</summary>
    public class SimpleNavigatorTreeNode : NavigatorTreeNode
    {
        public IEventAggregator EventAggregator { get; set; }

        public string ScreenFactoryKey { get; set; }

        public ScreenSubject ScreenSubject { get; set; }

        public void ExecuteShowScreen(ShowScreenOptions options)
        {
            InternalExecuteShowScreen(options);
        }

        protected virtual void InternalExecuteShowScreen(ShowScreenOptions options)
        {
            if (EventAggregator == null)
            {
                return;
            }
            var args = new ShowScreenEventArgs { ScreenFactoryKey = ScreenFactoryKey, ScreenSubject = ScreenSubject, PaneName = Key };
            args.ApplyShowScreenOptions(options);
            EventAggregator.GetEvent<ShowScreenEvent>().Publish(args);
        }
    }

    /// <summary>The view model of a tree navigator: its root nodes.</summary>
    public class TreeNavigatorViewModel
    {
        private readonly ObservableCollection<NavigatorTreeNode> _nodes = new ObservableCollection<NavigatorTreeNode>();

        public ObservableCollection<NavigatorTreeNode> Nodes
        {
            get { return _nodes; }
        }
    }
}

namespace BelneLia.Visualisation.Controls.Support
{
    /// <summary>The shell's shared default styles (font size and family).</summary>
    public class AspenDefaultStyles : ResourceDictionary
    {
        public AspenDefaultStyles()
        {
            this["AspenDefaultFontSize"] = 12.0;
            this["AspenDefaultFontFamily"] = new FontFamily("Segoe UI");
        }
    }
}

namespace BelneLia.Visualisation.Controls.Plot
{
    /// <summary>One series of points drawn on a graph.</summary>
    public interface IDataSeries
    {
        double SymbolScale { get; set; }
    }

    /// <summary>The shell's plot control: makes the data series drawn on it.</summary>
    public class Graph : Control
    {
        private class DataSeries : IDataSeries
        {
            public double SymbolScale { get; set; }
        }

        public IDataSeries NewDataSeries()
        {
            return new DataSeries { SymbolScale = 1.0 };
        }
    }
}

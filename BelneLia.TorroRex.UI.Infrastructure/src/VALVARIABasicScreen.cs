/*
 * Hosts a dockable screen document in the shell and binds a view model to it. The parent
 * ContentPane's close action is set to remove the pane on close, and CloseScreens lets a close
 * event shut the screen. On InitializeScreen the screen subject gets its view model from the first
 * of three lookups that succeeds: the document service by UUID, then the document service by SID,
 * then a new instance resolved from the container by the Type attribute in the SID's XML.
 * InitializeScreen subscribes CloseScreens to the event aggregator and OnClosing unsubscribes it,
 * so the two must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DockManager;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using System.ComponentModel;
using System.Xml;
using System.Windows.Threading;



namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// which represent the control to be shown on a screen
    /// </summary>
    /// 

    public class VALVARIABasicScreen : ScreenDocumentControl
    {
        /// <summary>
        /// The pane close action is applied at three points: deferred from here, in the Loaded
        /// handler, and again in OnClosing.
        /// </summary>
        public VALVARIABasicScreen()
        {
            this.Loaded += VALVARIAScreen_Loaded;
            this.Unloaded += VALVARIAScreen_Unloaded;
            this.AllowDocking = true;
            // This is posted at Render priority instead of being called here because a WPF
            // element's Parent is still null while its constructor runs.
            this.Dispatcher.BeginInvoke(new System.Action(ResetParentCloseAction), DispatcherPriority.Render);
            this.Closed += VALVARIABasicScreen_Closed;

        }

        void VALVARIABasicScreen_Closed(object sender, EventArgs e)
        {
            // The collection is queued at Normal priority, so it runs after the current close
            // handling has returned.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                GC.Collect();
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Every subscribed screen receives this event. Each one closes itself through the shell's
        /// active window when the type is CloseCurrent, and it does nothing if no window is active
        /// or the type is anything else.
        /// </summary>
        public void CloseScreens(VALVARIACloseScreensEventArgs args)
        {
            if (args.CloseType == VALVARIACloseScreenType.CloseCurrent)
            {
                IShellApplication shell = this.UnityContainer.Resolve<IShellApplication>();
                if (shell.ActiveWindow != null)
                {
                    shell.ActiveWindow.CloseScreen(this);
                }
            }
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            // The screen unsubscribes before the base close, so a closed screen no longer reacts
            // to close events.
            this.EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Unsubscribe(this.CloseScreens);
            ContentPane pane = (ContentPane)this.Parent;
            if (pane != null)
            {
                // With RemovePane the closed pane is taken out of the dock manager rather than
                // kept hidden.
                pane.CloseAction = PaneCloseAction.RemovePane;
            }
            base.OnClosing(args);
        }

        private void ResetParentCloseAction()
        {
             // A type test is used here instead of a cast, so nothing happens when the control is
             // not hosted in a ContentPane.
             if (this.Parent is ContentPane)
             {
                 ContentPane pane = (ContentPane)this.Parent;
                 pane.CloseAction = PaneCloseAction.RemovePane;
             }
        }

        /// <summary>
        /// This is an overridable hook and the base does nothing.
        /// </summary>
        public virtual void VALVARIAScreen_Unloaded(object sender, RoutedEventArgs e)
        {
            //intendly left blank
        }

        /// <summary>
        /// An override that skips this base call loses this setting of the close action and relies
        /// only on the constructor's deferred call and OnClosing.
        /// </summary>
        public virtual void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            ContentPane pane = (ContentPane)this.Parent;
            if (pane != null)
            {
                pane.CloseAction = PaneCloseAction.RemovePane;
            }
        }

        public virtual IValvariaViewModel GetViewModel()
        {
            // The base returns null unless a derived screen overrides it.
            return null;
        }

        /// <summary>
        /// The ScreenType property.
        /// </summary>
        public static readonly DependencyProperty ScreenTypeProperty = DependencyProperty.Register("ScreenType", typeof(int), typeof(VALVARIABasicScreen), new UIPropertyMetadata(0));

        /// <summary>
        /// Gets or sets the ScreenType.
        /// </summary>
        /// <value>The ScreenType.</value>
        public int ScreenType
        {
            // The value is stored in ScreenTypeProperty, which defaults to 0 when nothing sets it.
            get { return (int)this.GetValue(ScreenTypeProperty); }
            set { this.SetValue(ScreenTypeProperty, value); }
        }

        public virtual void SetContextRibbon()
        {
            // The update is deferred to ApplicationIdle so it runs after pending dispatcher work.
            // The contextual ribbons are cleared every time, and the document's main ribbon is
            // added back only when DisplayContextRibbon is true, with the main window as its data
            // context.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                IValvariaDocument currentDoc = this.UnityContainer.Resolve<IValvariaDocument>();

                this.ContextualRibbons.Clear();
                if (currentDoc.DisplayContextRibbon)
                {
                    currentDoc.MainRibbon.DataContext = Application.Current.MainWindow;
                    this.ContextualRibbons.Add(currentDoc.MainRibbon);
                }
            }), DispatcherPriority.ApplicationIdle);
        }

        public override void InitializeScreen(
            IUnityContainer container,
            ScreenSubject screenSubjectOpaque,
            ScreenState screenState)
        {  
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            this.EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Subscribe(this.CloseScreens);
            VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
            if (screenSubject != null)
            {
                // The lookup runs only for a VALVARIAScreenSubject that is not empty and has no
                // view model yet. Any other subject is left as it was passed in.
                if (!screenSubject.IsEmpty()
                    && screenSubject.ViewModel == null)
                {
                    //try to get view model use data id first
                    IValvariaDocument docService = this.UnityContainer.Resolve<IValvariaDocument>();


                    // The first choice is an existing view model whose identity matches
                    // ViewModelId.
                    IValvariaViewModel viewmodel = docService.GetViewModelByUUID(screenSubject.ViewModelId);
                    if (viewmodel != null)
                    {
                        screenSubject.ViewModel = viewmodel;
                    }
                    else
                    {
                        // The second choice is a view model matched by SID. It takes the subject's
                        // ViewModelId as its DataId and then raises StatusChanged.
                        IValvariaViewModel viewmodelbysid = docService.GetViewModelBySID(screenSubject.ViewModelSID);
                        if (viewmodelbysid != null)
                        {
                            viewmodelbysid.DataId = screenSubject.ViewModelId;
                            screenSubject.ViewModel = viewmodelbysid;
                            viewmodelbysid.RaiseStatusChanged();
                        }
                        else
                        {
                            VALVARIAXmlDataHelper dataHelper = new VALVARIAXmlDataHelper();
                            // The last choice parses the SID as an XML element. Its Type attribute
                            // names the container registration used to build a new view model.
                            XmlElement element = dataHelper.ParseElement(screenSubject.ViewModelSID);
                            if (element != null)
                            {
                                string sName = dataHelper.GetAttributesValue(element, "Type");
                                // Navigation tree types are never built here, so the method
                                // returns and ViewModel stays null.
                                if (IsTypeOnTheNavTree(sName))
                                {
                                    //these view models should be find by identity only, they never be here
                                    return;
                                }
                                // A Unity Resolve with a name that has no registration throws, so
                                // sName must match a registered view model.
                                IValvariaViewModel childview = this.UnityContainer.Resolve<IValvariaViewModel>(sName);
                                IValvariaScreenRestore screenRestore = childview as IValvariaScreenRestore;
                                List<string> docInitData = new List<string>();
                                docInitData.Add(screenSubject.ViewModelSID);

 

                                if (screenRestore != null)
                                {
                                    // The full SID string is passed as the only restore argument,
                                    // so the view model rebuilds its state from the same XML.
                                    screenRestore.Restore(docInitData.ToArray());
                                }
                                childview.DataId = screenSubject.ViewModelId;
                                screenSubject.ViewModel = childview;
                            }
                        }
                    }
                }
            }
        }

        private bool IsTypeOnTheNavTree(string vmtype)
        {
            // This is a plain membership test against the list of navigation tree view model
            // types.
            if (TreeNodeViewModeType.TreeNodesViewModeType.Contains(vmtype))
            {
                return true;
            }
            return false;
        }
    }
}

/*
 * Connects the host application to a PIMS service proxy through a plug-in. The constructor stores
 * the Unity container and event aggregator. Setting the aggregator moves the main-window-closing
 * subscription, so closing the window shuts the proxy down normally. Initialize hands the resolved
 * document to the static proxy and swaps in its own SaveAs command. It then starts the proxy from
 * a string argument and loads the existing code list only if that start succeeds. Exit picks a
 * normal or error shutdown from Error, and SaveAs saves the current case to a path built from the
 * options.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    class VALVARIAPimsIntegrator : VALVARIABasicPlugIn
    {
        IUnityContainer _container;
        IEventAggregator _evnetAggregator;
        Object _error;
                       
        public VALVARIAPimsIntegrator(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EvnetAggregator = eventAggregator;

            // Starts as false so Exit takes the normal shutdown path unless something later sets
            // Error to true.
            Error = false;
        }

        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        public IEventAggregator EvnetAggregator
        {
            get { return _evnetAggregator; }
            set
            {
                // Detaching from the old aggregator first means swapping aggregators leaves the
                // handler on only the new one. Null aggregators are skipped on both sides, so the
                // first assignment from the constructor only subscribes.
                UnsubscribeEvents(_evnetAggregator);

                _evnetAggregator = value;

                SubscribeEvents(_evnetAggregator);
            }
        }

        private void UnsubscribeEvents(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                return;
            }

            eventAggregator.GetEvent<VALVARIAMainWindowClosingEvent>().Unsubscribe(MainWindowClosingEventHandler);
        }

        private void SubscribeEvents(IEventAggregator eventAggregator)
        {
            if (eventAggregator == null)
            {
                return;
            }

            eventAggregator.GetEvent<VALVARIAMainWindowClosingEvent>().Subscribe(MainWindowClosingEventHandler);
        }

        private void MainWindowClosingEventHandler(VALVARIAMainWindowClosingEventArgs e)
        {
            // Ignores the event arguments and does not look at Error, so closing the window always
            // requests a normal exit.
            AFAMPIMSServiceProxy.ExitServiceNormally();
        }

        public override bool Initialize(object args)
        {
            if (UnityContainer == null)
            {
                return false;
            }

            // The document is stored on the static proxy before any proxy call below runs.
            AFAMPIMSServiceProxy.Doc = UnityContainer.Resolve<IValvariaDocument>();
            
            InitializeCommands();
            // Must follow InitializeCommands, otherwise the document would be handed a null SaveAs
            // command. This runs even when the argument check below then returns false.
            ResetCommands();

            // An argument that is not a string gives null here, so both a non-string and an empty
            // string return false without starting the proxy.
            string deliveredArgStr = args as string;
            if (!String.IsNullOrEmpty(deliveredArgStr))
            {
                // The code list is loaded from the options only after a successful start; the
                // start result itself is returned either way.
                bool InitializationResult = AFAMPIMSServiceProxy.InitializeServiceProxy(deliveredArgStr);
                if (InitializationResult == true)
                {
                    SetupExistingPIMSCodeList();
                }

                return InitializationResult;
            }
            
            return false;
        }

        private void InitializeCommands()
        {
            SaveAsCommand = new DelegateCommand<Object>(ExecuteSaveAsCommand, CanExecuteSaveAsCommand);
        }

        private void ResetCommands()
        {
            IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();

            document.ResetCommand("SaveAs", SaveAsCommand);
        }

        private void SetupExistingPIMSCodeList()
        {
            IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();

            AFAMPIMSServiceProxy.getExistingPIMSCodeList(options);
        }

        public override void Exit()
        {
            // A null or non-Boolean Error passes neither check, so no exit call is made at all.
            if (Error != null && Error is Boolean)
            {
                if ((Boolean)Error == false)
                {
                    AFAMPIMSServiceProxy.ExitServiceNormally();
                }
                else
                {
                    AFAMPIMSServiceProxy.ExitServiceByError();
                }
            }
        }

        public override Object Error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
            }
        }

        public override IEnumerable<IValvariaPlugInCommand> GetUICommandList()
        {
            // Returns a new empty list, so the plug-in adds no UI commands of its own.
            return new List<IValvariaPlugInCommand>();
        }

        private ICommand SaveAsCommand { get; set; }
        private void ExecuteSaveAsCommand(object args)
        {
            IValvariaDocument doc = UnityContainer.Resolve<IValvariaDocument>();
            IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
            IValvariaCase currCase = doc.GetCurrentCase();
            IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
            // Builds the target from the model folder and model name, for example folder C:\Model
            // and name Base give C:\Model\Base.valvaria.
            string SaveAsFilePath = options.PimsModelPath  + System.IO.Path.DirectorySeparatorChar + options.PimsModelName +".valvaria";
                        
            caseManager.SaveCaseAs(currCase, SaveAsFilePath, "");
        }

        /// <summary>
        /// The command is enabled only when a current case exists and has unsaved changes. With no
        /// case, or a case whose IsDirty is false, SaveAs stays disabled.
        /// </summary>
        private bool CanExecuteSaveAsCommand(object args)
        {
            IValvariaDocument doc = UnityContainer.Resolve<IValvariaDocument>();
            if (doc.GetCurrentCase() == null)
            {
                return false;
            }

            if (doc.GetCurrentCase().IsDirty == false)
            {
                return false;
            }

            return true;
        }

    }
}

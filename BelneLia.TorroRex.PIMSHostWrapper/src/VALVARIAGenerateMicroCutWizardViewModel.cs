/*
 * View model for a wizard that holds a help id and a header text. Both can be set directly or
 * through the string commands handled by RunCommand. Each setter raises this class's own
 * PropertyChanged event, so bound views refresh.
 */
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.UI.Infrastructure;

using System.ComponentModel;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    public class VALVARIAGenerateMicroCutWizardViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private IEventAggregator _eventAggregator;
        private string _helpId;
        private string _headerText = string.Empty;

        /// <summary>
        /// Stores the container on the inherited UnityContainer member. It then assigns a starting
        /// help id, which raises PropertyChanged before any listener could have subscribed.
        /// </summary>
        public VALVARIAGenerateMicroCutWizardViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;

            this.EventAggregator = eventAggregator;
            this.HelpId = "447";
        }

        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set { _eventAggregator = value; }
        }

        /// <summary>
        /// Declared with new, so it hides the base class event. Because the class lists
        /// INotifyPropertyChanged again, the interface maps to this event, and bindings receive
        /// only what OnPropertyChanged raises here.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The two known commands take their value from args.ToString(). When args is null for
        /// either of them, the switch breaks and nothing happens; the command is not passed to the
        /// base. Any other command name goes to the base implementation.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetHelpId":
                    if (args != null)
                    {
                        HelpId = args.ToString();
                        return;
                    }
                    break;
                case "SetHeaderText":
                    if (args != null)
                    {
                        HeaderText = args.ToString();
                        return;
                    }
                    break;
                default:
                    base.RunCommand(commandname, args);
                    break;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// HeaderText behaves the same way.
        /// </summary>
        public string HelpId
        {
            get { return this._helpId; }
            set
            {
                this._helpId = value;
                OnPropertyChanged("HelpId");
            }
        }

        public string HeaderText
        {
            get { return this._headerText; }
            set
            {
                this._headerText = value;
                OnPropertyChanged("HeaderText");
            }
        }
    }
}

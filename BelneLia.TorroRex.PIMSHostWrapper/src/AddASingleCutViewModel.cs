/*
 * Holds the entries for one cut to add and decides when they are complete. Every setter goes
 * through Changed, which raises PropertyChanged and then re-queries AddASingleCutCommand, so the
 * command and the window's CanClose both follow IsValid as the user types. IsPureComponent picks
 * which second entry IsValid checks: SelectedComponentName for a pure component, or the parsed
 * NewFvt for a micro cut. Init must be called with the temperature unit to fill NewFvtLabel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// The single cut the micro cut table gets: a pure component (its code and component) or a
    /// micro cut (its code, description and new FVT in the cut unit).
    /// </summary>
    public class AddASingleCutViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        private bool _isPureComponent;
        private string _cutCode = string.Empty;
        private string _newFvtText = string.Empty;
        private string _selectedComponentName;

        public AddASingleCutViewModel(IUnityContainer container)
        {
            UnityContainer = container;
            Type = "AddASingleCutViewModel";
            // Executing only trims the cut code, and the command can run only while IsValid holds.
            AddASingleCutCommand = new DelegateCommand<object>(x => CutCode = CutCode.Trim(), x => IsValid);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand<object> AddASingleCutCommand { get; private set; }

        public string TextPureComponent
        {
            get { return VALVARIABasicScreensResource.TextPureComponentColumn; }
        }

        public string TextCutCode
        {
            get { return VALVARIABasicScreensResource.TextCutTagColumn; }
        }

        public string TextCutDescription
        {
            get { return VALVARIABasicScreensResource.TextCutDescriptionColumn; }
        }

        public string NewFvtLabel { get; private set; }

        public bool IsPureComponent
        {
            get { return _isPureComponent; }
            set
            {
                _isPureComponent = value;
                // IsMicroCut and ComponentVisibility are computed from this flag and have no
                // setters, so their change notices are raised here, or bound views would keep
                // stale values.
                Changed("IsPureComponent");
                Changed("IsMicroCut");
                Changed("ComponentVisibility");
            }
        }

        public bool IsMicroCut
        {
            get { return !IsPureComponent; }
        }

        public Visibility ComponentVisibility
        {
            get { return IsPureComponent ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string CutCode
        {
            get { return _cutCode; }
            set
            {
                // Null is stored as empty, so the Trim in the command and the IsValid check never
                // see null.
                _cutCode = value ?? string.Empty;
                Changed("CutCode");
            }
        }

        public string CutDescription { get; set; }

        public IEnumerable<string> ComponentNames
        {
            // Resolved and copied to a list on every read, so each binding refresh gets the
            // container's current names.
            get { return UnityContainer.Resolve<IValvariaComponentList>().ComponentNames.ToList(); }
        }

        public string SelectedComponentName
        {
            get { return _selectedComponentName; }
            set
            {
                _selectedComponentName = value;
                Changed("SelectedComponentName");
            }
        }

        public string NewFvtText
        {
            get { return _newFvtText; }
            set
            {
                _newFvtText = value ?? string.Empty;
                Changed("NewFvtText");
            }
        }

        /// <summary>
        /// NaN while the text is not a number.
        /// </summary>
        public double NewFvt
        {
            get
            {
                double fvt;
                // Parses with the current culture: "12.5" gives 12.5, while "" or "abc" give NaN,
                // which IsValid treats as no FVT.
                return double.TryParse(NewFvtText, out fvt) ? fvt : double.NaN;
            }
        }

        /// <summary>
        /// A cut code, and the component of a pure component or the FVT of a micro cut.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrWhiteSpace(CutCode))
                {
                    return false;
                }
                // Example: code "MC1" with FVT text "350" is valid as a micro cut, but as a pure
                // component it needs a selected component instead; a code of only spaces is never
                // valid.
                return IsPureComponent ? !string.IsNullOrEmpty(SelectedComponentName) : !double.IsNaN(NewFvt);
            }
        }

        public void Init(string temperatureUnit)
        {
            NewFvtLabel = string.Format("{0} ({1})", VALVARIAPimsWrapperResource.TextFVT, temperatureUnit);
            // NewFvtLabel has no notifying setter, so its change is raised here; with unit "degF"
            // the label is the FVT text followed by " (degF)".
            Changed("NewFvtLabel");
        }

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            // Called from every setter, so the command's enabled state is re-evaluated on each
            // edit; it depends on the command created in the constructor.
            AddASingleCutCommand.RaiseCanExecuteChanged();
        }
    }
}

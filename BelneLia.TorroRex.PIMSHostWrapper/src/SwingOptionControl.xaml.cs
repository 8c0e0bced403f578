/*
 * Hosts the property swing-setting grid as generic window content. Initialize creates the view
 * model and lets the Unity container build it up. It then passes in the cut crudes object and
 * attaches the view model to the grid before building its data. The view model's save command
 * becomes OkCommand, so confirming the window stores the chosen options.
 */
using System.Windows.Controls;
using System.Windows.Input;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.PIMSHostWrapper
{
    /// <summary>
    /// Interaction logic for SwingOptionControl.xaml
    /// </summary>
    public partial class SwingOptionControl : UserControl, IValvariaGenericWindowContent
    {
        public SwingOptionControl()
        {
            InitializeComponent();
        }

        public void Initialize(IValvariaCutCrudes cutCrudes)
        {
            if (cutCrudes == null)
            {
                // With null input no view model is built, and OkCommand stays null.
                return;
            }
            VALVARIAPropertySwingSettingViewModel viewmodel = new VALVARIAPropertySwingSettingViewModel();
            VALVARIAGlobalObjectAccessor.Instance.UnityContainer.BuildUp(viewmodel);
            viewmodel.CutCrudesObject = cutCrudes;
            this.SwingSettingGrid.ViewModel = viewmodel;
            viewmodel.BuildData();

            this.OkCommand = viewmodel.SaveSettingCommand;
        }

        #region IValvariaGenericWindowContent
        public bool CanClose()
        {
            return true;
        }

        public Control GetUI()
        {
            return this;
        }

        public ICommand OkCommand { get; private set; }
        #endregion IValvariaGenericWindowContent
    }
}

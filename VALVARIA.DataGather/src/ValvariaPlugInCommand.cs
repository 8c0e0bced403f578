/*
 * Describes one ribbon button for the host shell: where it sits (tab, group and control names),
 * its tooltip, image and size, the command it runs, and whether it appears for a given navigation
 * type.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.TorroRex.UI.Infrastructure;

namespace VALVARIA.DataGather
{
    public class ValvariaPlugInCommand : IValvariaPlugInCommand
    {

        public string TabItemName { get; set; }
        public string GroupItemName { get; set; }
        public string ControlItemName { get; set; }
        public ControlType ControlType { get; set; }
        public string sToolTip { get; set; }
        public ImageSource Image { get; set; }

        /// <summary>
        /// Runs when the button is pressed; the gather plug-in assigns its gather command here.
        /// </summary>
        public ICommand ImplementCommand { get; set; }

        /// <summary>
        /// The button is shown only when the navigation type is exactly "CaseView" or "Context".
        /// The comparison is case-sensitive.
        /// </summary>
        public bool IsShowInCurrentContext(string navtype)
        {
            if (string.Equals(navtype, "CaseView") 
                ||
                string.Equals(navtype, "Context"))
            {
                return true;
            }

            // Any other navigation type, including null, hides the button.
            return false;
        }


        public RibbonControlSize Size { set; get; }

        public string TabItemDisplayName { get; set; }
        public string GroupItemDisplayName { get; set; }
        public string ControlItemDisplayName { get; set; }
        public object CommandParameter { get; set; }
    }
}

/*
 * Describes one plug-in command for the ribbon. It holds its tab, group and control names with
 * their display names, its control type, size, tooltip and image, and the command it runs with its
 * parameter.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class ValvariaBasicPlugInCommand : IValvariaPlugInCommand
    {
        public string TabItemName { get; set; }

        public string GroupItemName { get; set; }

        public string ControlItemName { get; set; }

        public ControlType ControlType { get; set; }

        public string sToolTip { get; set; }

        public ImageSource Image { get; set; }

        public ICommand ImplementCommand { get; set; }

        public RibbonControlSize Size { get; set; }

        public string TabItemDisplayName { get; set; }
        public string GroupItemDisplayName { get; set; }
        public string ControlItemDisplayName { get; set; }
        /// <summary>
        /// The base shows the command for every navigation type, and an override can restrict it.
        /// </summary>
        public virtual bool IsShowInCurrentContext(string navtype)
        {
            return true;
        }

        public object CommandParameter { get; set; }
    }
}

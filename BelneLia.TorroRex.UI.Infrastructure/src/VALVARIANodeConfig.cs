using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// How a view model shows in the navigator tree: its text, images, the screen it opens and the
    /// commands of its context menu (a "Seperator" key with a null command is a separator).
    /// </summary>
    public class VALVARIANodeConfig
    {
        private List<ScreenSubject> _additionalSubjects = new List<ScreenSubject>();
        private List<KeyValuePair<string, ICommand>> _menuCommands = new List<KeyValuePair<string, ICommand>>();
        private List<KeyValuePair<string, Image>> _menuIcons = new List<KeyValuePair<string, Image>>();

        public string NodeDisplayText { get; set; }

        public string ToolTip { get; set; }

        public ImageSource Image { get; set; }

        /// <summary>
        /// Index 0 is shown while the node is expanded, index 1 while it is collapsed.
        /// </summary>
        public List<ImageSource> ExpandImages { get; set; }

        public string MainFactoryKey { get; set; }

        public object MainSubject { get; set; }

        public List<ScreenSubject> AdditionalSubjects
        {
            get { return _additionalSubjects; }
            set { _additionalSubjects = value; }
        }

        public List<KeyValuePair<string, ICommand>> MenuCommands
        {
            get { return _menuCommands; }
            set { _menuCommands = value; }
        }

        public List<KeyValuePair<string, Image>> MenuIcons
        {
            get { return _menuIcons; }
            set { _menuIcons = value; }
        }

        public bool IsSortSubNode { get; set; }
    }
}

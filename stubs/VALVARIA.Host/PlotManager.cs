// Stand-in for the host's plot manager, which the shell registers in the container under the name
// "VALVARIAPlotManager" (IValvariaPlotManager): one plot screen per plot type, created on first use
// and activated after. A screen's view model answers "SetCheckDataMatchTrue" and "GetPlotCtrl"; its
// PlotCtrl is laid out at the size a shown screen gets, so it renders to a bitmap.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.Controls.Plot;

namespace VALVARIA.Host
{
    public class VALVARIAPlotManager : IValvariaPlotManager
    {
        private readonly Dictionary<string, VALVARIAPlotViewModel> _screens = new Dictionary<string, VALVARIAPlotViewModel>();

        /// <summary>obj is the attach data: a list of assay guids, then a list of data tags (or null).</summary>
        public IValvariaViewModel CreateOrActivePlotScreen(string plottype, object obj)
        {
            VALVARIAPlotViewModel screen;
            if (!_screens.TryGetValue(plottype, out screen))
                _screens[plottype] = screen = new VALVARIAPlotViewModel { Type = plottype, Name = plottype };
            screen.Show(obj as List<object>);
            return screen;
        }
    }

    /// <summary>The view model of one plot screen.</summary>
    public class VALVARIAPlotViewModel : VALVARIABasicViewModel
    {
        private readonly PlotCtrl _plotCtrl = new PlotCtrl();

        /// <summary>Set by "SetCheckDataMatchTrue"; cleared when the screen gets new data.</summary>
        public bool CheckDataMatch { get; private set; }

        /// <summary>Shows the attach data: titles the plot with its type and properties and lays it out.</summary>
        internal void Show(List<object> attachData)
        {
            var tags = attachData == null ? null : attachData.ElementAtOrDefault(1) as List<VALVARIADataTag>;
            CheckDataMatch = false;
            _plotCtrl.Title = tags == null ? Type : Type + ": " + string.Join(", ", tags.Select(t => t.PropertyParameter.PropertyName));
            _plotCtrl.Measure(new Size(600, 600));
            _plotCtrl.Arrange(new Rect(0, 0, 600, 600));
        }

        public override void RunCommand(string commandname, object args)
        {
            if (commandname == "SetCheckDataMatchTrue")
                CheckDataMatch = true;
            else if (commandname == "GetPlotCtrl")
                ((VALVARIAViewModelCommand)args).Output.AddParameter(_plotCtrl);
        }
    }
}

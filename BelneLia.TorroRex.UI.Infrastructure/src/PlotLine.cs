using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class PlotLine
    {

        #region Constructor

        /// <summary>
        /// Sets nothing, so Visible starts false and a new line stays hidden until it is set.
        /// </summary>
        public PlotLine()
        {

        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Starts empty, so Points is not null unless the setter replaces it.
        /// </summary>
        private List<PlotPoint> _points = new List<PlotPoint>();

        public List<PlotPoint> Points
        {
            get { return _points; }
            set { _points = value; }
        }
      
        public string Label { get; set; }

        public object Tag { get; set; }
        /// <summary>
        /// Specifies whether curve will be visible or not.
        /// </summary>
        public Boolean Visible { get; set; }
        /// <summary>
        /// Specifies name of the Y axis curve is bound to
        /// </summary>
        public String YaxisName { get; set; }
        /// <summary>
        /// Specifies name of the X axis curve is bound to
        /// </summary>
        public String XaxisName { get; set; }

        #endregion Properties
    }
}

/*
 * Carries a change type, which defaults to None, and a LibraryConfig list.
 */
using System;
using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIACustomLibraryChangedEventArgs : EventArgs
    {
        private VALVARIAAssayChangedType _ChangedType = VALVARIAAssayChangedType.None;

        public VALVARIAAssayChangedType ChangedType
        {
            get { return _ChangedType; }
            set { _ChangedType = value; }
        }

        /// <summary>
        /// Starts as an empty list, so Configs is not null by default; the getter hands out this
        /// same list, so a change made by any holder is seen by all.
        /// </summary>
        private List<LibraryConfig> _configs = new List<LibraryConfig>();
        public List<LibraryConfig> Configs
        {
            get { return _configs; }
            set { _configs = value; }
        }

        public VALVARIACustomLibraryChangedEventArgs() :base()
	    {

	    }
    }
}

using BelneLia.Visualisation.CommonShell;
using System;
using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Represents a subject for VALVARIA screen.
    /// </summary>
    public class VALVARIAScreenSubject : ScreenSubject
    {
        private IValvariaViewModel _viewModel;
        private Guid _viewModelId = Guid.Empty;
        private string _viewModelSID = string.Empty;
        private object _viewModelData = null;
        
        public VALVARIAScreenSubject()
        {
            ScreenFactoryKey = string.Empty;
        }

        /// <summary>
        /// Gets a string indicating who should create the IScreen derived class for the screen to
        /// display this subject
        /// </summary>
        public string ScreenFactoryKey { get; protected set; }

        /// <summary>
        /// Checks if the specified subject has the same ScreenFactoryKey and same subject type.
        /// </summary>
        protected bool SatisfiesBaseScreenRequirements(ScreenSubject subject)
        {
            // The other subject must be this type or derive from it, so the cast below is never
            // null.
            if (!this.GetType().IsAssignableFrom((subject).GetType()))
                return false;
            // Compared ordinally, so two empty keys count as equal.
            if (!string.Equals((subject as VALVARIAScreenSubject).ScreenFactoryKey, this.ScreenFactoryKey))
                return false;
            return true;
        }

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IValvariaViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Setting the view model also captures its DataId and SID, and null resets both.
                // This keeps IsEmpty and id matching in step with the view model.
                _viewModel = value;
                if (_viewModel == null)
                {
                    _viewModelId = Guid.Empty;
                    ViewModelSID = string.Empty;
                }
                else
                {
                    _viewModelId = _viewModel.DataId;
                    ViewModelSID = _viewModel.SID;
                }

            }
        }
        public Guid ViewModelId
        {
            get
            {
                return _viewModelId;
            }            
            // Can be set without a view model, in which case matching works by id alone.
            set
            {
                _viewModelId = value;
            }
        }
        public string ViewModelSID
        {
            get
            {
                // While a view model is attached, its current SID overrides the stored value.
                if ( ViewModel != null )
                {
                    _viewModelSID = ViewModel.SID;
                }
                return _viewModelSID;
            }
            set
            {
                _viewModelSID = value;
            }
        }
        public object ViewModelData
        {
            get
            {
                return _viewModelData;
            }
            set
            {
                _viewModelData = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Empty only when there is neither a view model nor an id; an id alone is enough.
        /// </summary>
        public bool IsEmpty()
        {
            if (ViewModel == null && ViewModelId == Guid.Empty)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Matches any VALVARIA subject with the same id, whatever its type or factory key. An empty id
        /// never matches, even another empty id.
        /// </summary>
        public override bool SatisfiesScreenRequirements(ScreenSubject screenSubject)
        {
            if (screenSubject is VALVARIAScreenSubject)
            {
                VALVARIAScreenSubject subject = screenSubject as VALVARIAScreenSubject;
                if (this.ViewModelId != Guid.Empty 
                    && object.Equals( this.ViewModelId, subject.ViewModelId) )
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}

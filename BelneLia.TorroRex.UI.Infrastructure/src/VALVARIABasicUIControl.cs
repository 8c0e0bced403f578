using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// No-op base for screen controls. Every hook does nothing, so a derived control overrides only
    /// the hooks it needs.
    /// </summary>
    public class VALVARIABasicUIControl : UserControl , IValvariaCommonControlExtension
    {
        public virtual void Closing(){
            
            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.
        }

        public virtual void RunCommand(string commandname, object args){
            
            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.
        }

        /// <summary>
        /// assayWatcherViewModel defaults to null, so overrides must handle a call made with only
        /// the main view model.
        /// </summary>
        public virtual void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel = null){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.
        }

        public virtual void ClearViewModelBindings(){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.

        }

        public virtual void AddTabItem(object ItemControl){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.

        }

        public virtual void RemoveTabItem(object TabItemTag){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.

        }

        public virtual void UpdateViews(){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.

        }

        /// <summary>
        /// By default no tab counts as selected unless a derived control reports one.
        /// </summary>
        public virtual bool IsTabItemSelected(object TabItemTag){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.
            return false;

        }

        /// <summary>
        /// By default any tab item is accepted. A derived control must override this to refuse one.
        /// </summary>
        public virtual bool CanAcceptTabItem(object TabItemTag){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.
            return true;
        }

        public virtual void SetKeyboardFocus(){
            
            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.

        }

        public virtual void SelectTab(object TabItemTag){

            //Intenttionally left blank

            //Expected to be overridden by derived classes to define specific behavior.
        }
    }
}

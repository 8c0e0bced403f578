/*
 * Two contracts for tabbed UI controls. The base contract binds to view models and manages tab
 * items identified by tag objects, and the extension adds closing and command dispatch by name.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    using BelneLia.TorroRex.GridControls;

    public interface IValvariaCommonControl
    {
        /// <summary>
        /// assayWatcherViewModel is optional and defaults to null.
        /// </summary>
        void SetupControlByViewModel(IValvariaViewModel viewModel, IValvariaViewModel assayWatcherViewModel = null);

        void ClearViewModelBindings();

        void AddTabItem(object ItemControl);

        void RemoveTabItem(object TabItemTag);

        void UpdateViews();

        bool IsTabItemSelected(object TabItemTag);

        bool CanAcceptTabItem(object TabItemTag);

        void SetKeyboardFocus();

        /// <summary>
        /// need when overcard the case tab ,here re-active title
        /// </summary>
        void SelectTab(object TabItemTag);
    }

    /// <summary>
    /// Derives from IValvariaCommonControl, so an implementer must supply every base member as well
    /// as Closing and RunCommand.
    /// </summary>
    public interface IValvariaCommonControlExtension : IValvariaCommonControl
    {
        void Closing();

        void RunCommand(string commandname, object args);
    }
}

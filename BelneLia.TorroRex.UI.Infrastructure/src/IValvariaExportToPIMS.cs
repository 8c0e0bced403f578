/*
 * Contract that shows a template manager for a given parent Window.
 */
using System.Windows;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaExportToPIMS
    {
        void ShowTemplateManager(Window parentWindow);
    }
}

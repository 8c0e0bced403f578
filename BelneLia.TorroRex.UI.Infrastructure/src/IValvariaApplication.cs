/*
 * Application contract that holds the current document, opens a file by name and exposes an open
 * command.
 */
using System.Windows.Input;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaApplication
    {
        IValvariaDocument Document { get; set; }

        bool OpenDocument(string fileName);

        ICommand OpenFileCommand { get; }
    }
}

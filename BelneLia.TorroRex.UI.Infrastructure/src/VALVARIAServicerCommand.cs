namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A command run by an IValvariaServicer: a name with input and output parameters, the same
    /// shape as a view model command.
    /// </summary>
    public class VALVARIAServicerCommand : VALVARIAViewModelCommand
    {
    }
}

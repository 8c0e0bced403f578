namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The template editor steps, to be called in order: create, bind, show.
    /// </summary>
    public interface IValvariaTemplateManager
    {
        //create the editor of template
        void CreateTemplateEditor();

        //add the binding of template to editor
        void AddBindingToTemplateEditor();

        //show the editor of template
        void ShowTemplateEditor();
    }
}

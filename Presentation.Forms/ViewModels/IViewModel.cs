namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// Marks the view models a GenericPage can create.
    /// </summary>
    public interface IViewModel
    {
    }
}

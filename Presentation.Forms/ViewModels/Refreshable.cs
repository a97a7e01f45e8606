using System.Windows.Input;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// A view model whose data the RefreshComponent can load again through RefreshCommand.
    /// </summary>
    public class Refreshable : ObservableObject
    {
        public ICommand RefreshCommand { get; protected set; }
    }
}

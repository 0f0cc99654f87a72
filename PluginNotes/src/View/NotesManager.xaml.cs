using PluginNotes.ViewModel;
using System.Windows.Controls;

namespace PluginNotes.View
{
	/// <summary>
	///     Interaction logic for NotesManager.xaml
	/// </summary>
	public partial class NotesManager : UserControl
	{
		public NotesManager()
		{
			InitializeComponent();
			// Each control instance creates and owns its own view model.
			DataContext = new NotesManagerViewModel();
		}
	}
}

/*
 * Each instance of the control loads its XAML, then binds a new GestionPlacementsViewModel of its
 * own as DataContext.
 */
using PluginPlacement.ViewModel;
using System.Windows.Controls;

namespace PluginPlacement.View
{
	/// <summary>
	///     Interaction logic for GestionPlacements.xaml
	/// </summary>
	public partial class GestionPlacements : UserControl
	{
		public GestionPlacements()
		{
			InitializeComponent();
			DataContext = new GestionPlacementsViewModel();
		}
	}
}

/*
 * Each instance of the control loads its XAML, then binds a new EncodagePlacementViewModel of its
 * own as DataContext.
 */
using PluginPlacement.ViewModel;
using System.Windows.Controls;

namespace PluginPlacement.View
{
	/// <summary>
	///     Interaction logic for EncodagePlacement.xaml
	/// </summary>
	public partial class EncodagePlacement : UserControl
	{
		public EncodagePlacement()
		{
			InitializeComponent();
			DataContext = new EncodagePlacementViewModel();
		}
	}
}

/*
 * Builds the root master-detail page, with MasterPagina as master and MesasPagina inside a
 * NavigationPage as detail.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaPrincipal : MasterDetailPage {
		public PaginaPrincipal () {
			InitializeComponent ();

			Master = new MasterPagina ();
			Detail = new NavigationPage (new MesasPagina ());

			// Stores this instance in App's static MasterDetailPage member.
			App.MasterDetailPage = this;
		}
	}
}

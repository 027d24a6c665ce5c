using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas
{
    /// <summary>
    /// Side menu of PaginaPrincipal; each entry opens its page on the Detail navigation.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPagina : ContentPage
    {
        public MasterPagina()
        {
            InitializeComponent();
            lvwMenu.ItemsSource = new List<MasterPageItem>
            {
                new MasterPageItem { Title = "Transferir mesa", Pagina = MenuItems.TransferirMesa },
                new MasterPageItem { Title = "Configurações", Pagina = MenuItems.Configuracoes }
            };
        }

        async void lvwMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MasterPageItem item)
            {
                // Clearing the selection lets the same entry be picked again.
                lvwMenu.SelectedItem = null;
                await App.NavigateMasterDetail(NovaPagina(item.Pagina));
            }
        }

        static Page NovaPagina(MenuItems pagina)
        {
            if (pagina == MenuItems.TransferirMesa)
                return new TransferirMesaPagina();

            return new Configuracoes(false, true);
        }
    }
}

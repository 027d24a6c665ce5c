/*
 * Xamarin.Forms page code-behind whose three button handlers answer by showing one warning dialog;
 * only the send handler checks state, reading the shared MesaModel.listaCarrinho list.
 */
using Sylatix.Cheff.Modelos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas.ReservaMesa.Pesquisa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaPesquisaCodigo : ContentPage
    {
        public PaginaPesquisaCodigo()
        {
            InitializeComponent();
        }

        async void btnEnviar_Clicked(object sender, System.EventArgs e)
        {
            // An empty list shows the warning; a non-empty list returns with no further action.
            if (MesaModel.listaCarrinho.Count <= 0)
                await DisplayAlert("Aviso", "Por favor, selecione um produto!", "OK");
        }

        async void btnBuscaProduto_Clicked(object sender, System.EventArgs e)
        {
            // Shows the warning on every click, whatever the list holds.
            await DisplayAlert("Aviso", "Por favor, selecione um produto!", "OK");
        }

        async void btnAdicionarProduto_Clicked(object sender, System.EventArgs e)
        {
            // Same unconditional warning as the search button.
            await DisplayAlert("Aviso", "Por favor, selecione um produto!", "OK");
        }
    }
}

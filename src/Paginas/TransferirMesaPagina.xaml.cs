/*
 * Moves an open table to another table number. The origin field may be prefilled from a MesaModel,
 * and the user types the destination. When Transferir is clicked, both fields are parsed as
 * integers into the shared origem and destino fields. If either fails to parse, an alert names the
 * bad field and nothing else happens. Otherwise MesaModel.Transferir runs and the main page is
 * opened modally.
 */
using Sylatix.Cheff.Modelos;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferirMesaPagina : ContentPage
    {
        /// <summary>
        /// ValidarEntrada writes these, and the click handler reads them only after validation has
        /// returned true.
        /// </summary>
        int origem, destino;

        public TransferirMesaPagina()
        {
            InitializeComponent();
        }

        public TransferirMesaPagina(MesaModel mesa)
        {
            InitializeComponent();

            // Validation later parses this text with int.TryParse, so the transfer only goes ahead
            // if the formatted number is a plain integer string.
            tbOrigem.Text = mesa.numeroFormatado;
        }

        async Task<bool> ValidarEntrada()
        {
            bool ok;

            // Origin is checked first, so when both fields are bad only the origin alert is shown.
            ok = int.TryParse(tbOrigem.Text, out origem);

            if (!ok)
            {
                await DisplayAlert("Aviso", MensagemNumeroInvalido("origem"), "Ok");
                return false;
            }

            ok = int.TryParse(tbDestino.Text, out destino);

            if (!ok)
            {
                await DisplayAlert("Aviso", MensagemNumeroInvalido("destino"), "Ok");
                return false;
            }

            return true;
        }

        async Task<bool> Validar()
        {
            bool ok = await ValidarEntrada();
            if (!ok)
            {
                return false;
            }

            return true;
        }

        async void btnTranferir_Clicked(object sender, EventArgs e)
        {
            bool ok = await Validar();

            if (ok)
            {
                // Transfere a mesa
                MesaModel.Transferir(origem, destino);

                // A new main page is pushed as a modal on top of this one.
                await Navigation.PushModalAsync(new PaginaPrincipal());
            }
        }

        internal static string MensagemNumeroInvalido(string campo)
        {
            return "O número informado para a mesa " + campo + " é inválido!";
        }
    }
}

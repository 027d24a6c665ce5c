/*
 * Settings page that reads the single stored configuration from the local SQLite store into its
 * fields, validates the edits, then inserts or updates that record. The novo flag set by the
 * constructor picks the path both when loading and when saving. The loaded config is kept so a
 * later save reuses its id and company name. After a save the database connection and the session
 * are restarted, and the page moves either to the main menu or back to the start page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Npgsql;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.BaseDeDados;
using System.Net;
using System.Threading.Tasks;

namespace Sylatix.Cheff.Paginas
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Configuracoes : TabbedPage
	{
        private bool novo;
        private bool irParaMenuPrincipal;
        private ConfiguracaoModel config;

		public Configuracoes(bool novo = false, bool irParaMenuPrincipal = false)
		{
			InitializeComponent();
            this.novo = novo;
            this.irParaMenuPrincipal = irParaMenuPrincipal;

            // A new setup loads nothing and leaves config null, so ToModel falls back to id 0. The
            // column field starts at 3.
            if (!novo) 
            {
                CarregarDados();
            }
            else 
            {
                this.tbColuna.Text = "3";
            }
        }

        private void CarregarDados()
        {
            var con = new SQLiteConexao();
            config = con.CarregarPrimerio();
            this.tbEnderecoServidor.Text = config?.servidor;
            this.tbBanco.Text = config?.nomeBanco;
            // The stored discount is a fraction and is shown as a percentage, e.g. 0.05 becomes 5.
            // ToModel divides by 100 to undo this.
            ConfiguracaoCheff.PorcentagemItem = config.porcentagemDesconto * 100;
            this.tbColuna.Text = config?.numeroColuna.ToString();
            this.SwitchCodigo.IsToggled = config.pesquisaPorCodigo;
            this.SwitchDescricao.IsToggled = config.pesquisaPorDescricao;
        }

        /// <summary>
        /// Builds the record to save from the fields; reuses the loaded id and company name so an
        /// update keeps them, or 0 and "" for a new setup. Byte.Parse throws on empty, non-numeric
        /// or out-of-range (over 255) column text, which ValidarAsync refuses first.
        /// </summary>
        private ConfiguracaoModel ToModel()
        {
            return new ConfiguracaoModel()
            {
                servidor = tbEnderecoServidor.Text,
                nomeBanco = tbBanco.Text,
                id = config?.id ?? 0,
                porcentagemDesconto = ConfiguracaoCheff.PorcentagemItem / 100,
                nomeEmpresa = config?.nomeEmpresa ?? "",
                numeroColuna = Byte.Parse(tbColuna.Text),
                pesquisaPorCodigo = SwitchCodigo.IsToggled,
                pesquisaPorDescricao = SwitchDescricao.IsToggled
            };
        }

        private void MantemDados()
        {
            var configuracao = ToModel();
            var sqlite = new SQLiteConexao();

            if (novo) 
            {
                sqlite.Cadastrar(configuracao);
            }
            else 
            {
                sqlite.Atualizar(configuracao);
            }
            // These restarts run only after the record is written.
            Postgres.Iniciar();
            SessaoModel.Iniciar();
        }

        private async Task<bool> ValidarAsync()
        {
            IPAddress ip;
            // Only a literal IPv4 or IPv6 address passes, so a host name such as "servidor" is
            // refused.
            bool isIP = IPAddress.TryParse(this.tbEnderecoServidor.Text, out ip);

            if (!isIP)
            { 
                await DisplayAlert("Aviso", "O endereço IP informado é inválido", "OK");
                return false;
            }
            // Must be a whole number from 0 to 255, the same range the Byte.Parse call in ToModel
            // accepts.
            if (!Byte.TryParse(this.tbColuna.Text, out _))
            {
                await DisplayAlert("Aviso", "O número de colunas informado é inválido", "OK");
                return false;
            }
            return true;
        }

        private async void btnSalvar_Clicked(object sender, EventArgs e)
        {
            var validar = await ValidarAsync();
            if (validar)
            {
                MantemDados();
                if (irParaMenuPrincipal)
                {
                    await Navigation.PushModalAsync(new PaginaPrincipal());
                }
                else 
                {
                    // The settings page is popped before the start page is pushed, so it does not
                    // stay on the stack.
                    await Navigation.PopAsync();
                    await Navigation.PushAsync(new Paginas.PaginaInicial());  
                }
            }
        }

        /// <summary>
        /// Keeps the two search switches mutually exclusive, though both may be off. Setting the
        /// other switch to false raises this handler again, but its condition then fails, so it
        /// does not loop.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (sender == this.SwitchCodigo && this.SwitchCodigo.IsToggled)
            {
                this.SwitchDescricao.IsToggled = false;
            }

            if (sender == this.SwitchDescricao && this.SwitchDescricao.IsToggled) 
            {
                this.SwitchCodigo.IsToggled = false;
            }
        }
    }
}

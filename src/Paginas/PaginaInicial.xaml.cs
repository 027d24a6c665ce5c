/*
 * The start page shows the configured server in a footer and, on ENTRAR, checks that the server
 * answers a ping before moving to waiter selection. The page is its own binding context, so its
 * IsLoading property notifies bound views through PropertyChanged. The configuration is read again
 * from SQLite each time the footer is filled or a ping is sent. The configuration button refills
 * the footer once its push has completed.
 */
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Modelos;
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaInicial : ContentPage, INotifyPropertyChanged
    {
        private bool isLoading;

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }
            set
            {
                isLoading = value;
                // Bound views watch IsLoading by name, so the string must match the property name.
                RaisePropertyChanged("IsLoading");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propName)
        {
            // Reading the event into a local first keeps a subscriber that detaches between the
            // null check and the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }

        public PaginaInicial()
        {
            InitializeComponent();
            IsLoading = false;
            BindingContext = this;
            CarregarRodape();
            Inicializar.Iniciar();
        }

        private void CarregarRodape()
        {
            var conexao = new SQLiteConexao();
            ConfiguracaoModel configuracao = conexao.CarregarPrimerio();
            // If there is no configuration row or no server value, the footer reads "SERVIDOR NÃO
            // INFORMADO".
            lbServidor.Text = "SERVIDOR " + (configuracao?.servidor ?? "NÃO INFORMADO");
        }

        private bool Ping()
        {
            using Ping ping = new Ping();
            var conexao = new SQLiteConexao();
            // When no configuration row exists, reading the server throws, the task faults, and
            // the click handler treats it as no connection.
            ConfiguracaoModel configuracao = conexao.CarregarPrimerio();
            // Ping.Send is synchronous and blocks the calling thread until a reply arrives or the
            // default timeout elapses, so ENTRAR runs it on a worker thread.
            var resposta = ping.Send(configuracao.servidor);
            return resposta.Status == IPStatus.Success;
        }

        private void Habilitar(bool valor)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Controls may only be changed on the main thread, so callers on a worker thread
                // go through this dispatch.
                btnEntrar.IsEnabled = btnConfiguracoes.IsEnabled = valor;
            });
        }

        private async void btnEntrar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The ping runs on a worker thread; a failed or faulted ping shows one alert.
                Task<bool> tarefa = Task.Run(Ping);
                // ContinueWith hands back a plain bool instead of rethrowing a ping exception, and
                // Result is read only after a successful completion.
                if (await tarefa.ContinueWith(t => t.IsCompletedSuccessfully && t.Result))
                {
                    await Navigation.PushAsync(new SelecionarGarcom());
                    return;
                }

                await DisplayAlert("Ops", "Sem conexão com o servidor!", "OK");
            }
            catch (Exception ex)
            {
                // Errors from navigation or the alert are only written to the console.
                Console.Write(ex);
            }
        }

        private async void btnConfiguracoes_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Configuracoes(false, false));
            CarregarRodape();
        }
    }
}

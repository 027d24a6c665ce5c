/*
 * Shows the tables on a tabbed page: in-use tables are bound to lvwImagem and free ones to
 * lvwImagem2, each loaded from MesaModel. An observer started in the constructor passes changed
 * in-use collections back through MudouMesa. It is stopped when the page disappears and restarted
 * after the lists reload when the page appears. Tapping a table opens a people-count page if it is
 * free, otherwise a reservation page, and a context action opens the transfer page for occupied
 * tables. Load failures are written to the audit log and shown in an alert.
 */
using System;
using System.Collections.ObjectModel;
using Sylatix.Cheff.Modelos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MesasPagina : TabbedPage
    {

        /// <summary>
        /// Both loaders assign this field, so after CarregaListas it refers to the free-tables
        /// collection, because that load runs second.
        /// </summary>
        public static ObservableCollection<MesaModel> listaDeComandas;
        public static MesaModel mesa;

        public MesasPagina()
        {
            InitializeComponent();
            // Lets bindings in the XAML resolve against this page's members.
            BindingContext = this;
            CarregaListas();
            IniciarObservacao();
        }

        public void CarregaListas()
        {
            CarregarListaEmUso();
            CarregarListaLivres();
        }

        public void CarregarListaEmUso()
        {
            try
            {
                listaDeComandas = MesaModel.CarregarTodasEmUso();
                lvwImagem.ItemsSource = listaDeComandas;
            }
            catch (Exception ex)
            {
                // The date and time parts are concatenated without zero padding, so 9:05:07 is
                // recorded as "9:5:7".
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA MESAS", "Carregar Comandas Em Uso: LOG ERRO: " + ex.ToString(), "APLICATIVO");
                DisplayAlert("Exception", ex.ToString(), "OK");
            }
            return;
        }

        public void CarregarListaLivres()
        {
            try
            {
                // Assigned to the second tab's list only; the observer and MudouMesa work on
                // lvwImagem alone.
                listaDeComandas = MesaModel.CarregarTodasLivres();
                lvwImagem2.ItemsSource = listaDeComandas;
            }
            catch (Exception ex)
            {
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA MESAS", "Carregar Comandas Livres: LOG ERRO: " + ex.ToString(), "APLICATIVO");
                DisplayAlert("Exception", ex.ToString(), "OK");
            }
            return;
        }

        void IniciarObservacao()
        {
            // Depends on CarregaListas having run first, because it receives the in-use collection
            // the OCUPADAS tab shows, the list the observer compares against.
            ObservaMesa.Iniciarlizar(MudouMesa, (ObservableCollection<MesaModel>)lvwImagem.ItemsSource);

            // Stopping here and restarting in Appearing keeps the observer running only while the
            // page is on screen.
            Disappearing += (o, a) =>
            {
                ObservaMesa.Parar();
            };

            Appearing += (o, a) =>
            {
                // Reloads before restarting so the lists are current when observation resumes
                // after returning from a pushed page.
                CarregaListas();
                ObservaMesa.Iniciar();
            };
        }

        void MudouMesa(object sender, EventArgs e)
        {
            // The observer reports the new collection as the sender; any other sender is ignored.
            var lista = sender as ObservableCollection<MesaModel>;

            if (lista != null)
            {
                // ItemsSource is a UI property, so the assignment is marshalled onto the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    lvwImagem.ItemsSource = lista;
                });
            }
        }

        async void lvwImagem_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var comanda = e.SelectedItem as MesaModel;

            if (comanda != null)
            {
                if (comanda.IsLivre == true)
                {
                    // Only a free table is kept in the static field; it is opened first, and the
                    // other statuses go straight to the reservation page.
                    mesa = comanda;
                    await Navigation.PushAsync(new PaginaNumeroPessoas(comanda));
                }
                else
                {
                    await Navigation.PushAsync(new PaginaReservaMesa(comanda));
                }
                //deseleciona o item
                lvwImagem.SelectedItem = null;
            }
            // Runs whether or not an item was selected. Clearing SelectedItem above raises this
            // handler again with a null item, which only reaches this reload. PushAsync completes
            // once the new page is pushed, so this reload runs while that page opens, not after it
            // closes.
            CarregaListas();
        }

        async void btnRefresh_Clicked(object sender, EventArgs e)
        {
            try
            {
                CarregaListas();
            }
            catch (Exception ex)
            {
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA MESAS", "Refresh Comandas: LOG ERRO: " + ex.ToString(), "APLICATIVO");
                await DisplayAlert("Aviso", ex.ToString(), "OK");
            }
        }

        async void BtnObs_Mesa_Comandas(object sender, EventArgs e)
        {
        }

        async void btnRefresh2_Clicked(object sender, EventArgs e)
        {
            try
            {
                CarregaListas();
            }
            catch (Exception ex)
            {
                Auditoria.GravarAuditoria(DateTime.Now.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA MESAS", "Refresh2 Comandas: LOG ERRO: " + ex.ToString(), "APLICATIVO");
                await DisplayAlert("Aviso", ex.ToString(), "OK");
            }
        }

        async void MenuItem_Clicked(object sender, EventArgs e)
        {
            var itemSelecionadoParaAcao = sender as MenuItem;
            // The table comes from the menu item's CommandParameter; anything that is not a
            // MesaModel leaves comanda null and the click does nothing.
            var comanda = itemSelecionadoParaAcao.CommandParameter as MesaModel;

            if (comanda != null)
            {
                // Only tables that are not free can be transferred; free ones get a warning
                // instead.
                if (comanda.IsLivre == false)
                {
                    await Navigation.PushAsync(new TransferirMesaPagina(comanda));

                    //deseleciona o item
                    lvwImagem.SelectedItem = null;
                }
                else
                {
                    await DisplayAlert("Aviso", "Por favor, selecione uma comanda que não esteja com o status \"LIVRE\".", "OK");
                }
            }
        }
    }
}

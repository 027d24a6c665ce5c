/*
 * Picks the first page and holds app-wide navigation and colour state. On construction it opens
 * the local SQLite database and loads the first stored configuration. With no configuration it
 * shows the configuration page, and otherwise the home page, wrapped in a NavigationPage.
 * NavigateMasterDetail hides the menu and then pushes onto the master-detail page's detail stack,
 * so MasterDetailPage must be assigned before it is called.
 */
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Modelos;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff
{
    public partial class App : Application
    {
        /// <summary>
        /// Read without a null check by NavigateMasterDetail.
        /// </summary>
        public static MasterDetailPage MasterDetailPage { get; set; }

        public static async Task NavigateMasterDetail(Page page)
        {
            MasterDetailPage.IsPresented = false;
            await MasterDetailPage.Detail.Navigation.PushAsync(page);
        }

        #region Cores
        public static string Primary = "#FF9100";
        public static string PrimaryDark = "#FF6D00";
        public static string PrimaryLight = "#FF8A65";

        public static string Accent = "#FF5722";

        /// <summary>
        /// Table status colours; ObservacaoItem also reuses MesaDisponivel to mark a selected note.
        /// </summary>
        public static string MesaDisponivel = "#66BB6A";
        public static string MesaOcupada = "#EF5350";
        public static string MesaFechamento = "#2196F3";
        public static string MesaConferir = "#AB47BC";
        #endregion

        public App()
        {
            InitializeComponent();
            Current.MainPage = new NavigationPage(IniciarTela());
        }

        private Page IniciarTela()
        {
            SQLiteConexao baseDeDados = new SQLiteConexao();
            ConfiguracaoModel config = baseDeDados.CarregarPrimerio();
            // No stored configuration means the configuration page opens instead of the home page.
            if (config == null)
                return new Paginas.Configuracoes(true, false);

            return new Paginas.PaginaInicial();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sylatix.Cheff;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas;
using Telefone;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// The Postgres helper and the app's models are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testes
{
    /// <summary>
    /// Each test starts from the schema's sample data in the test database, restaurante_teste, and
    /// from a saved configuration pointing at it, in a SQLite file under a new temporary folder. The
    /// test's thread is the phone's main thread of the stand-in platform; alerts are recorded.
    /// </summary>
    public abstract class Base : IDisposable
    {
        protected readonly List<string> alertas = new List<string>();
        protected App app;
        Tela tela;

        protected Base()
        {
            NovaPastaDeConfiguracao();
            new SQLiteConexao().Cadastrar(new ConfiguracaoModel { servidor = "127.0.0.1", nomeBanco = "restaurante_teste", numeroColuna = 3 });
            Postgres.Iniciar();
            Executar("DROP SCHEMA public CASCADE; CREATE SCHEMA public; " + File.ReadAllText("esquema.sql"));
            Plataforma.Instalar();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (pagina, alerta) => alertas.Add(alerta.Message));
        }

        /// <summary>
        /// Creates App as the phone does; the stand-in screen gives its pages IsPlatformEnabled and
        /// Appearing/Disappearing, and answers alerts.
        /// </summary>
        protected void IniciarApp()
        {
            app = new App();
            tela = new Tela(app);
            Assentar();
        }

        public void Dispose() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);

        protected static void NovaPastaDeConfiguracao() =>
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("restaurante").FullName);

        /// <summary>
        /// Opens a command through the app's Postgres helper, with the values as @p0, @p1...
        /// </summary>
        static void Comando(string sql, object[] valores)
        {
            Postgres.AbrirConexao();
            Postgres.ExecutarComando(sql);
            for (int i = 0; i < valores.Length; i++)
                Postgres.AdicionarParametro("p" + i, valores[i]);
        }

        protected static void Executar(string sql, params object[] valores)
        {
            Comando(sql, valores);
            Postgres.ExecutarNoBanco();
            Postgres.FecharConexao();
        }

        protected static object Consultar(string sql, params object[] valores)
        {
            Comando(sql, valores);
            Postgres.ExecutarLeitura();
            object valor = Postgres.Leitor.Read() ? Postgres.Leitor[0] : null;
            Postgres.FecharConexao();
            return valor;
        }

        protected static string Status(int mesa) => (string)Consultar("SELECT status FROM comanda WHERE id_comanda = @p0", mesa);

        protected static object Couvers(int mesa) => Consultar("SELECT quantidade_couver FROM comanda WHERE id_comanda = @p0", mesa);

        /// <summary>
        /// Who opened the tab and on which day, as "waiter id yyyy-mm-dd".
        /// </summary>
        protected static object Abertura(int mesa) =>
            Consultar("SELECT concat_ws(' ', funcionario, id_funcionario, data) FROM comanda WHERE id_comanda = @p0", mesa);

        protected static long Itens(int mesa) => (long)Consultar("SELECT count(*) FROM comanda_item WHERE id_comanda = @p0", mesa);

        /// <summary>
        /// A tab in use with one unpaid item of the product, as a sent order leaves it.
        /// </summary>
        protected static void ItemNaMesa(int mesa, int produto, decimal quantidade = 1, bool paga = false)
        {
            Executar(@"UPDATE comanda SET status = 'OCUPADA', quantidade_couver = 1 WHERE id_comanda = @p0;
                INSERT INTO comanda_item (id_comanda, id_produto, descricao_produto, valor_unitario, quantidade, valor_total, data, hora, funcionario, comanda_paga)
                SELECT @p0, @p1, coalesce(max(descricao), 'AVULSO'), coalesce(max(valor_venda), 10), @p2, coalesce(max(valor_venda), 10) * @p2, current_date, localtime, 1, @p3
                FROM produto WHERE id_produto = @p1", mesa, produto, quantidade, paga);
        }

        protected void Assentar()
        {
            if (tela != null)
                tela.Assentar();
            else
                Plataforma.Assentar();
        }

        /// <summary>
        /// The page on top: the last modal page, else MainPage, through navigation and the side
        /// menu's Detail; a tabbed page is returned whole.
        /// </summary>
        protected Page Topo()
        {
            IReadOnlyList<Page> modais = app.MainPage.Navigation.ModalStack;
            Page pagina = modais.Count > 0 ? modais[modais.Count - 1] : app.MainPage;
            while (pagina is NavigationPage || pagina is MasterDetailPage)
                pagina = pagina is NavigationPage navegacao ? navegacao.CurrentPage : ((MasterDetailPage)pagina).Detail;
            return pagina;
        }

        protected T Topo<T>() where T : Page => Assert.IsType<T>(Topo());

        protected void Tocar(Element elemento)
        {
            if (elemento is Button botao)
                ((IButtonController)botao).SendClicked();
            else
                ((IMenuItemController)elemento).Activate();
            Assentar();
        }

        protected void Tocar(Page pagina, string nome) => Tocar(pagina.FindByName<Element>(nome));

        protected void Digitar(Page pagina, string nome, string texto)
        {
            pagina.FindByName<InputView>(nome).Text = texto;
            Assentar();
        }

        protected void Escolher<T>(ListView lista, Func<T, bool> qual)
        {
            lista.SelectedItem = lista.ItemsSource.Cast<object>().OfType<T>().First(qual);
            Assentar();
        }

        /// <summary>
        /// Uses a list row's context action, as a long press does.
        /// </summary>
        protected void Acao(ListView lista, int linha)
        {
            Tocar(lista.TemplatedItems[linha].ContextActions[0]);
        }

        protected static IEnumerable<Element> Descendentes(Element elemento) =>
            new[] { elemento }.Concat(elemento.LogicalChildren.SelectMany(Descendentes));

        protected static Button Botao(Element raiz, string texto) =>
            Descendentes(raiz).OfType<Button>().First(b => b.Text == texto);

        protected static string Texto(Page pagina, string nome) => pagina.FindByName<Label>(nome).Text;

        /// <summary>
        /// Starts the app and logs in as ANA, as the waiter does: ENTRAR, the waiter, the password.
        /// </summary>
        protected MesasPagina Logar()
        {
            IniciarApp();
            Tocar(Topo(), "btnEntrar");
            Escolher<FuncionarioModel>(Topo<SelecionarGarcom>().FindByName<ListView>("lvwGarcom"), f => f.nome == "ANA");
            Digitar(Topo(), "tbSenha", "1234");
            Tocar(Topo(), "btnEntrar");
            return Topo<MesasPagina>();
        }

        /// <summary>
        /// Picks a free table from LIVRES and opens it, with the number of people if given,
        /// reaching its launch page.
        /// </summary>
        protected PaginaReservaMesa AbrirMesa(int numero, string pessoas = null)
        {
            Escolher<MesaModel>(Logar().FindByName<ListView>("lvwImagem2"), m => m.id == numero);
            if (pessoas != null)
                Digitar(Topo<PaginaNumeroPessoas>(), "tbNumeroPessoas", pessoas);
            Tocar(Topo<PaginaNumeroPessoas>(), "btnAbrir");
            return Topo<PaginaReservaMesa>();
        }

        /// <summary>
        /// Picks a table in use from OCUPADAS, reaching its launch or statement page.
        /// </summary>
        protected PaginaReservaMesa AbrirOcupada(int numero)
        {
            Escolher<MesaModel>(Logar().FindByName<ListView>("lvwImagem"), m => m.id == numero);
            return Topo<PaginaReservaMesa>();
        }
    }
}

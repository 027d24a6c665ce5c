/*
 * Tests the app's first start, the start page, the connection settings, choosing a waiter and
 * logging in with a password. Settings saved in the form are read back through
 * SQLiteConexao.CarregarPrimerio. Waiters are seeded in the funcionario table and checked through
 * the pages and through FuncionarioModel.
 */
using System.Linq;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas;
using Xamarin.Forms;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Jobs 1 to 4: first-run setup, the start page and its settings, entering and logging in.
    /// </summary>
    public class InicioTeste : Base
    {
        [Fact]
        public void PrimeiraExecucaoSalvaAsConfiguracoesEAbreAPaginaInicial()
        {
            // A fresh settings folder makes the app open the settings form first. Saving it stores
            // the typed server and database, the default of three columns, and description search
            // on with code search off, then shows the start page.
            NovaPastaDeConfiguracao();
            IniciarApp();
            var configuracoes = Topo<Configuracoes>();
            Digitar(configuracoes, "tbEnderecoServidor", "127.0.0.1");
            Digitar(configuracoes, "tbBanco", "restaurante_teste");
            configuracoes.FindByName<Switch>("SwitchDescricao").IsToggled = true;
            Tocar(configuracoes, "btnSalvar");

            ConfiguracaoModel salva = new SQLiteConexao().CarregarPrimerio();
            Assert.Equal(("127.0.0.1", "restaurante_teste", (byte)3, true, false),
                (salva.servidor, salva.nomeBanco, salva.numeroColuna, salva.pesquisaPorDescricao, salva.pesquisaPorCodigo));
            Topo<PaginaInicial>();
        }

        [Fact]
        public void ConfiguracoesRecusamIpInvalidoEMantemAsPesquisasExclusivas()
        {
            IniciarApp();
            Tocar(Topo(), "btnConfiguracoes");
            var configuracoes = Topo<Configuracoes>();
            // The two search switches exclude each other: switching one on turns the other off, so
            // whichever is switched on last stays on.
            Switch codigo = configuracoes.FindByName<Switch>("SwitchCodigo"), descricao = configuracoes.FindByName<Switch>("SwitchDescricao");
            codigo.IsToggled = true;
            descricao.IsToggled = true;
            Assert.False(codigo.IsToggled);
            codigo.IsToggled = true;
            Assert.False(descricao.IsToggled);

            // Both saves are rejected, first for a server that isn't a valid IP address and then
            // for 300 columns, each with its own alert. Code search stays false in storage because
            // nothing was saved, and the form stays open.
            Digitar(configuracoes, "tbEnderecoServidor", "servidor");
            Tocar(configuracoes, "btnSalvar");
            Digitar(configuracoes, "tbEnderecoServidor", "127.0.0.1");
            Digitar(configuracoes, "tbColuna", "300");
            Tocar(configuracoes, "btnSalvar");
            Assert.Equal(new[] { "O endereço IP informado é inválido", "O número de colunas informado é inválido" }, alertas);
            Assert.False(new SQLiteConexao().CarregarPrimerio().pesquisaPorCodigo);
            Topo<Configuracoes>();
        }

        [Fact]
        public void PaginaInicialMostraOServidorEAbreAsConfiguracoesSalvas()
        {
            IniciarApp();
            // The start page shows the saved server, and the settings form reopens with the saved
            // database. Saving a column count of 4 stores it and goes back to the start page.
            Assert.Equal("SERVIDOR 127.0.0.1", Texto(Topo<PaginaInicial>(), "lbServidor"));
            Tocar(Topo(), "btnConfiguracoes");
            var configuracoes = Topo<Configuracoes>();
            Assert.Equal("restaurante_teste", configuracoes.FindByName<Entry>("tbBanco").Text);
            Digitar(configuracoes, "tbColuna", "4");
            Tocar(configuracoes, "btnSalvar");

            Assert.Equal(4, new SQLiteConexao().CarregarPrimerio().numeroColuna);
            Topo<PaginaInicial>();
        }

        [Fact]
        public void EntrarListaOsGarconsQuePodemLogar()
        {
            IniciarApp();
            Tocar(Topo(), "btnEntrar");
            var garcons = Topo<SelecionarGarcom>().FindByName<ListView>("lvwGarcom");
            // Only waiters allowed to log in are listed.
            Assert.Equal(new[] { "ANA", "BRUNO" }, garcons.ItemsSource.Cast<FuncionarioModel>().Select(f => f.nome));

            // Once every waiter has nao_faz_login set, the loader returns an empty list. Wait with
            // 5000 ms makes a hung task fail the test instead of blocking it.
            Executar("UPDATE funcionario SET nao_faz_login = @p0", true);
            var ninguem = FuncionarioModel.CarregarTodosAsync();
            Assert.True(ninguem.Wait(5000));
            Assert.Empty(ninguem.Result);
        }

        [Fact]
        public void SenhaErradaMostraAvisoESenhaCertaAbreAPaginaPrincipal()
        {
            IniciarApp();
            Tocar(Topo(), "btnEntrar");
            Escolher<FuncionarioModel>(Topo().FindByName<ListView>("lvwGarcom"), f => f.nome == "ANA");
            var autenticar = Topo<AutenticarPagina>();
            // A wrong password shows the message label and keeps the login page on top. The right
            // one pushes the main page as the last modal and sets the session user.
            Digitar(autenticar, "tbSenha", "4321");
            Tocar(autenticar, "btnEntrar");
            Assert.True(autenticar.FindByName<Label>("lbMsg").IsVisible);
            Assert.Same(autenticar, Topo());

            Digitar(autenticar, "tbSenha", "1234");
            Tocar(autenticar, "btnEntrar");
            Assert.IsType<PaginaPrincipal>(app.MainPage.Navigation.ModalStack.Last());
            Assert.Equal("ANA", SessaoModel.Usuario.nome);
        }

        [Fact]
        public void AutenticarRecusaSenhaVaziaGarcomInativoOuSemLogin()
        {
            // Both seeded waiters get the hash of "1" as their password, and @p1 fills both name
            // and login. A false result for the password "1" therefore comes from the status or
            // the login flag, not from the password.
            const string garcom = @"INSERT INTO funcionario (id_funcionario, nome, login, senha, status_funcionario, nao_faz_login)
                VALUES (@p0, @p1, @p1, md5('1'), @p2, @p3)";
            Executar(garcom, 3, "CAIO", false, false);
            Executar(garcom, 4, "DORA", true, true);
            // Waiter 1 accepts "1234" yet rejects an empty password. Waiter 3 is inactive, and
            // waiter 4 is active but may not log in.
            Assert.True(new FuncionarioModel { id = 1 }.Autenticar("1234"));
            Assert.False(new FuncionarioModel { id = 1 }.Autenticar(""));
            Assert.False(new FuncionarioModel { id = 3 }.Autenticar("1"));
            Assert.False(new FuncionarioModel { id = 4 }.Autenticar("1"));
        }
    }
}

/*
 * Tests the statement page of an occupied table, the service fee and cover settings, the tab note
 * and closing the tab. Each test seeds rows through the shared Base helpers and opens the page as
 * a user would. It then checks both the labels shown and the rows left in the database.
 */
using System;
using System.Linq;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas;
using Xamarin.Forms;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Jobs 11 to 13: a tab's statement, its note and closing it; the fee and cover rules.
    /// </summary>
    public class ExtratoTeste : Base
    {
        [Fact]
        public void ExtratoMostraTotaisERemoverOUltimoItemLiberaAMesa()
        {
            // Two lines on table 2 give sales of 57. The expected fee of 5.7 is 10 percent of
            // that, and the total of 62.7 is their sum.
            ItemNaMesa(2, 1, 2);
            ItemNaMesa(2, 4);
            var pagina = AbrirOcupada(2);
            var extrato = pagina.FindByName<ListView>("lvwExtrato");
            Assert.Equal(new[] { "COCA-COLA LATA", "FILE A PARMEGIANA" }, extrato.ItemsSource.Cast<MesaItemModel>().Select(i => i.descricao));
            // The expectations use string.Format with "n", so they match the number format of the
            // current culture, just as the page's labels do.
            Assert.Equal(string.Format("VENDA R$ {0:n}", 57m), Texto(pagina, "lbTotalProduto"));
            Assert.Equal(string.Format("TAXA DE SERVIÇO R$ {0:n}", 5.7m), Texto(pagina, "lbTotalServico"));
            Assert.Equal(string.Format("TOTAL R$ {0:n}", 62.7m), Texto(pagina, "lbTotal"));

            // Swiping the first row removes it and writes one audit row naming item ID 1 and tab
            // 2. Removing the remaining item then frees the table and returns to the tables page.
            Acao(extrato, 0);
            Assert.Equal(new[] { "FILE A PARMEGIANA" }, extrato.ItemsSource.Cast<MesaItemModel>().Select(i => i.descricao));
            Assert.Equal(1L, Consultar("SELECT count(*) FROM auditoria WHERE acao = @p0", "EXCLUIU O ITEM ID:1 DA COMANDA: 2"));
            Acao(extrato, 0);
            Assert.Equal("LIVRE", Status(2));
            Topo<MesasPagina>();
        }

        [Fact]
        public void TaxaDeServicoDeixaDeForaItensSemGrupoOuDeGrupoQueNaoSoma()
        {
            // Sales are 28 with a fee of 0.6, so at the 10 percent rate only 6 of the 28 counts.
            // The other two products are left out, one having no group and the other a group that
            // doesn't add to the fee.
            ItemNaMesa(2, 1);
            ItemNaMesa(2, 6);
            ItemNaMesa(2, 99);
            var pagina = AbrirOcupada(2);
            Assert.Equal(string.Format("VENDA R$ {0:n}", 28m), Texto(pagina, "lbTotalProduto"));
            Assert.Equal(string.Format("TAXA DE SERVIÇO R$ {0:n}", 0.6m), Texto(pagina, "lbTotalServico"));
        }

        [Fact]
        public void ConfiguracaoTransformaPorcentagensECobraCouverSoQuandoUsa()
        {
            ConfiguracaoCheff.Carregar();
            // The settings are loaded as fractions: a fee of 0.1 and an item share of 0.5. With a
            // cover of 5, four people cost 20. Once utiliza_couver is false, the same call gives
            // 0.
            Assert.Equal((0.1m, 0.5, 5m), (ConfiguracaoCheff.TaxaServico, ConfiguracaoCheff.PorcentagemItem, ConfiguracaoCheff.ValorCouver));
            Assert.Equal(20m, ConfiguracaoCheff.GetCouver(4));
            // The settings are reloaded after the update so that GetCouver sees the new flag.
            Executar("UPDATE configuracao_cheff SET utiliza_couver = @p0", false);
            ConfiguracaoCheff.Carregar();
            Assert.Equal(0m, ConfiguracaoCheff.GetCouver(4));
        }

        [Fact]
        public void ObservacaoDaComandaEGravadaEmMaiusculas()
        {
            ItemNaMesa(2, 1);
            var pagina = AbrirOcupada(2);
            // A note typed in lower case is stored in upper case in the comanda row and shown with
            // an "OBS: " prefix.
            Tocar(pagina, "btnObsComanda");
            var observacao = Topo<PaginaObservacaoProduto>();
            Digitar(observacao, "tbObservacao", "sem cebola");
            Tocar(observacao, "btnAdicionar");
            Assert.Equal("SEM CEBOLA", Consultar("SELECT obs FROM comanda WHERE id_comanda = @p0", 2));
            Assert.Equal("OBS: SEM CEBOLA", Texto(pagina, "lbObservacao"));
        }

        [Fact]
        public void ObservacaoVaziaNoExtratoMantemOAppRodando()
        {
            ItemNaMesa(2, 1);
            // A note is seeded first so the test shows that saving an empty note replaces it: the
            // page stays on top and the label drops to the bare prefix.
            Executar("UPDATE comanda SET obs = @p0 WHERE id_comanda = @p1", "SEM SAL", 2);
            var pagina = AbrirOcupada(2);
            Tocar(pagina, "btnObsComanda");
            var observacao = Topo<PaginaObservacaoProduto>();
            Digitar(observacao, "tbObservacao", "");
            Tocar(observacao, "btnAdicionar");
            Assert.Same(pagina, Topo());
            Assert.Equal("OBS: ", Texto(pagina, "lbObservacao"));
        }

        [Fact]
        public void FecharPoeEmFechamentoQueReabertoMostraSoOExtratoSemRemover()
        {
            ItemNaMesa(2, 1);
            // Opener data is seeded on tab 2 so the test can check that closing keeps it
            // unchanged.
            Executar("UPDATE comanda SET funcionario = @p0, id_funcionario = @p1, data = @p2 WHERE id_comanda = @p3", "BRUNO", 2, new DateTime(2026, 12, 1), 2);
            // Closing sets the status to FECHAMENTO and leaves the opener data and the single
            // cover intact. Reopening from the in-use list then offers only the statement tab. A
            // removal attempt there raises an alert and leaves the one item.
            Tocar(AbrirOcupada(2), "btnFechar");
            Assert.Equal("FECHAMENTO", Status(2));
            Assert.Equal("BRUNO 2 2026-12-01", Abertura(2));
            Assert.Equal(1, Couvers(2));
            Escolher<MesaModel>(Topo<MesasPagina>().FindByName<ListView>("lvwImagem"), m => m.id == 2);
            var pagina = Topo<PaginaReservaMesa>();
            Assert.Equal(new[] { "EXTRATO" }, pagina.Children.Select(c => c.Title));

            Acao(pagina.FindByName<ListView>("lvwExtrato"), 0);
            Assert.Equal(new[] { "Não é possível remover itens após o fechamento da comanda!" }, alertas);
            Assert.Equal(1L, Itens(2));
        }
    }
}

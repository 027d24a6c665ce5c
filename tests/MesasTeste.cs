/*
 * Tests the tables page and its two lists, opening a free table, moving a tab from one table to
 * another, and the side menu. The in-use list is lvwImagem and the free list is lvwImagem2.
 * Numeros reads the table numbers from either list so the tests can compare them with rows seeded
 * in the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas;
using Xamarin.Forms;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Jobs 5, 6, 14 and 15: the tables, opening one, transferring and the side menu.
    /// </summary>
    public class MesasTeste : Base
    {
        static List<int> Numeros(ListView lista) => lista.ItemsSource.Cast<MesaModel>().Select(m => m.id).ToList();

        [Fact]
        public void MesasListaOcupadasELivresERecarregaNoBotao()
        {
            // Right after login no table is in use and all 20 are free. An item on table 3 moves
            // it across once refresh is tapped.
            var mesas = Logar();
            Assert.Empty(Numeros(mesas.FindByName<ListView>("lvwImagem")));
            Assert.Equal(20, Numeros(mesas.FindByName<ListView>("lvwImagem2")).Count);

            ItemNaMesa(3, 1);
            Tocar(mesas, "btnRefresh");
            Assert.Equal(new[] { 3 }, Numeros(mesas.FindByName<ListView>("lvwImagem")));
            Assert.DoesNotContain(3, Numeros(mesas.FindByName<ListView>("lvwImagem2")));
        }

        [Fact]
        public void MesasEmUsoSeAtualizamSozinhasQuandoOsStatusMudam()
        {
            var emUso = Logar().FindByName<ListView>("lvwImagem");
            ItemNaMesa(4, 1);
            // The list refreshes by itself, so the test lets the UI run through Assentar until
            // table 4 appears or 40 seconds pass, then asserts.
            DateTime limite = DateTime.Now.AddSeconds(40);
            while (!Numeros(emUso).Contains(4) && DateTime.Now < limite)
                Assentar();
            Assert.Equal(new[] { 4 }, Numeros(emUso));
        }

        [Fact]
        public void EmUsoSaoAsComandasComItensNaoPagosOuOcupadasSemItens()
        {
            // Table 2 has an unpaid item and counts. Table 3's item is paid and it is LIVRE, so it
            // doesn't. Table 4 is OCUPADA with no items and counts. The results come back in table
            // order.
            ItemNaMesa(2, 1);
            ItemNaMesa(3, 1, paga: true);
            Executar("UPDATE comanda SET status = @p0 WHERE id_comanda = @p1", "LIVRE", 3);
            Executar("UPDATE comanda SET status = @p0 WHERE id_comanda = @p1", "OCUPADA", 4);
            Assert.Equal(new[] { 2, 4 }, MesaModel.CarregarTodasEmUso().Select(m => m.id));
        }

        [Fact]
        public void AbrirMesaLivreOcupaAComandaEAbreOLancamento()
        {
            // Opening free table 2 with "3" titles the page " 002" and marks the tab OCUPADA with
            // three covers. It also records the logged-in waiter and today's date.
            var pagina = AbrirMesa(2, "3");
            Assert.Equal(" 002", pagina.Title);
            Assert.Equal("OCUPADA", Status(2));
            Assert.Equal(3, Couvers(2));
            Assert.Equal($"ANA 1 {DateTime.Today:yyyy-MM-dd}", Abertura(2));
        }

        [Fact]
        public void TransferirPelaLinhaMoveItensECouversELiberaAOrigem()
        {
            ItemNaMesa(3, 1);
            ItemNaMesa(7, 2);
            // Opener data is seeded on table 3 to show the transfer copying it to the destination.
            Executar("UPDATE comanda SET funcionario = @p0, id_funcionario = @p1, data = @p2 WHERE id_comanda = @p3", "BRUNO", 2, new DateTime(2026, 12, 1), 3);
            var mesas = Logar();
            // The row action on the first in-use row opens the transfer page with the origin
            // filled in as "03".
            Acao(mesas.FindByName<ListView>("lvwImagem"), 0);
            var transferir = Topo<TransferirMesaPagina>();
            Assert.Equal("03", transferir.FindByName<Entry>("tbOrigem").Text);
            Digitar(transferir, "tbDestino", "7");
            Tocar(transferir, "btnSalvar");

            // Table 7 ends with its own item plus the moved one, two covers and the origin's
            // opener data. Table 3 is freed, and only table 7 stays in use.
            Assert.Equal(2L, Itens(7));
            Assert.Equal(2, Couvers(7));
            Assert.Equal("BRUNO 2 2026-12-01", Abertura(7));
            Assert.Equal("LIVRE", Status(3));
            Assert.Equal(new[] { 7 }, Numeros(Topo<MesasPagina>().FindByName<ListView>("lvwImagem")));
        }

        [Fact]
        public void TransferirRecusaNumeroAusenteOuInvalido()
        {
            ItemNaMesa(3, 1);
            Logar();
            // The page is built directly rather than opened from a row, so no origin is filled in.
            var transferir = new TransferirMesaPagina { IsPlatformEnabled = true };
            // Saving with no origin, and then with a destination of "sete", each raise their own
            // alert, and table 3 keeps its item.
            Tocar(transferir, "btnSalvar");
            Digitar(transferir, "tbOrigem", "3");
            Digitar(transferir, "tbDestino", "sete");
            Tocar(transferir, "btnSalvar");

            Assert.Equal(new[] { "O número informado para a mesa origem é inválido!", "O número informado para a mesa destino é inválido!" }, alertas);
            Assert.Equal(1L, Itens(3));
        }

        [Fact]
        public void MenuLateralAbreTransferirEConfiguracoesQueVoltaAPrincipal()
        {
            Logar();
            var principal = (PaginaPrincipal)app.MainPage.Navigation.ModalStack.Last();
            // The menu's transfer entry opens the transfer page. Saving the settings from the menu
            // leaves a new main page as the last modal, not the one that was there before.
            var menu = Assert.IsType<MasterPagina>(principal.Master).FindByName<ListView>("lvwMenu");
            Escolher<MasterPageItem>(menu, m => m.Title == "Transferir mesa");
            Topo<TransferirMesaPagina>();

            Escolher<MasterPageItem>(menu, m => m.Title == "Configurações");
            Tocar(Topo<Configuracoes>(), "btnSalvar");
            Assert.NotSame(principal, Assert.IsType<PaginaPrincipal>(app.MainPage.Navigation.ModalStack.Last()));
        }
    }
}

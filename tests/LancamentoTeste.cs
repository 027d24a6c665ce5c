/*
 * Tests putting items on a table: the product buttons by group, delete and half-portion modes,
 * product notes, the search page, the order summary and sending it. The cart is the static
 * MesaModel.listaCarrinho, used by the launch page, the note page, the search page and the
 * summary. The helpers here read it directly and compare its entries as "description quantity"
 * strings.
 */
using System.Collections.Generic;
using System.Linq;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas;
using Sylatix.Cheff.Paginas.ReservaMesa.Pesquisa;
using Xamarin.Forms;
using Xunit;

namespace Testes
{
    /// <summary>
    /// Jobs 7 to 10: launching items, their notes, the search and sending the order.
    /// </summary>
    public class LancamentoTeste : Base
    {
        /// <summary>
        /// Collects, in layout order, the text of every button under the product scroll view, which
        /// is how a test sees which products the current group shows.
        /// </summary>
        static List<string> Produtos(PaginaReservaMesa pagina) =>
            Descendentes(pagina.FindByName<ScrollView>("scrollProdutos")).OfType<Button>().Select(b => b.Text).ToList();

        /// <summary>
        /// Quantities are formatted with the current culture, so a half portion reads "0,5" where
        /// the comma is the decimal separator.
        /// </summary>
        static List<string> Carrinho() =>
            MesaModel.listaCarrinho.Select(p => p.descricao + " " + p.qtdComprada).ToList();

        [Fact]
        public void LancarContaOsProdutosApagaEmModoDelEMeiaPorcao()
        {
            // Table 2 opens on the first group, showing its three drinks.
            var pagina = AbrirMesa(2);
            Assert.Equal(new[] { "COCA-COLA LATA", "GUARANA LATA", "SUCO DE LARANJA" }, Produtos(pagina));
            Button coca = Botao(pagina, "COCA-COLA LATA");
            // Each tap adds its own cart entry and raises the counter on the button's label. Two
            // taps therefore give a label of "2" and two entries.
            Tocar(coca);
            Tocar(coca);
            Assert.Equal("2", ((ProdutoItem)coca.CommandParameter).label.Text);
            Assert.Equal(2, MesaModel.listaCarrinho.Count);

            // btnRemover switches delete mode on. Tapping the product in that mode and then
            // switching the mode off leaves the cart empty.
            Tocar(pagina, "btnRemover");
            Tocar(coca);
            Tocar(pagina, "btnRemover");
            Assert.Empty(MesaModel.listaCarrinho);

            // btnDivisor switches to half portions, so a tap adds 0.5 and the toolbar text turns
            // to " UN " to offer whole units back. After switching back, a tap shows a label of
            // "1" and a quantity of 1.0 on the product.
            Tocar(pagina, "btnDivisor");
            Button guarana = Botao(pagina, "GUARANA LATA");
            Tocar(guarana);
            Assert.Equal(new[] { "GUARANA LATA 0,5" }, Carrinho());
            Assert.Equal(" UN ", ((ToolbarItem)pagina.FindByName("btnDivisor")).Text);
            Tocar(pagina, "btnDivisor");
            Tocar(guarana);
            Assert.Equal("1", ((ProdutoItem)guarana.CommandParameter).label.Text);
            Assert.Equal(1.0, ((ProdutoItem)guarana.CommandParameter).produto.qtdComprada);

            // Tapping a group button replaces the product buttons with that group's products.
            Tocar(Botao(pagina, "SUCOS"));
            Assert.Equal(new[] { "SUCO DE LARANJA" }, Produtos(pagina));
            Tocar(Botao(pagina, "PRATOS"));
            Assert.Equal(new[] { "FILE A PARMEGIANA", "FRANGO GRELHADO" }, Produtos(pagina));
        }

        [Fact]
        public void ObservacoesDoGrupoVaoParaOProdutoTocado()
        {
            var pagina = AbrirMesa(2);
            // Asking for a note before any product is tapped only raises an alert.
            Tocar(pagina, "btnObservacao");
            Assert.Equal(new[] { "Por favor, selecione um produto." }, alertas);

            Tocar(Botao(pagina, "COCA-COLA LATA"));
            Tocar(pagina, "btnObservacao");
            var observacoes = Topo<PaginaObservacaoProduto>();
            // The note page lists the notes of the tapped product's group. The chosen note lands
            // on the single cart entry, and the launch page is on top again.
            Assert.Equal(new[] { "SEM GELO", "COM LIMAO" }, Descendentes(observacoes).OfType<Button>().Select(b => b.Text));
            Tocar(Botao(observacoes, "SEM GELO"));
            Tocar(observacoes, "btnAdicionar");

            Assert.Equal(new[] { "SEM GELO" }, MesaModel.listaCarrinho.Single().listaObservacoes.Select(o => o.descricao));
            Assert.Same(pagina, Topo());

            // Guarana is tapped and then removed in delete mode. The note chosen afterwards
            // therefore doesn't reach the coca-cola entry, which keeps only SEM GELO.
            Button guarana = Botao(pagina, "GUARANA LATA");
            Tocar(guarana);
            Tocar(pagina, "btnRemover");
            Tocar(guarana);
            Tocar(pagina, "btnRemover");
            Tocar(pagina, "btnObservacao");
            observacoes = Topo<PaginaObservacaoProduto>();
            Tocar(Botao(observacoes, "COM LIMAO"));
            Tocar(observacoes, "btnAdicionar");
            Assert.Equal(new[] { "SEM GELO" }, MesaModel.listaCarrinho.Single().listaObservacoes.Select(o => o.descricao));
        }

        [Fact]
        public void SemGruposOLancamentoAbreSemProdutos()
        {
            // With every group inactive, the launch page shows no product buttons.
            Executar("UPDATE produto_grupo SET status = @p0", false);
            Assert.Empty(Produtos(AbrirMesa(2)));
        }

        [Fact]
        public void PesquisaPorDescricaoAdicionaOProdutoEscolhido()
        {
            Tocar(AbrirMesa(2), "btnPesquisar");
            var pesquisa = Topo<PaginaPesquisa>();
            var resultados = pesquisa.FindByName<ListView>("searchResults");
            // One letter finds nothing while two letters find a match. The results are
            // descriptions, not models.
            Digitar(pesquisa, "tbPesquisarDescricao", "g");
            Assert.Empty(resultados.ItemsSource.Cast<object>());
            Digitar(pesquisa, "tbPesquisarDescricao", "gu");
            Assert.Equal(new[] { "GUARANA LATA" }, resultados.ItemsSource.Cast<string>());

            Escolher<string>(resultados, d => d == "GUARANA LATA");
            Assert.Equal("PRODUTO: GUARANA LATA", Texto(pesquisa, "lbProduto"));
            // Adding with the default quantity puts one unit in the cart and replaces the product
            // label with a confirmation.
            Tocar(Botao(pesquisa, "Adicionar"));
            Assert.Equal(new[] { "GUARANA LATA 1" }, Carrinho());
            Assert.Equal("Adicionado ao carrinho!", Texto(pesquisa, "lbProduto"));

            Digitar(pesquisa, "tbPesquisarDescricao", "suco");
            Escolher<string>(resultados, d => d == "SUCO DE LARANJA");
            // A quantity of 0 shows the not-found message and adds nothing, as the final cart
            // holds only the guarana and the coca-cola.
            Digitar(pesquisa, "tbQtd", "0");
            Tocar(Botao(pesquisa, "Adicionar"));
            Assert.Equal("Nenhum produto encontrado!", Texto(pesquisa, "lbProduto"));
            Digitar(pesquisa, "tbPesquisarDescricao", "coca");
            Escolher<string>(resultados, d => d == "COCA-COLA LATA");
            Tocar(Botao(pesquisa, "Adicionar"));
            Assert.Equal(new[] { "GUARANA LATA 1", "COCA-COLA LATA 1" }, Carrinho());
        }

        [Fact]
        public void ConsultaDeProdutoQueFalhaNaoAchaProduto()
        {
            // Renaming the produto table makes every product query fail, and each loader must then
            // report achou as false. achou is reset to true before each call so each result stands
            // on its own.
            Executar("ALTER TABLE produto RENAME TO produto_fora");
            int id = 1, grupo = 0;
            double valor = 0;
            string descricao = "", impressora = "", secundaria = "";
            bool achou = true;
            ProdutoModel.CarregaProdutoPorId(ref id, ref valor, ref descricao, ref grupo, ref achou);
            Assert.False(achou);
            achou = true;
            ProdutoModel.CarregaProdutoPorReferencia(ref id, ref valor, ref descricao, ref grupo, ref achou);
            Assert.False(achou);
            achou = true;
            ProdutoModel.CarregaProdutoPorId(ref id, ref valor, ref descricao, ref grupo, ref achou, ref impressora, ref secundaria);
            Assert.False(achou);
        }

        [Fact]
        public void EnviarMostraOResumoEGravaOsItensComAuditoria()
        {
            // The "2" given when opening table 2 sets two covers for this order.
            var pagina = AbrirMesa(2, "2");
            Tocar(Botao(pagina, "COCA-COLA LATA"));
            Tocar(Botao(pagina, "COCA-COLA LATA"));
            Tocar(pagina, "btnEnviar");
            var resumo = Topo<PaginaEnviarItens>();
            Assert.Equal(new[] { "COCA-COLA LATA 2" }, resumo.FindByName<ListView>("lvwExtrato").ItemsSource.Cast<ProdutoModel>().Select(p => p.descricao + " " + p.qtdComprada));
            // Two cans give sales of 12. The fee is 10 percent, 1.2, and the cover is two people
            // at 5, which is 10. The total is 12 + 1.2 + 10 = 23.2.
            Assert.Equal(string.Format("VENDA R$ {0:n}", 12m), Texto(resumo, "lbTotalProduto"));
            Assert.Equal(string.Format("TAXA DE SERVIÇO R$ {0:n}", 1.2m), Texto(resumo, "lbTotalServico"));
            Assert.Equal(string.Format("COUVER ARTÍSTICO R$ {0:n}", 10m), Texto(resumo, "lbValorCouver"));
            Assert.Equal(string.Format("TOTAL R$ {0:n}", 23.2m), Texto(resumo, "lbTotal"));
            // Sending writes quantity 2 for product 1 on tab 2 with one audit row. It keeps the
            // table OCUPADA with two covers and returns to the tables page.
            Tocar(resumo, "enviar");

            Assert.Equal(2m, Consultar("SELECT sum(quantidade) FROM comanda_item WHERE id_comanda = @p0 AND id_produto = @p1", 2, 1));
            Assert.Equal(1L, Consultar("SELECT count(*) FROM auditoria WHERE acao LIKE @p0", "%ADICIONADO ITEM NA COMANDA: 2 ID_PRODUTO:1%"));
            Assert.Equal("OCUPADA", Status(2));
            Assert.Equal(2, Couvers(2));
            Topo<MesasPagina>();
        }

        [Fact]
        public void EnviarSemProdutosAvisa()
        {
            // Sending an empty cart raises an alert and stays on the launch page.
            Tocar(AbrirMesa(2), "btnEnviar");
            Assert.Equal(new[] { "Por favor, selecione um produto!" }, alertas);
            Topo<PaginaReservaMesa>();
        }

        [Fact]
        public void ResumoJuntaLinhasIguaisTrocaFracaoPelaPorcentagemERemoveLinha()
        {
            // The split percentage is set to 25 before the app starts, so a half portion appears
            // as 0,25 in the summary.
            Executar("UPDATE configuracao_cheff SET porcentagem_divisao_item = @p0", 25);
            IniciarApp();
            var semGelo = new List<ProdutoObservacaoModel> { new ProdutoObservacaoModel { id = 1, descricao = "SEM GELO" } };
            ProdutoModel Produto(int id, double quantidade, List<ProdutoObservacaoModel> obs = null) =>
                new ProdutoModel { id = id, idGrupo = 1, descricao = "P" + id, valorUnitario = 10, qtdComprada = quantidade, listaObservacoes = obs ?? new List<ProdutoObservacaoModel>() };
            var removidos = new List<int>();
            // The summary merges products with equal data and notes: the two plain P1 entries
            // become one row, and the one with SEM GELO stays separate. The callback records the
            // id of each removed row.
            var resumo = new PaginaEnviarItens(new MesaModel { id = 2 },
                new List<ProdutoModel> { Produto(1, 1), Produto(1, 2, semGelo), Produto(1, 2), Produto(2, 0.5) },
                (lista, id) => removidos.Add(id));
            var linhas = resumo.FindByName<ListView>("lvwExtrato");
            Assert.Equal(new[] { "P1 2 0", "P1 1 1", "P2 0,25 0" },
                linhas.ItemsSource.Cast<ProdutoModel>().Select(p => $"{p.descricao} {p.qtdComprada} {p.listaObservacoes.Count}"));

            // Removing the third row, the P2 half portion, passes id 2 to the callback. Sales then
            // come to 30: 2 × 10 plus 1 × 10.
            Acao(linhas, 2);
            Assert.Equal(new[] { 2 }, removidos);
            Assert.Equal(string.Format("VENDA R$ {0:n}", 30m), Texto(resumo, "lbTotalProduto"));
        }

        [Fact]
        public void ProdutosIguaisComparamDadosEObservacoesEmOrdemMasNaoQuantidade()
        {
            var a = new ProdutoObservacaoModel { id = 1 };
            var b = new ProdutoObservacaoModel { id = 2 };
            // The collection initializer adds a and b to the list the new ProdutoModel already
            // holds.
            var produto = new ProdutoModel { id = 1, idGrupo = 1, descricao = "P", valorUnitario = 10, qtdComprada = 1, listaObservacoes = { a, b } };
            // Igual ignores quantity but compares data and notes in order. A clone with quantity 3
            // matches; reversed notes, a shorter note list or a different unit price don't.
            var outro = (ProdutoModel)produto.Clone();
            outro.qtdComprada = 3;
            Assert.True(produto.Igual(outro));
            outro.listaObservacoes = new List<ProdutoObservacaoModel> { b, a };
            Assert.False(produto.Igual(outro));
            Assert.False(produto.IgualObservacao(new List<ProdutoObservacaoModel> { a }));
            outro.listaObservacoes = produto.listaObservacoes;
            outro.valorUnitario = 11;
            Assert.False(produto.Igual(outro));
        }

        [Fact]
        public void ObservacaoVaziaNoResumoMantemOAppRodando()
        {
            var pagina = AbrirMesa(2);
            Tocar(Botao(pagina, "COCA-COLA LATA"));
            Tocar(pagina, "btnEnviar");
            var resumo = Topo<PaginaEnviarItens>();
            // Saving an empty note from the summary keeps the summary on top, with the label
            // reduced to the bare prefix.
            Tocar(resumo, "btnObs");
            Tocar(Topo<PaginaObservacaoProduto>(), "btnAdicionar");
            Assert.Equal("OBS: ", Texto(resumo, "lbObservacao"));
            Assert.Same(resumo, Topo());
        }
    }
}

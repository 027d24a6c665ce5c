/*
 * Drives a table's order screen. It shows the table's statement (extrato) with its totals, and it
 * lets staff browse product groups and subgroups and tap products into a cart held in static
 * MesaModel fields. The constructor stores the table in the static comanda, resets the cart and
 * loads the statement. Unless the table is closing, it then builds the group, subgroup and product
 * button grids, in that order, because each step reads the selection the previous one set.
 * Handlers switch the current group, subgroup, half-portion mode and delete mode, and push search,
 * send and observation pages that hand results back through callbacks such as AtualizarCarrinho.
 * Removing the last statement item frees the table and returns to the root page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas.ReservaMesa.LancarItem.SubGrupo;
using System.Linq;
using Sylatix.Cheff.Paginas.ReservaMesa.Pesquisa;

namespace Sylatix.Cheff.Paginas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaReservaMesa : TabbedPage
    {
        /// <summary>
        /// Groups shown as buttons by PreencherGrupos; it holds zero entries when no groups exist,
        /// and then ultimoGrupoItem stays null.
        /// </summary>
        public ObservableCollection<GrupoProdutoItem> lGrupo;
        public ObservableCollection<SubGrupoProdutoItem> lSubGrupo;
        /// <summary>
        /// Half-portion mode: while set, the next product tap adds a fraction instead of a unit,
        /// and that tap then switches the mode off again.
        /// </summary>
        bool Meio_ativo;
        /// <summary>
        /// Delete mode toggled by BtnRemover_Clicked: while set, a product tap removes that product
        /// instead of adding it.
        /// </summary>
        bool Deleta_ativo;

        public double qtd;
        /// <summary>
        /// Static, so the statement loading and every handler read the table of the most recently
        /// constructed page.
        /// </summary>
        public static MesaModel comanda;

        Grid grid;
        Grid grid2;
        Grid grid3;
        MesaModel mesa;

        /// <summary>
        /// Product most recently added, used as the target of BtnObservacao_Clicked and
        /// AdicionarObservacao.
        /// </summary>
        ProdutoItem ultimoProdutoItem;
        /// <summary>
        /// Currently selected group; its id minus one indexes the MesaModel.produtos cache in both
        /// PreencherProdutos overloads.
        /// </summary>
        GrupoProdutoItem ultimoGrupoItem;
        SubGrupoProdutoItem ultimoSubGrupoItem;

        public MasterPageItem img { get; set; }

        public PaginaReservaMesa(MesaModel mesa)
        {
            qtd = 0.5;
            comanda = mesa;

            InitializeComponent();

            this.grid = new Grid
            {
                RowSpacing = 2,
                Margin = new Thickness(2, 2, 2, 2),
            };

            this.grid2 = new Grid
            {
                Margin = new Thickness(2, 0, 2, 2),
                Padding = new Thickness(0, 0, 0, 0),
            };

            this.btnDivisor.Text = " UN ";

            ConfiguracaoCheff.Carregar();
            // A new page starts with an empty cart, discarding whatever a previous page left in
            // the shared static list.
            MesaModel.listaCarrinho = new List<ProdutoModel>();
            
            Title = comanda.nome ?? "";

            CarregarExtrato();
            // A table in closing shows only the statement, so the entry tab is removed and no
            // product grids are built.
            if (mesa.IsFechamento)
            {
                Children.Remove(paginaLancar);
                lbTotal.Margin = new Thickness(5, 5, 5, 5);
            }
            else
            {
                this.PreencherGrupos();
                // Whichever branch is taken, PreencherProdutos runs; with no groups it returns at
                // once because ultimoGrupoItem is null.
                if (this.lGrupo.Count > 0)
                {
                    this.PreencherSubGrupos(this.lGrupo[0].grupo.id);
                    if (this.lSubGrupo.Count > 0)
                    {
                        this.PreencherProdutos();
                    }
                    else
                        this.PreencherProdutos();
                }
                else
                    this.PreencherProdutos();
            }
        }

        /// <summary>
        /// Rebuilds the statement list and every total label from stored items; child pages call it
        /// back to refresh after changes.
        /// </summary>
        public void CarregarExtrato()
        {
            MesaModel.listaExtrato = MesaItemModel.CarregarExtrato(PaginaReservaMesa.comanda);
            this.lvwExtrato.ItemsSource = MesaModel.listaExtrato;
            string obs = MesaItemModel.CarregarObservacao(comanda).ToUpper();
            decimal total = 0,
                   total_servico = 0;
            foreach(MesaItemModel item in MesaModel.listaExtrato)
            {
                // Service tax applies only to items with a positive group id that are not flagged
                // to skip it, e.g. a 50.00 item at a rate of 0.10 adds 5.00.
                if(item.id_grupo > 0 && !item.naoSomaTaxaServico)
                    total_servico += item.total * ConfiguracaoCheff.TaxaServico;
                total += item.total;
            }

            this.lbTotalProduto.Text = String.Format("VENDA R$ {0:n}", total);
            this.lbTotalServico.Text = String.Format("TAXA DE SERVIÇO R$ {0:n}", total_servico);
            this.lbValorCouver.Text = String.Format("COUVER ARTÍSTICO R$ {0:n}", comanda.quantidadeCouver * ConfiguracaoCheff.ValorCouver);
            // Grand total = items + comanda.TotalCouver + service tax; the couver line above is
            // computed separately as quantity times unit value.
            this.lbTotal.Text = String.Format("TOTAL R$ {0:n}", total + comanda.TotalCouver + total_servico);
            this.lbObservacao.Text = "OBS: " + obs;
        }

        /// <summary>
        /// Fills the product grid for the whole current group, reusing the per-group cache in
        /// MesaModel.produtos when it holds products.
        /// </summary>
        void PreencherProdutos()
        {
            // With no product groups stored there is no group to load products for.
            if (ultimoGrupoItem == null)
                return;

            this.grid = new Grid
            {
                RowSpacing = 2,
                Margin = new Thickness(2, 2, 2, 2),
            };

            // Group id 3 uses cache slot 2; an empty or null slot is loaded with CarregarLista and
            // stored back, a filled one is rendered through CarregarLista2.
            if (MesaModel.produtos[ultimoGrupoItem.grupo.id - 1] != null)
            {
                if (MesaModel.produtos[ultimoGrupoItem.grupo.id - 1].Count() > 0)
                    MesaModel.listaProdutos = ProdutoItem.CarregarLista2(ref this.grid, ref MesaModel.produtos[ultimoGrupoItem.grupo.id - 1], ultimoGrupoItem, MesaModel.listaCarrinho, BtnProduto_Clicked);
                else
                    MesaModel.produtos[ultimoGrupoItem.grupo.id - 1] = MesaModel.listaProdutos = ProdutoItem.CarregarLista(ref this.grid, ultimoGrupoItem, MesaModel.listaCarrinho, BtnProduto_Clicked);
            }
            else
                MesaModel.produtos[ultimoGrupoItem.grupo.id - 1] = MesaModel.listaProdutos = ProdutoItem.CarregarLista(ref this.grid, ultimoGrupoItem, MesaModel.listaCarrinho, BtnProduto_Clicked);

            this.scrollProdutos.Content = this.grid;
        }

        /// <summary>
        /// Shows only the products of one subgroup, working from the current group's cache slot, so
        /// a group must already be selected.
        /// </summary>
        void PreencherProdutos(int id_subgrupo)
        {
            this.grid = new Grid
            {
                RowSpacing = 2,
                Margin = new Thickness(2, 2, 2, 2),
            };

            MesaModel.listaProdutos = ProdutoItem.CarregarListaSubGrupo(id_subgrupo, ref this.grid, ref MesaModel.produtos[ultimoGrupoItem.grupo.id - 1], ultimoGrupoItem, MesaModel.listaCarrinho, BtnProduto_Clicked);

            this.scrollProdutos.Content = this.grid;
        }

        void PreencherGrupos()
        {
            this.grid2 = new Grid
            {
                Margin = new Thickness(2, 0, 2, 2),
                Padding = new Thickness(0, 0, 0, 0),
            };

            // Rebuilds the group buttons and makes the first group current, or null when the list
            // is empty.
            lGrupo = GrupoProdutoItem.CarregarLista(ref this.grid2, BtnCategoria_Clicked);

            ultimoGrupoItem = this.lGrupo.FirstOrDefault();

            this.scrollGrupo.Content = grid2;
        }

        /// <summary>
        /// The argument passed in is a group id, and the subgroup buttons built are those that
        /// CarregarListaSubGrupo returns for it; the first one becomes current.
        /// </summary>
        void PreencherSubGrupos(int id_subgrupo)
        {
            this.grid3 = new Grid
            {
                Margin = new Thickness(2, 0, 2, 2),
                Padding = new Thickness(0, 0, 0, 0),
            };

            lSubGrupo = SubGrupoItemComponentes.CarregarListaSubGrupo(id_subgrupo, ref this.grid3, BtnSubCategoria_Clicked);

            ultimoSubGrupoItem = this.lSubGrupo.FirstOrDefault();

            this.scrollSubGrupo.Content = this.grid3;
        }

        void AdicionarAoCarrinho(ProdutoModel produto)
        {
            MesaModel.listaCarrinho.Add(produto);
        }

        void AdicionarObservacao(List<ProdutoObservacaoModel> lObservacao)
        {
            ultimoProdutoItem.produto.listaObservacoes = new List<ProdutoObservacaoModel>(lObservacao);
            // The cart entry changed here is the last one of that product; when the cart holds
            // none, only the product takes the notes. The product keeps its own copy of the list,
            // but the cart entry gets the passed list itself.
            ProdutoModel entrada = MesaModel.listaCarrinho.LastOrDefault(x => x.id == ultimoProdutoItem.produto.id);
            if (entrada != null)
                entrada.listaObservacoes = lObservacao;
        }

        /// <summary>
        /// Handles the statement row's context menu; only a destructive item removes anything, and
        /// nothing is removed once the table is closing.
        /// </summary>
        async void MenuItem_Clicked(object sender, EventArgs e)
        {
            if(comanda.IsFechamento)
            {
                await DisplayAlert("Aviso", "Não é possível remover itens após o fechamento da comanda!", "OK");
            }
            else
            {
                MenuItem item = sender as MenuItem;
                MesaItemModel extrato = item.CommandParameter as MesaItemModel;
                int id_produto = extrato.idProduto;

                if (item.IsDestructive)
                {
                    extrato.Remover();

                    CarregarExtrato();

                    // The audit date and time are assembled from unpadded numbers, so 9 hours 7
                    // minutes 2 seconds is written 9:7:2.
                    Auditoria.GravarAuditoria(DateTime.Now.Date.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year,
                                              DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second,
                                              SessaoModel.Usuario.id, SessaoModel.Usuario.nome,
                                              "ENVIAR ITENS / EXTRATO", "EXCLUIU O ITEM ID:" + extrato.idProduto.ToString() + " DA COMANDA: " + extrato.idComanda, "APLICATIVO");

                    // Once the statement is empty the table is marked free and the page stack
                    // returns to the root.
                    if (MesaModel.listaExtrato.Count == 0)
                    {
                        comanda.ComandaLivre();
                        await Navigation.PopToRootAsync();
                    }
                }
            }
        }                

        void BtnProduto_Clicked(object sender, EventArgs e)
        {
            SQLiteConexao conn = new SQLiteConexao();
            // The stored configuration row is loaded, then its discount percentage is replaced
            // with ConfiguracaoCheff.PorcentagemItem, the same value BtnDivisor_Clicked uses for
            // qtd.
            ConfiguracaoModel config = conn.CarregarPrimerio();
            config.porcentagemDesconto = ConfiguracaoCheff.PorcentagemItem;

            Button btn = sender as Button;
            ProdutoItem produto = btn.CommandParameter as ProdutoItem;

            if (!Deleta_ativo)
            {
                if (produto != null)
                {

                    if (Meio_ativo)
                    {
                        produto.Adicionar(config.porcentagemDesconto);
                        ultimoProdutoItem = produto;
                        ultimoProdutoItem.produto.LimparObservacao();
                        // Each tap appends a Clone of the product to the cart, after the product's
                        // observations were cleared, so one product tapped twice yields two cart
                        // entries.
                        AdicionarAoCarrinho((ProdutoModel)produto.produto.Clone());
                    }
                    else
                    {
                        produto.Adicionar();
                        ultimoProdutoItem = produto;
                        ultimoProdutoItem.produto.LimparObservacao();
                        AdicionarAoCarrinho((ProdutoModel)produto.produto.Clone());
                    }
                }
                // Half mode covers a single tap: calling the divisor handler flips it back to unit
                // mode, resets the button text and sets qtd to 1.
                if (Meio_ativo)
                    BtnDivisor_Clicked(sender, e);
            }
            else
            {
                // In delete mode one unit is removed from the product item, its displayed counts
                // are cleared, and every cart entry with that product id is dropped, not just one.
                produto.Remover(1);
                LimparItem(produto.produto.id);
                List<ProdutoModel> lstTemp = new List<ProdutoModel>();
                foreach (var item in MesaModel.listaCarrinho)
                {
                    if (item.id != produto.produto.id)
                        lstTemp.Add(item);
                }
                MesaModel.listaCarrinho = lstTemp;
            }
        }
                

        async void BtnLongProduto_Clicked(object sender, EventArgs e)
        {
            if(comanda.IsFechamento)
            {
                await DisplayAlert("Aviso", "Não é possível remover itens após o fechamento da comanda!", "OK");
            }
            else
            {
                await DisplayAlert("Aviso",
                   "Teste Click longo",
                   "OK");
            }
        }

        /// <summary>
        /// True only when the value has a fractional part: 2.5 gives true and 3.0 gives false; -2.5
        /// gives true since its floor is -3.
        /// </summary>
        public bool verificarValor(double valor)
        {
            if (valor > Math.Floor(valor))
                return true;

            return false;
        }

        void BtnCategoria_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            GrupoProdutoItem grupo = btn.CommandParameter as GrupoProdutoItem;
            if (grupo != null)
            {
                // Tapping the group that is already current does nothing; only a different group
                // rebuilds its subgroups and the full product list.
                if (grupo.grupo.id-1 != ultimoGrupoItem.grupo.id-1)
                {
                    ultimoGrupoItem = grupo;
                    this.PreencherSubGrupos(grupo.grupo.id);
                    this.PreencherProdutos();
                }
            }
        }



        void BtnSubCategoria_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            SubGrupoProdutoItem sub = btn.CommandParameter as SubGrupoProdutoItem;
            if (sub != null)
            {
                // Subgroups with an id of zero or below are ignored, leaving the current product
                // grid as it is.
                if (sub.subgrupo.id > 0)
                {
                    ultimoSubGrupoItem = sub;
                    this.PreencherProdutos(sub.subgrupo.id);
                }
            }
        }

        /// <summary>
        /// Toggles between unit and half mode; entering half mode sets qtd to the configured item
        /// percentage, and leaving it sets qtd to 1.
        /// </summary>
        async void BtnDivisor_Clicked(object sender, EventArgs e)
        {            
            ConfiguracaoModel config = new ConfiguracaoModel();
            config.porcentagemDesconto = ConfiguracaoCheff.PorcentagemItem;
            if (Meio_ativo)
            {
                this.btnDivisor.Text = " UN ";
                Meio_ativo = false;
                this.qtd = 1;
            }
            else
            {
                Meio_ativo = true;
                this.btnDivisor.Text = " 1/2";
                this.qtd = config.porcentagemDesconto;
            }
        }
        async void BtnObs_Comanda_Clicked(object sender, EventArgs e)
        {
            // The observation page receives the current text with the "OBS: " label removed, and
            // its callback reloads the statement on the main thread so the label shows the saved
            // text.
            await Navigation.PushAsync(new PaginaObservacaoProduto(comanda, lbObservacao.Text.Replace("OBS: ", ""), ((o, a) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.CarregarExtrato();
                });
            })));
            string obs = MesaItemModel.CarregarObservacao(comanda).ToUpper();
        }
        async void BtnObservacao_Clicked(object sender, EventArgs e)
        {
            if (ultimoProdutoItem != null)
            {
                // The callback's first argument is taken as the new observation list and applied
                // on the main thread to the last added product and its latest cart entry.
                await Navigation.PushAsync(new PaginaObservacaoProduto(comanda, ultimoGrupoItem.grupo, ultimoProdutoItem.produto, ((o, a) =>
                 {
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         this.AdicionarObservacao(o as List<ProdutoObservacaoModel>);
                     });
                 })));
                string obs = "VERIFICAR SE ADICIONOU A OBSERVACO E EXIBIR NO LABEL";
            }
            else
            {
                await DisplayAlert("Aviso", "Por favor, selecione um produto.", "OK");
            }
        }

        async void BtnPesquisar_Clicked(object sender, EventArgs e)
        {
            // The search page gets the shared cart and hands changes back through
            // AtualizarCarrinho.
            if (SessaoModel.Config.pesquisaPorCodigo)
                await Navigation.PushAsync(new PaginaPesquisa(comanda, MesaModel.listaCarrinho, AtualizarCarrinho));
            else
                await Navigation.PushAsync(new PaginaPesquisa(comanda, MesaModel.listaCarrinho, AtualizarCarrinho));

        }

        async void BtnRemover_Clicked(object sender, EventArgs e)
        {
            this.Deleta_ativo = !this.Deleta_ativo;
            if (Deleta_ativo)
            {
                this.btnRemover.Text = "DEL";
            }
            else
            {
                this.btnRemover.Text = "ADD";
            }
        }

        async void BtnEnviar_Clicked(object sender, EventArgs e)
        {
            // The cover quantity is the one stored when the table was opened, so sending keeps it.
            comanda.quantidadeCouver = MesaModel.SelecionaQtdCouver(comanda.id);
            // Half mode ends here as after a product tap, button text and qtd included.
            if (Meio_ativo)
                BtnDivisor_Clicked(sender, e);
            if (MesaModel.listaCarrinho.Count > 0)
                await Navigation.PushAsync(new PaginaEnviarItens(comanda, MesaModel.listaCarrinho, AtualizarCarrinho));
            else
                await DisplayAlert("Aviso", "Por favor, selecione um produto!", "OK");

        }

        /// <summary>
        /// Callback from the search and send pages: adopts the cart list they return and clears the
        /// displayed count of the given product id.
        /// </summary>
        void AtualizarCarrinho(List<ProdutoModel> lista, int id)
        {
            MesaModel.listaCarrinho = lista;
            LimparItem(id);
        }

        /// <summary>
        /// Entries that are null, or whose product is null, are skipped; every displayed product
        /// item with the matching id is cleared.
        /// </summary>
        void LimparItem(int id)
        {
            foreach (var item in MesaModel.listaProdutos)
                if (item?.produto?.id == id)
                    item.Limpar();
        }

        /// <summary>
        /// Closes the table and leaves the page, returning to the root of the navigation stack.
        /// </summary>
        async void btnFechar_Clicked(object sender, EventArgs e)
        {
            comanda.FecharComanda();
            await Navigation.PopToRootAsync();
        }
    }
}

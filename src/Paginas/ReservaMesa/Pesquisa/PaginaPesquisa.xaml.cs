/*
 * Lets a user look up products for one table's order and collect chosen quantities in a cart held
 * in the static MesaModel.listaCarrinho. Typing in the description box fills a suggestion list,
 * and picking a suggestion loads that product through ProdutoModel into the page fields
 * id_produto, valor, prod, id_grupo and tem_produto. btnAdicionarProduto_Clicked reads those
 * fields plus the quantity, adds a clone of the product to the cart and then clears the fields.
 * btnEnviar_Clicked passes the cart to PaginaEnviarItens along with AtualizarCarrinho, which that
 * page can call back to replace the cart.
 */
using Sylatix.Cheff.Modelos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas.ReservaMesa.Pesquisa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaPesquisa : ContentPage
    {

        MesaModel comanda;
        /// <summary>
        /// Together with prod, valor and tem_produto, this holds the currently looked-up product;
        /// the ProdutoModel loaders fill these by ref and the add button reads them.
        /// </summary>
        int id_produto, id_grupo;
        string prod, endereco_impressora, endereco_impressora_secundaria;
        double valor;
        public ObservableCollection<GrupoProdutoItem> lSubGrupo;
        bool tem_produto;
        /// <summary>
        /// A value of 2 makes the code button search by reference; any other value searches by id.
        /// </summary>
        public int pesquisa;
        /// <summary>
        /// Parallel to listaProdutos: entry i is the uppercased description of listaProdutos[i], so
        /// a suggestion's index picks its product.
        /// </summary>
        public List<string> list;
        public List<ProdutoModel> listaProdutos;

        public MasterPageItem img { get; set; }

        public PaginaPesquisa(MesaModel mesa, List<ProdutoModel> listaCarrinho, Del atualizaCarrinho)
        {
            InitializeComponent();
            comanda = mesa;

            //Volta para tela principal com o focus no campo de pesquisa por descrição
            tbPesquisarDescricao.Focus();
            pesquisa = 1;

            // An empty string enumerates no items, so the suggestion list starts out empty.
            searchResults.ItemsSource = "";
            lbCodigoProduto.IsVisible = false;
            tbPesquisar.IsVisible = false;
            
            if (tbPesquisarDescricao.IsFocused == false)
            {
                tbPesquisarDescricao.Focus();
            }

            var grabFocusPesquisaSucess = tbPesquisarDescricao.IsFocused;
            tbPesquisarDescricao.Focus();
        }

        #region Selecionar Campo de Pesquisa a abrir
        /// <summary>
        /// The focus request is repeated each time the page appears, including when returning from
        /// PaginaEnviarItens.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            //Volta para tela principal com o focus no campo de pesquisa por descrição
            tbPesquisarDescricao.Focus();
        }
        #endregion

        #region Buscar Produtos
        /// <summary>
        /// int.Parse throws on non-numeric text, so only whole numbers can be searched. The price
        /// shows with two decimals in the current culture, e.g. 12.5 in a comma culture shows as
        /// "VALOR: R$ 12,50".
        /// </summary>
        async void btnBuscaProduto_Clicked(object sender, EventArgs e)
        {
            //Reinicia Variáveis
            id_produto = 0;
            valor = 0;
            prod = "";

            #region Busca Produtos
            if (tbPesquisar.Text != "" && tbPesquisar.Text != null)
            {
                id_produto = int.Parse(tbPesquisar.Text);

                if (pesquisa == 2)// Pesquisa por código
                {
                    // id_produto is passed by ref, so the loader can overwrite the typed number.
                    ProdutoModel.CarregaProdutoPorReferencia(ref id_produto, ref valor, ref prod, ref id_grupo, ref tem_produto);
                }
                else
                {
                    ProdutoModel.CarregaProdutoPorId(ref id_produto, ref valor, ref prod, ref id_grupo, ref tem_produto);
                }

                lbProduto.Text = "PRODUTO: " + prod;
                lbValor.Text = string.Format("VALOR: R$ {0:n}", valor);
            }
            #endregion
        }
        #endregion

        #region Adicionar produtos ao carrinho
        /// <summary>
        /// BeginRefresh and EndRefresh wrap the source swap so the list refreshes once.
        /// </summary>
        private void AdicionarAoCarrinho(ProdutoModel produto)
        {
            lvwExtrato.BeginRefresh();
            MesaModel.listaCarrinho.Add(produto);
            // A plain List raises no change notification and assigning the same list again is
            // ignored, so the source is cleared first to make the ListView show the new item.
            lvwExtrato.ItemsSource = null;
            lvwExtrato.ItemsSource = MesaModel.listaCarrinho;

            lvwExtrato.EndRefresh();
        }

        async void btnAdicionarProduto_Clicked(object sender, EventArgs e)
        {
            // lbValor is blank only after LimparCampos or before any lookup, so this reloads by
            // the current id_produto only when nothing is displayed.
            if (lbValor.Text == "")//(REUNIAO)Só Busca se nao foi pesquisado o produto
            {
                if ((tbPesquisarDescricao.Text !=null || tbPesquisar.Text != null) && (tbPesquisarDescricao.Text != null || tbPesquisar.Text != null) && (tbPesquisarDescricao.Text != "" || tbPesquisarDescricao.Text != ""))
                {
                    ProdutoModel.CarregaProdutoPorId(ref id_produto, ref valor, ref prod, ref id_grupo, ref tem_produto);
                }
            }

            if (tbQtd.Text == "" || tbQtd.Text == null)
            {
                tbQtd.Text = "1";
            }

            var bttn = sender as Button;

            ObservableCollection<ProdutoModel> lProduto = new ObservableCollection<ProdutoModel>();

            // The quantity check runs before the dot-to-comma rewrite, so it parses the text
            // exactly as typed; a quantity of zero is refused.
            if (id_produto > 0 && tem_produto == true && decimal.Parse(tbQtd.Text) > 0)
            {
                // Turns "1.5" into "1,5" so the following parses read it as a decimal in a culture
                // whose decimal separator is a comma.
                tbQtd.Text = tbQtd.Text.Replace('.', ',');

                double tt = Convert.ToDouble(tbQtd.Text);
                decimal qtd = decimal.Parse(tbQtd.Text);

                lProduto.Add(new ProdutoModel
                {
                    id = id_produto,
                    idGrupo = id_grupo,
                    descricao = prod,
                    qtdComprada = double.Parse(tbQtd.Text) ,
                    valorUnitario = decimal.Parse(valor.ToString())

                });

                // The cart receives the clone, not the item built in lProduto.
                AdicionarAoCarrinho((ProdutoModel)lProduto[0].Clone());
                LimparCampos();
                // Set after LimparCampos because that method blanks lbProduto.
                lbProduto.Text = "Adicionado ao carrinho!";
            }
            else
            {
                LimparCampos();
                lbProduto.Text = "Nenhum produto encontrado!";
            }
        }

        /// <summary>
        /// Resets the product fields and labels; blanking lbValor is what makes the next add
        /// attempt a fresh lookup.
        /// </summary>
        private void LimparCampos()
        {
            id_produto = id_grupo = 0;
            prod = tbQtd.Text = "";
            valor = 0;

            tbQtd.Text = lbProduto.Text = lbValor.Text =  tbPesquisar.Text = "";

            tbPesquisar.Focus();
        }
        #endregion

        #region Item do Menu
        async void MenuItem_Clicked(object sender, EventArgs e)// Metodo padão Xaml
        {   
        }

        #endregion

        #region PreencherPedidosMesa

        /// <summary>
        /// Shows the table's already-ordered items in the same list view that AdicionarAoCarrinho
        /// uses for the cart, replacing whatever it showed.
        /// </summary>
        public void CarregarExtrato()
        {
            MesaModel.listaExtrato = MesaItemModel.CarregarExtrato(comanda);
            lvwExtrato.ItemsSource = MesaModel.listaExtrato;
            string txtObs = MesaItemModel.CarregarObservacao(comanda);
        }

        #endregion

        #region AtualizarCarrinho
        /// <summary>
        /// Matches the Del signature so PaginaEnviarItens can hand back the cart and the id of the
        /// product whose highlight should be cleared.
        /// </summary>
        void AtualizarCarrinho(List<ProdutoModel> lista, int id)
        {
            MesaModel.listaCarrinho = lista;

            //Limpar a cor de selecionado do item
            LimparItem(id);
        }

        /// <summary>
        /// The ?. operators make a null item or a null product compare as not equal, so those
        /// entries are skipped; every matching entry is cleared.
        /// </summary>
        private static void LimparItem(int id)
        {
            foreach (var item in MesaModel.listaProdutos)
            {
                if (item?.produto?.id == id)
                {
                    item.Limpar();
                }
            }
        }
        #endregion

        #region Enviar produtos para a comanda
        /// <summary>
        /// An empty cart shows a warning instead of opening the send page.
        /// </summary>
        async void btnEnviar_Clicked(object sender, EventArgs e)
        {
            if(MesaModel.listaCarrinho.Count> 0)
            {
                PaginaEnviarItens pagina = new PaginaEnviarItens(comanda, MesaModel.listaCarrinho, AtualizarCarrinho);
                await Navigation.PushAsync(pagina);
            }
            else
            {
                await DisplayAlert("Aviso", "Por favor, selecione um produto!", "OK");
            }
        }
        #endregion

        #region Popular Campos Automaticamente para Pesquisa por descrição
        /// <summary>
        /// Both lists are rebuilt on every change. With fewer than two characters the suggestions
        /// are emptied, e.g. "C" clears them and "CA" queries.
        /// </summary>
        void OnTextChanged(object sender, EventArgs e)
        {
            list = new List<String>();
            listaProdutos = new List<ProdutoModel>();

            if (tbPesquisarDescricao.Text != null && tbPesquisarDescricao.Text.Length > 1)
            {
                List<ProdutoModel> lista = new List<ProdutoModel>();

                lista = ProdutoModel.CarregaProdutoPorDescricao(tbPesquisarDescricao.Text.ToUpper());
                listaProdutos = lista;

                // If the loader returns null, list stays empty while listaProdutos becomes null,
                // so no suggestion can be selected.
                if (lista != null)
                {
                    foreach (var item in lista)
                    {
                        list.Add(item.descricao.ToUpper());
                    }
                }
                searchResults.ItemsSource = list;
            }
            else
            {
                searchResults.ItemsSource = list;
            }

        }

        void OnTextChanged2(object sender, EventArgs e)
        {
            if (tbPesquisar.Text != null)
            {
                string descricao = "";

                var index = list?.FindIndex(x => x != null && x == descricao) ?? -1;
                // No matching entry, as when LimparCampos clears the field, leaves the product as it is.
                if (index < 0)
                    return;

                this.id_produto = listaProdutos[index].id;

                ProdutoModel.CarregaProdutoPorId(ref this.id_produto, ref this.valor, ref this.prod, ref id_grupo, ref this.tem_produto, ref this.endereco_impressora, ref this.endereco_impressora_secundaria);
                lbProduto.Text = "PRODUTO: " + prod;
                lbValor.Text = string.Format("VALOR: R$ {0:n}", valor);


                // Clears the suggestions once a product is loaded.
                searchResults.ItemsSource = "";
            }

        }
        /// <summary>
        /// The selected item is one of the strings in list, and its index in list gives its product
        /// in listaProdutos.
        /// </summary>
        async void lvwImagem_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var descricao = e.SelectedItem;
            var index = list.FindIndex(x => x != null && x == descricao);

            this.id_produto = listaProdutos[index].id;

            ProdutoModel.CarregaProdutoPorId(ref this.id_produto, ref this.valor, ref this.prod, ref this.id_grupo, ref this.tem_produto, ref this.endereco_impressora, ref this.endereco_impressora_secundaria);
            lbProduto.Text = "PRODUTO: " + prod;
            lbValor.Text = string.Format("VALOR: R$ {0:n}", valor);


            searchResults.ItemsSource = "";

            // Moves focus to the quantity box so the user can type a quantity before pressing add.
            tbQtd.Focus();
        } 
        #endregion


        /// <summary>
        /// The callback type that PaginaEnviarItens receives; AtualizarCarrinho is passed as one.
        /// </summary>
        public delegate void Del(List<ProdutoModel> lista, int id);

    }
}

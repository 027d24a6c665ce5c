/*
 * Lets the user pick or type an observation for an order or product, hands it back through a
 * callback, then pops the page. The constructor taking a product builds tappable observation
 * buttons from the product's list. The other two show a text entry, one of them prefilled. On
 * confirm, the chosen observations or the typed text go to the callback, and typed text is stored
 * with MesaModel.AtualizarObservacaoComanda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sylatix.Cheff.Modelos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Paginas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaObservacaoProduto : ContentPage
    {
        MesaModel comanda;
        GrupoProdutoModel grupo;
		List<ObservacaoItem> lista;
		ProdutoModel produto;
		/// <summary>
		/// Caller's callback; the result travels as its sender argument, either a list of selected
		/// observations or the entered text.
		/// </summary>
		EventHandler adicionouObs;

		public PaginaObservacaoProduto(MesaModel comanda,GrupoProdutoModel grupo, ProdutoModel produto, EventHandler adicionouObs)
        {
            InitializeComponent();
			this.comanda = comanda;
			this.grupo = grupo;
			this.produto = produto;
			this.adicionouObs = adicionouObs;
            // In product mode only the observation buttons are shown, not the free-text entry.
            tbObservacao.IsVisible = false;
            lbObservacao.IsVisible = false;
            PreencherObservacao();
			tbObservacao.Focus();
        }

        public PaginaObservacaoProduto(MesaModel comanda, EventHandler adicionouObs)
        {
            InitializeComponent();
            this.comanda = comanda;
            this.adicionouObs = adicionouObs;
            scrollObservacoes.IsEnabled = true;
            tbObservacao.IsVisible = true;
            lbObservacao.IsVisible = true;
            tbObservacao.Focus();
        }

        public PaginaObservacaoProduto(MesaModel comanda, string obs, EventHandler adicionouObs)
        {
            InitializeComponent();
            this.comanda = comanda;
            this.adicionouObs = adicionouObs;
            tbObservacao.Text = obs;
            scrollObservacoes.IsEnabled = true;
            tbObservacao.IsVisible = true;
            lbObservacao.IsVisible = true;
            tbObservacao.Focus();
        }

		void PreencherObservacao()
		{
			Grid grid = new Grid { RowSpacing = 5 };
			grid.Margin = 5;
			// CarregarLista receives the grid by ref and returns the items whose adicionou flag is
			// read on confirm.
			lista = ObservacaoItem.CarregarLista(ref grid, grupo, produto.listaObservacoes, BtnObservacao_Clicked); 
			scrollObservacoes.Content = grid;
		}

		void BtnObservacao_Clicked(object sender, EventArgs e)
		{
			var desc = sender as Button;
			// Only clicks whose CommandParameter is an ObservacaoItem change anything.
			var item = desc.CommandParameter as ObservacaoItem;
			if (item != null)
			{
				item.Adicionar();
			}
		}

		async void btnAdicionar_Clicked(object sender, EventArgs e)
        {
			// Taken when the text is null or empty, or when observations are loaded and the text
			// is "(null)"; any other text is saved and reported below.
			if(lista != null && lista.Count > 0 && tbObservacao.Text == "(null)" || tbObservacao.Text == null || tbObservacao.Text == "")
			{
				if (lista != null){
					var lista2 = lista.Where(x => x.adicionou).Select(x => x.observacao).ToList();
					adicionouObs(lista2, EventArgs.Empty);
				}
				else 
				{
					// Without an observation list, the null or empty text is still reported and
					// stored.
					adicionouObs(tbObservacao.Text, EventArgs.Empty);
					MesaModel.AtualizarObservacaoComanda(comanda.id, tbObservacao.Text);
				}
			}
			else
			{
				MesaModel.AtualizarObservacaoComanda(comanda.id, tbObservacao.Text);
				lbObservacao.Text = tbObservacao.Text;
				adicionouObs(tbObservacao.Text, EventArgs.Empty);
			}
            // Every branch ends by returning to the previous page.
            await Navigation.PopAsync();
		}
	}
}

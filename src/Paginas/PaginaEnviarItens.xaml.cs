/*
 * Shows the cart for a table before it is sent, merging repeated products into one line with a
 * count, and totals sales, service tax and cover charge in labels. The constructor loads
 * configuration, builds the merged list, then fills the view; removing a line calls the caller's
 * callback and recomputes totals. Sending first opens the table through the MesaModel, then sends
 * the list when the button reads CONFIRMAR, and returns to the root page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sylatix.Cheff.Modelos;
using System.ComponentModel;

namespace Sylatix.Cheff.Paginas
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaginaEnviarItens : ContentPage, INotifyPropertyChanged
	{
		private bool isLoading = false;
		Del atualizaCarrinho;
		/// <summary>
		/// Holds the same MesaModel as mesa; both are set from the constructor argument.
		/// </summary>
		MesaModel comanda;

		MesaModel mesa;
		List<ProdutoModel> listaCarrinho;

		public PaginaEnviarItens(MesaModel mesa, List<ProdutoModel> listaCarrinho, Del atualizaCarrinho)
		{
			comanda = mesa;

			InitializeComponent();
			BindingContext = this;

			this.mesa = mesa;
			this.atualizaCarrinho = atualizaCarrinho;

			// Must run before DividirValorProduto, which reads PorcentagemItem, and before
			// Carregar, which reads TaxaServico.
			ConfiguracaoCheff.Carregar();
			DividirValorProduto(listaCarrinho);
			Carregar();

		}

		/// <summary>
		/// Builds the field listaCarrinho from the given list and mutates the original ProdutoModel
		/// objects in place.
		/// </summary>
		private void DividirValorProduto(List<ProdutoModel> listaProd)
		{
			try
			{
				var newLista = new List<ProdutoModel>();

				foreach (var p in listaProd)
				{

					if (listaProd.Count(x => x.id == p.id) == 1)
					{
						if (verificarValor(p.qtdComprada))
						{
							if (ConfiguracaoCheff.PorcentagemItem > 0)
							{
								// This reduces to PorcentagemItem itself, e.g. 1.5 * 0.5 / 1.5 =
								// 0.5.
								p.qtdComprada = p.qtdComprada * ConfiguracaoCheff.PorcentagemItem / p.qtdComprada;
								newLista.Add(p);
							}
							else
							{
								p.qtdComprada = p.qtdComprada;
								newLista.Add(p);
							}
						}
						else
						{
							newLista.Add(p);
						}
					}
					else
					{
						// For three entries with the same id and matching observations, each gets
						// qtdComprada 3 and only the first is kept by the check below.
						p.qtdComprada = listaProd.Count(x => x.id == p.id && x.IgualObservacao(p.listaObservacoes));

						if (newLista.Count(x => x.id == p.id && x.IgualObservacao(p.listaObservacoes)) == 0)
							newLista.Add(p);

					}
				}

				listaCarrinho = newLista;

			}
			catch (Exception ex)
			{

				Auditoria.GravarAuditoria(DateTime.Now.Date.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA ENVIAR ITENS", "DIVIDIR VALOR PRODUTO: LOG ERRO: " + ex.ToString(), "APLICATIVO");
				DisplayAlert("ERRO", ex.ToString(), "OK");
			}
		}

		/// <summary>
		/// True only for values with a fractional part: 1.5 gives true, 2.0 gives false.
		/// </summary>
		public bool verificarValor(double valor)
		{
			if (valor > Math.Floor(valor))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void Carregar()
		{
			lvwExtrato.ItemsSource = listaCarrinho;

			decimal valorTotalProd = 0;
			decimal valorTotalServico = 0;

			foreach (ProdutoModel p in listaCarrinho)
			{
				// Service tax applies only to products with a positive idGrupo not flagged
				// naoSomaTaxaServico, e.g. total 10 at TaxaServico 0.1 adds 1.
				if (p.idGrupo > 0 && !p.naoSomaTaxaServico)
				{
					valorTotalServico += p.total * ConfiguracaoCheff.TaxaServico;
				}

				valorTotalProd += p.total;
			}

			lbTotalProduto.Text = string.Format("VENDA R$ {0:n}", valorTotalProd);
			lbTotalServico.Text = string.Format("TAXA DE SERVIÇO R$ {0:n}", valorTotalServico);
			lbValorCouver.Text = string.Format("COUVER ARTÍSTICO R$ {0:n}", mesa.TotalCouver);
			lbTotal.Text = string.Format("TOTAL R$ {0:n}", (valorTotalProd + mesa.TotalCouver) + valorTotalServico);
		}

		private async Task EnviarVendaAsync()
		{
			// The button is not re-enabled here; the caller leaves the page afterwards.
			enviar.IsEnabled = false;

			try
			{
				mesa.Enviar(listaCarrinho);

			}
			catch (Exception ex)
			{
				Auditoria.GravarAuditoria(DateTime.Now.Date.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA ENVIAR ITENS", "CARREGAR CARRINHO: LOG ERRO: " + ex.ToString(), "APLICATIVO");
				await DisplayAlert("ERRO", ex.ToString(), "OK");
			}
		}

		private void MenuItem_Clicked(object sender, EventArgs e)
		{
			var mi = sender as MenuItem;
			ProdutoModel produto = mi.CommandParameter as ProdutoModel;
			listaCarrinho.Remove(produto);

			// Tells the page that opened this one which product id was removed, passing the
			// shortened list.
			atualizaCarrinho(listaCarrinho, produto.id);

			// Clearing ItemsSource before Carregar reassigns the same list makes the view redraw,
			// since List does not raise change events.
			lvwExtrato.ItemsSource = null;
			Carregar();
		}

		private async void btnEnviar_Clicked(object sender, EventArgs e)
		{
			try
			{
				// If opening the table fails, the error is logged and shown and the method returns
				// without sending or navigating.
				comanda.AbrirMesa();
			}
			catch (Exception ex)
			{
				Auditoria.GravarAuditoria(DateTime.Now.Date.Day + "/" + DateTime.Now.Date.Month + "/" + DateTime.Now.Date.Year, DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second, SessaoModel.Usuario.id, SessaoModel.Usuario.nome, "PAGINA ENVIAR ITENS", "BTN ENVIAR CLICKED: LOG ERRO: " + ex.ToString(), "APLICATIVO");
				await DisplayAlert("ERRO", ex.ToString(), "OK");
				return;
			}


			var button = sender as Button;
			if (button?.Text == "CONFIRMAR")
			{
				await EnviarVendaAsync();
			}

			// The page returns to the root once the table is open and the items are sent.
			await Navigation.PopToRootAsync();
		}

		private void AdicionarObservacao(List<ProdutoObservacaoModel> lObservacao)
		{
		}

		private void AddObs(object o)
		{
			lbObservacao.Text = "OBS: " + o?.ToString().ToUpper();
			Carregar();
		}

		private async void btnObservacao_Clicked(object sender, EventArgs e)
		{
			// The callback is marshalled to the main thread because AddObs updates labels.
			await Navigation.PushAsync(new PaginaObservacaoProduto(comanda,
				(o, a) => Device.BeginInvokeOnMainThread(() => { AddObs(o); })));

		}

		private async void btnCancelar_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopToRootAsync();
		}

		/// <summary>
		/// Signature of the callback that receives the cart and the id of the removed product.
		/// </summary>
		public delegate void Del(List<ProdutoModel> lista, int id);
	}
}

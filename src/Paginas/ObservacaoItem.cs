/*
 * Builds a grid of toggle buttons, one per note loaded for a product group, and tracks which notes
 * are chosen. CarregarLista first adds three 80-unit rows and one star-width column per configured
 * column count. It then places the items left to right and wraps to a new row when the column
 * counter reaches SessaoModel.Config.numeroColuna. A note starts chosen when its id is in the list
 * passed in. Each button carries its item as CommandParameter, so the shared click handler can
 * reach the item and call Adicionar, which flips the flag and recolours the button.
 */
using Sylatix.Cheff.Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Sylatix.Cheff.Paginas
{
    public class ObservacaoItem
    {
        #region Propriedade
        public ProdutoObservacaoModel observacao { get; set; }
        public Button button { get; set; }
        public bool adicionou { get; set; }
        #endregion

        #region Métodos
        public void Adicionar()
        {
            // Toggles, so a second click undoes the first.
            adicionou = !adicionou;
            button.BackgroundColor = Color.FromHex(adicionou ? App.MesaDisponivel : App.PrimaryLight);
        }
        #endregion

        #region Load
        public static List<ObservacaoItem> CarregarLista(ref Grid grid, GrupoProdutoModel grupo, List<ProdutoObservacaoModel> listaObservacao, EventHandler btnClicked)
        {
            List<ObservacaoItem> lista = new List<ObservacaoItem>();
            int linha = 0;
            int coluna = 0;
            CriarLinhaColuna(grid);

            foreach (var observacao in ProdutoObservacaoModel.Carregar(grupo))
            {
                // Matching is by id, not by reference.
                var adicionou = listaObservacao.Any(x => x.id == observacao.id);
                lista.Add(NovoItem(linha, coluna, grid, observacao, adicionou, btnClicked));
                coluna++;
                // With numeroColuna 3, notes land at (row 0, col 0), (0,1), (0,2), then (1,0).
                if (coluna >= SessaoModel.Config.numeroColuna)
                {
                    coluna = 0;
                    linha++;
                }
            }
            return lista;
        }

        private static void CriarLinhaColuna(Grid grid)
        {
            // Only three rows are defined here, whatever the number of notes.
            for (int i = 0, linha = 3; i < linha; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(80) });
            }
            for (int i = 0; i < SessaoModel.Config.numeroColuna; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }
        }

        private static ObservacaoItem NovoItem(int linha, int coluna, Grid grid, ProdutoObservacaoModel observacao, bool adicionou, EventHandler btnClicked)
        {
            var relative = new RelativeLayout { Margin = new Thickness(0), Padding = new Thickness(0) };
            var cor = Color.FromHex(adicionou ? App.MesaDisponivel : App.PrimaryLight);
            var btn = NovoBotao(observacao, cor);
            // The button spans the layout's full width at a fixed height of 80, matching the row
            // height.
            relative.Children.Add(
                btn,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return parent.Width; }),
                Constraint.Constant(80)
            );
            btn.Clicked += btnClicked;
            ObservacaoItem item = new ObservacaoItem
            {
                observacao = observacao,
                button = btn,
                adicionou = adicionou
            };
            // Links the button back to its item so a click can find which note to toggle.
            btn.CommandParameter = item;
            grid.Children.Add(relative, coluna, linha);
            Grid.SetRowSpan(relative, 1);
            return item;
        }

        private static Button NovoBotao(ProdutoObservacaoModel obs, Color cor)
        {
            var botao = new Button { Text = obs.descricao, TextColor = Color.White };
            botao.BackgroundColor = cor;
            // The font size is derived from the description's length.
            botao.FontSize = UtilComponentes.GetTamanhoFonte(obs.descricao.Length);
            botao.FontAttributes = FontAttributes.Bold;
            botao.Margin = new Thickness(0);
            return botao;
        }
        #endregion
    }
}

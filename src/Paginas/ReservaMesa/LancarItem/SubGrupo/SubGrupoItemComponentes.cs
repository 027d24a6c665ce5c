/*
 * Builds a one-row grid of tiles, one for each product sub-group of a given id.
 * CarregarListaSubGrupo loads the sub-groups, adds the row and column definitions, then creates
 * one tile per sub-group in consecutive columns. Each tile's button gets the caller's click
 * handler and carries a SubGrupoProdutoItem as its CommandParameter, so the handler can tell which
 * sub-group was tapped. The returned items pair each sub-group with its button.
 */
using Sylatix.Cheff.Modelos.SubGrupoProduto;
using System.Collections.ObjectModel;
using Sylatix.Cheff.Modelos;
using Xamarin.Forms;
using System;


namespace Sylatix.Cheff.Paginas.ReservaMesa.LancarItem.SubGrupo
{
    public class SubGrupoItemComponentes
    {
        public static ObservableCollection<SubGrupoProdutoItem> CarregarListaSubGrupo(int id_subgrupo, ref Grid grid, System.EventHandler btnClicked)
        {
            int contadorButton = 0;
            ObservableCollection<SubGrupoProdutoItem> retorno = new ObservableCollection<SubGrupoProdutoItem>();
            // Items are returned in the order SubGrupoProdutoInfraData.Carregar yields them.
            ObservableCollection<SubGrupoProdutoModel> listaModel = SubGrupoProdutoInfraData.Carregar(id_subgrupo);

            CriarColuna(grid, listaModel.Count);

            foreach (SubGrupoProdutoModel subgrupo in listaModel)
            {
                // The tile's column is its position in the list: with four sub-groups, the tiles
                // land in columns 0 to 3 of row 0.
                retorno.Add(NovoItemSub(contadorButton, grid, subgrupo, btnClicked));
                contadorButton++;
            }
            return retorno;
        }

        private static void CriarColuna(Grid grid, int totalColunas)
        {
            grid.RowSpacing = 3;

            // A single row 80 units high, the same height as each button.
            grid.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(80)
            });

            // The number of columns comes from SessaoModel.Config.numeroColuna.
            for (int contador = 0; contador < SessaoModel.Config.numeroColuna; contador++)
            {
                // Star widths split the grid width equally; with 4 columns, each gets a quarter.
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
            }
        }

        /// <summary>
        /// Builds the same tile as NovoItemSub at the given column of row 0.
        /// </summary>
        private static SubGrupoProdutoItem NovoItem(int coluna, Grid grid, SubGrupoProdutoModel subgrupo, System.EventHandler btnClicked)
        {
            RelativeLayout gridComp = new RelativeLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            Button bt = NovoBotao(subgrupo, Color.FromHex(App.PrimaryDark));
            Label lb = NovoLabel(subgrupo);
            // The frame wraps the label as a small badge and starts hidden.
            Frame fm = NovoFrame(lb);

            // The 23×20 frame sits at the tile's top-left corner. Children added later are drawn
            // above earlier ones, so the 100×80 button added next overlaps it.
            gridComp.Children.Add(view: fm,
                xConstraint: Constraint.RelativeToParent(parent => 0),
                yConstraint: Constraint.RelativeToParent(parent => 0),
                widthConstraint: Constraint.Constant(23),
                heightConstraint: Constraint.Constant(20));

            gridComp.Children.Add(view: bt,
                xConstraint: Constraint.RelativeToParent(parent => 0),
                yConstraint: Constraint.RelativeToParent(parent => 0),
                widthConstraint: Constraint.Constant(100),
                heightConstraint: Constraint.Constant(80));

            bt.Clicked += btnClicked;

            SubGrupoProdutoItem item = new SubGrupoProdutoItem()
            {
                subgrupo = subgrupo,
                button = bt
            };

            // A handler can read this back from the sender button's CommandParameter to get both
            // the sub-group and its button.
            bt.CommandParameter = item;

            grid.Children.Add(gridComp, coluna, 0);
            Grid.SetRowSpan(gridComp, 1);

            return item;
        }

        private static SubGrupoProdutoItem NovoItemSub(int coluna, Grid grid, SubGrupoProdutoModel subgrupo, System.EventHandler btnClicked)
        {
            RelativeLayout gridComp = new RelativeLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            Button bt = NovoBotao(subgrupo, Color.FromHex(App.PrimaryDark));
            Label lb = NovoLabel(subgrupo);
            Frame fm = NovoFrame(lb);

            // Same layout as in NovoItem: the hidden 23×20 badge at the origin, with the 100×80
            // button added after it and drawn above.
            gridComp.Children.Add(view: fm,
                xConstraint: Constraint.RelativeToParent(parent => 0),
                yConstraint: Constraint.RelativeToParent(parent => 0),
                widthConstraint: Constraint.Constant(23),
                heightConstraint: Constraint.Constant(20));

            gridComp.Children.Add(view: bt,
                xConstraint: Constraint.RelativeToParent(parent => 0),
                yConstraint: Constraint.RelativeToParent(parent => 0),
                widthConstraint: Constraint.Constant(100),
                heightConstraint: Constraint.Constant(80));

            // Every tile shares the one handler passed in by the caller.
            bt.Clicked += btnClicked;

            SubGrupoProdutoItem item = new SubGrupoProdutoItem()
            {
                subgrupo = subgrupo,
                button = bt
            };

            bt.CommandParameter = item;

            // Places the tile in row 0 at the given column.
            grid.Children.Add(gridComp, coluna, 0);
            Grid.SetRowSpan(gridComp, 1);

            return item;
        }

        private static Button NovoBotao(SubGrupoProdutoModel subgrupo, Color cor)
        {
            Button bt = new Button
            {
                Text = subgrupo.descricao,
                TextColor = Color.White,
                BackgroundColor = cor,
                FontSize = UtilComponentes.GetTamanhoFonte(subgrupo.descricao.Length),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0)
            };

            return bt;
        }

        private static Label NovoLabel(SubGrupoProdutoModel subgrupo)
        {
            // No text is set here; the label only shows through the frame, which starts hidden.
            Label lb = new Label
            {
                IsVisible = true,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            return lb;
        }

        private static Frame NovoFrame(Label lb)
        {
            var fm = new Frame
            {
                Padding = new Thickness(1, 2, 1, 2),
                Margin = new Thickness(0),
                CornerRadius = 8,
                BackgroundColor = Color.FromHex(App.MesaDisponivel),
                Content = lb,
                IsVisible = false
            };
            return fm;
        }
    }

    /// <summary>
    /// Pairs a sub-group with the button built for it, so a click handler can map the button back
    /// to its data.
    /// </summary>
    public class SubGrupoProdutoItem
    {
        public SubGrupoProdutoModel subgrupo { get; set; }
        public Button button { get; set; }
    }
}

/*
 * Builds a one-row strip of product-group buttons inside a Xamarin.Forms Grid. CarregarLista loads
 * the groups, adds the grid's row and columns, and then creates one cell per group, placing the
 * n-th group in column n of row 0. Each cell is a RelativeLayout holding a button that shows the
 * group's description, plus a small hidden frame with an empty label. The caller's click handler
 * is attached to every button. Each button's CommandParameter holds its GrupoProdutoItem, so the
 * handler can recover the group from the sender.
 */
using Sylatix.Cheff.Modelos;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace Sylatix.Cheff.Paginas
{
    /// <summary>
    /// Pairs a loaded group with the button built for it, and the same instance is stored as that
    /// button's CommandParameter.
    /// </summary>
    public class GrupoProdutoItem
    {
        public GrupoProdutoModel grupo { get; set; }
        public Button button { get; set; }

        /// <summary>
        /// Each call appends another row and another set of columns to the grid, so a second call
        /// on the same grid adds definitions instead of replacing them.
        /// </summary>
        public static ObservableCollection<GrupoProdutoItem> CarregarLista(
            ref Grid grid,
            System.EventHandler btnClicked
        )
        {
            int i = 0;
            var lista = new ObservableCollection<GrupoProdutoItem>();
            var grupos = GrupoProdutoModel.Carregar();
            //Criar colunas

            CriarColuna(grid, grupos.Count);

            // i starts at 0, so the first group goes to column 0, the second to column 1, and so
            // on, all in row 0.
            foreach (GrupoProdutoModel mGrupo in grupos)
            {
                lista.Add(
                    NovoItem(
                        i,
                        grid,
                        mGrupo,
                        //Quando o evento for acionado
                        btnClicked
                    )
                );

                i++;
            }

            return lista;
        }

        /// <summary>
        /// The column count comes from SessaoModel.Config.numeroColuna. For 4, the grid gets four
        /// equal star columns, each a quarter of the width.
        /// </summary>
        static void CriarColuna(
            Grid grid,
            int totalColunas
        )
        {
            // A single fixed 80-unit row, matching the 80-unit button height set in NovoItem.
            grid.RowDefinitions.Add(
                new RowDefinition()
                {
                    Height = new GridLength(80, GridUnitType.Absolute)
                }
            );

            grid.RowSpacing = 3;
            for (int j = 0; j < SessaoModel.Config.numeroColuna; j++)
            {
                grid.ColumnDefinitions.Add(
                    new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    }
                );
            }
        }
        /// <summary>
        /// Builds one cell with the button and frame both anchored at the layout's top-left. The
        /// button is 100 by 80 and the frame is 23 by 20.
        /// </summary>
        static GrupoProdutoItem NovoItem(int coluna, Grid grid, GrupoProdutoModel grupo, System.EventHandler btnClicked)
        {
            //Cria uma ItemGrade
            var content = new RelativeLayout()
            {
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0),
            };

            var label = NovoLabel(grupo);
            var frame = NovoFrame(label);
            var btn = NovoBotao(grupo, Color.FromHex(App.Primary));

            content.Children.Add(
                btn,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.Constant(100),
                Constraint.Constant(80)
            );

            // Added after the button, so the frame sits over the button's top-left corner. It
            // starts hidden, so it shows only once its IsVisible is changed.
            content.Children.Add(
                frame,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.Constant(23),
                Constraint.Constant(20)
            );

            btn.Clicked += btnClicked;

            var GrupoItem = new GrupoProdutoItem()
            {
                grupo = grupo,
                button = btn
            };
            // Lets the shared handler reach the group through the sender button's
            // CommandParameter.
            btn.CommandParameter = GrupoItem;

            // Places the cell in column coluna of row 0.
            grid.Children.Add(content, coluna, 0);
            Grid.SetRowSpan(content, 1);

            return GrupoItem;
        }

        /// <summary>
        /// Matches NovoItem except that the frame is added before the button, so the button is
        /// drawn over the frame and covers it.
        /// </summary>
        static GrupoProdutoItem NovoItemSub(
            int coluna,
            Grid grid,
            GrupoProdutoModel grupo,
            System.EventHandler btnClicked
        )
        {
            //Cria uma ItemGrade
            var content = new RelativeLayout()
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
            };

            var btn = NovoBotao(grupo, Color.FromHex(App.Primary));
            var label = NovoLabel(grupo);
            var frame = NovoFrame(label);

            content.Children.Add(
                frame,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.Constant(23),
                Constraint.Constant(20)
            );

            content.Children.Add(
                btn,
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.RelativeToParent((parent) => { return 0; }),
                Constraint.Constant(100),
                Constraint.Constant(80)
            );

            btn.Clicked += btnClicked;

            var GrupoItem = new GrupoProdutoItem()
            {
                grupo = grupo,
                button = btn
            };
            btn.CommandParameter = GrupoItem;

            grid.Children.Add(content, coluna, 0);
            Grid.SetRowSpan(content, 1);

            return GrupoItem;
        }

        /// <summary>
        /// grupo.descricao must be non-null because its Length is read.
        /// UtilComponentes.GetTamanhoFonte picks the font size from that length.
        /// </summary>
        static Button NovoBotao(GrupoProdutoModel grupo, Color cor)
        {
            var btn = new Button()
            {
                Text = grupo.descricao,
                TextColor = Color.White,
                BackgroundColor = cor,
                FontSize = UtilComponentes.GetTamanhoFonte(grupo.descricao.Length),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0),
            };

            return btn;
        }

        /// <summary>
        /// Only styling is set and no text is assigned, so the label is empty when created.
        /// </summary>
        static Label NovoLabel(GrupoProdutoModel grupo)
        {
            var lb = new Label()
            {
                IsVisible = true,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
            };

            return lb;
        }

        static Frame NovoFrame(Label lb)
        {
            // Starts hidden, with padding 1,2,1,2 and a background taken from the
            // App.MesaDisponivel hex colour.
            return new Frame()
            {
                Padding = new Thickness(1, 2, 1, 2),
                Margin = new Thickness(0),
                CornerRadius = 8,
                BackgroundColor = Color.FromHex(App.MesaDisponivel),
                Content = lb,
                IsVisible = false
            };
        }
    }
}

/*
 * Builds a grid of product buttons, each with a small quantity badge in its top-left corner, and
 * keeps the count on that badge in step with the product's purchased quantity. Each ProdutoItem
 * ties one product model to its button, badge frame and label. The loaders fetch products, swap in
 * the matching cart entry by id, and place one item per cell left to right, wrapping after
 * SessaoModel.Config.numeroColuna columns. Every button carries its ProdutoItem as
 * CommandParameter, so one shared click handler can tell which item was pressed and call
 * Adicionar, Remover or Limpar on it.
 */
using Sylatix.Cheff.Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;


namespace Sylatix.Cheff.Paginas
{
    public class ProdutoItem
    {
        /// <summary>
        /// The product, frame, button and label are set together by NovoItem, and every counting
        /// method writes to produto, frame and label, so an item built any other way must set these
        /// first.
        /// </summary>
        public ProdutoModel produto { get; set; }
        public Frame frame { get; set; }
        public Button button { get; set; }
        public Label label { get; set; }
        /// <summary>
        /// Local count shown on the badge; NovoItem starts it from produto.qtdComprada so both
        /// begin equal.
        /// </summary>
        public double quantidade { get; set; } = 0;


        /// <summary>
        /// Adds one unit to both counts and shows the badge on the first add; from zero, the badge
        /// appears with "1".
        /// </summary>
        public void Adicionar()
        {
            quantidade++;
            produto.qtdComprada += 1;
            if (!frame.IsVisible)
                frame.IsVisible = true;

            label.Text = quantidade.ToString();
        }

        public void Adicionar( double qtd )
        {
            quantidade += qtd;
            // As in Adicionar(), the product keeps the running total: after Adicionar(2) on an
            // item already at 3, both quantidade and qtdComprada are 5.
            produto.qtdComprada += qtd;
            if (!frame.IsVisible)
                frame.IsVisible = true;

            label.Text = quantidade.ToString();
        }

        public void Remover( double qtd )
        {
            quantidade -= qtd;
            // At zero or below, the badge is hidden and cleared and both counts reset, so
            // removing more than is held (3 minus 5) ends at a hidden badge and the next add
            // starts again from one.
            if (quantidade <= 0)
            {
                quantidade = 0;
                frame.IsVisible = false;
                produto.qtdComprada = 0;
                label.Text = "";
            }
            else
            {
                // The product keeps the remaining quantidade, as the badge shows.
                produto.qtdComprada = quantidade;
                if (!frame.IsVisible)
                    frame.IsVisible = true;
                label.Text = quantidade.ToString();
            }
        }

        /// <summary>
        /// Returns the item to the empty state that Remover reaches at zero: both counts at 0,
        /// badge hidden and its text cleared.
        /// </summary>
        public void Limpar()
        {
            quantidade = 0;
            produto.qtdComprada = 0;
            frame.IsVisible = false;
            label.Text = "";
        }

        /// <summary>
        /// Loads the products of the item's group and lays them out; a null grupoItem or grupo
        /// passes id 0 to the loader.
        /// </summary>
        public static List<ProdutoItem> CarregarLista( ref Grid grid, GrupoProdutoItem grupoItem, List<ProdutoModel> listaCarrinho, EventHandler btnClicked )
        {
            List<ProdutoItem> lista = new List<ProdutoItem>();

            int linha = 0;
            int coluna = 0;

            CriarLinhaColuna( grid );

            foreach (var prod in ProdutoModel.CarregarPorGrupo( grupoItem?.grupo?.id ?? 0))
            {
                ProdutoModel p = prod;
                // A product already in the cart is replaced by the cart's own instance, and its
                // qtdComprada becomes the number of cart entries with that id, so three entries
                // for id 7 give a badge of 3.
                if (listaCarrinho.Any(x => x.id == prod.id))
                {
                    p = listaCarrinho.FirstOrDefault(x => x.id == prod.id);
                    p.qtdComprada = listaCarrinho.Count(x => x.id == prod.id);
                }
                lista.Add( NovoItem( linha, coluna, grid, p, btnClicked));
                // Placement trace with numeroColuna 3: products go to (row 0, col 0), (0,1),
                // (0,2), then the fourth wraps to (1,0).
                coluna++;
                if (coluna == SessaoModel.Config.numeroColuna)
                {
                    coluna = 0;
                    linha++;
                }
            }
            return lista;
        }

        /// <summary>
        /// Same layout as CarregarLista, but the products come from the ProdutoItem list passed in
        /// rather than from a group lookup, and a fresh set of items is built and returned.
        /// </summary>
        public static List<ProdutoItem> CarregarLista2( ref Grid grid, ref List<ProdutoItem> lista, GrupoProdutoItem grupoItem, List<ProdutoModel> listaCarrinho, EventHandler btnClicked )
        {
            List<ProdutoItem> novaLista = new List<ProdutoItem>();

            int linha = 0;
            int coluna = 0;

            CriarLinhaColuna( grid );

            foreach (var prod in ProdutoModel.CarregarProdutos( lista ))
            {
                ProdutoModel p = prod;
                if (listaCarrinho.Any( x => x.id == prod.id ))
                {
                    p = listaCarrinho.FirstOrDefault( x => x.id == prod.id );
                    p.qtdComprada = listaCarrinho.Count( x => x.id == prod.id );
                }
                
                novaLista.Add( NovoItem( linha, coluna, grid, p, btnClicked ) );
                coluna++;
                if (coluna >= SessaoModel.Config.numeroColuna)
                {
                    coluna = 0;
                    linha++;
                }
            }
            return novaLista;
        }

        /// <summary>
        /// Keeps only the items whose product has the given idSubGrupo, then rebuilds buttons for
        /// just those, using the same cart merge and wrapping as the other loaders.
        /// </summary>
        public static List<ProdutoItem> CarregarListaSubGrupo( int id_subgrupo, ref Grid grid, ref List<ProdutoItem> lista, GrupoProdutoItem grupoItem, List<ProdutoModel> listaCarrinho, EventHandler btnClicked )
        {
            List<ProdutoItem> novaListaSub = new List<ProdutoItem>();
            novaListaSub = lista.Where( x => x.produto.idSubGrupo == id_subgrupo ).ToList();

            List<ProdutoItem> lista2 = new List<ProdutoItem>();
            int linha = 0;
            int coluna = 0;

            CriarLinhaColuna( grid );
            
            foreach (var prod in ProdutoModel.CarregarProdutos( novaListaSub ))
            {
                ProdutoModel p = prod;
                if (listaCarrinho.Any( x => x.id == prod.id ))
                {
                    p = listaCarrinho.FirstOrDefault( x => x.id == prod.id );
                    p.qtdComprada = listaCarrinho.Count( x => x.id == prod.id );
                }
                lista2.Add( NovoItem( linha, coluna, grid, p, btnClicked ) );
                coluna++;
                if (coluna >= SessaoModel.Config.numeroColuna)
                {
                    coluna = 0;
                    linha++;
                }
            }
            return lista2;
        }

        /// <summary>
        /// Sets up the cells the loaders fill: seven rows, each 80 units high to match the button
        /// height, and one column per configured column.
        /// </summary>
        private static void CriarLinhaColuna( Grid grid )
        {
            int qtdLinhas = 7;
            for (int x = 0; x < qtdLinhas; x++)
            {
                grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 80 ) } );
            }

            // Adicionar colunas
            int qtdColunas = SessaoModel.Config.numeroColuna;
            for (int x = 0; x < qtdColunas; x++)
            {
                // Star width splits the grid's width evenly, so with three columns each cell gets
                // one third.
                grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            }
        }

        /// <summary>
        /// Builds one cell: a RelativeLayout holding the badge frame and the product button,
        /// registers the click handler, and places the layout at the given row and column.
        /// </summary>
        static ProdutoItem NovoItem( int linha, int coluna, Grid grid, ProdutoModel prod, EventHandler btnClicked )
        {
            RelativeLayout relative = new RelativeLayout { Margin = new Thickness( 0 ), Padding = new Thickness( 0 ) };
            Button novoBotao = NovoBotao( prod, Color.FromHex( App.PrimaryLight ) );
            Label lb = NovoLabel( prod );

            Frame quant = NovoFrame( lb );

            // The badge is pinned at the layout's origin with a fixed 23 by 20 size.
            relative.Children.Add( quant, Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.Constant( 23 ), Constraint.Constant( 20 ) );
            // The button spans the layout's full width, read from relative.Width when the
            // constraint is evaluated, at a fixed height of 80.
            relative.Children.Add( novoBotao, Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.RelativeToParent( ( parent ) => relative.Width ), Constraint.Constant( 80 ) );
            novoBotao.Clicked += btnClicked;

            var row = new ProdutoItem()
            {
                produto = prod,
                quantidade = prod.qtdComprada,
                button = novoBotao,
                frame = quant,
                label = lb
            };

            // The badge shows only when the product already has a purchased quantity, as with cart
            // items.
            quant.IsVisible = prod.qtdComprada > 0;
            // Lets the shared click handler get this ProdutoItem back from the sender's
            // CommandParameter.
            novoBotao.CommandParameter = row;

            grid.Children.Add( relative, coluna, linha );
            Grid.SetRowSpan( relative, 1 );

            return row;
        }

        static ProdutoItem NovoItem( int linha, int coluna, Grid grid, ProdutoModel prod,
            EventHandler btnClicked, EventHandler btnLongClicked )
        {
            RelativeLayout relative = new RelativeLayout { Margin = new Thickness( 0 ), Padding = new Thickness( 0 ) };
            Button novoBotao = NovoBotao( prod, Color.FromHex( App.PrimaryLight ) );
            Label lb = NovoLabel( prod );

            Frame quant = NovoFrame( lb );

            relative.Children.Add( quant, Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.Constant( 23 ), Constraint.Constant( 20 ) );
            relative.Children.Add( novoBotao, Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.RelativeToParent( ( parent ) => 0 ), Constraint.RelativeToParent( ( parent ) => relative.Width ), Constraint.Constant( 80 ) );
            novoBotao.Clicked += btnClicked;

            var row = new ProdutoItem()
            {
                produto = prod,
                quantidade = prod.qtdComprada,
                button = novoBotao,
                frame = quant,
                label = lb
            };

            quant.IsVisible = prod.qtdComprada > 0;
            novoBotao.CommandParameter = row;

            grid.Children.Add( relative, coluna, linha );
            Grid.SetRowSpan( relative, 1 );

            return row;
        }

        /// <summary>
        /// Makes the product button with white bold text on the given color; the font size is
        /// chosen from the length of the description.
        /// </summary>
        static Button NovoBotao( ProdutoModel prod, Color cor )
        {
            Button novoBotao = new Button();
            novoBotao.Opacity = 3;
            novoBotao.Text = prod.descricao;
            novoBotao.TextColor = Color.White;
            novoBotao.BackgroundColor = cor;
            novoBotao.FontSize = UtilComponentes.GetTamanhoFonte( prod.descricao.Length );
            novoBotao.FontAttributes = FontAttributes.Bold;
            novoBotao.Margin = new Thickness( 0 );
            return novoBotao;
        }

        /// <summary>
        /// Badge label, centered both ways, starting at the product's qtdComprada.
        /// </summary>
        static Label NovoLabel( ProdutoModel prod )
        {
            var novoLabel = new Label
            {
                Text = prod.qtdComprada.ToString(),
                TextColor = Color.White,
                FontSize = 16
            };
            novoLabel.Margin = 0;
            novoLabel.VerticalTextAlignment = TextAlignment.Center;
            novoLabel.HorizontalTextAlignment = TextAlignment.Center;
            novoLabel.FontAttributes = FontAttributes.Bold;

            return novoLabel;
        }

        /// <summary>
        /// Badge frame around the label, with rounded corners, a thin side padding and its
        /// background taken from App.MesaDisponivel.
        /// </summary>
        static Frame NovoFrame( Label lb )
        {
            var quant = new Frame
            {
                Padding = new Thickness( 1, 0, 1, 0 ),
                Margin = new Thickness( -1, -1, -1, -1 ),
                CornerRadius = 5,
                BackgroundColor = Color.FromHex( App.MesaDisponivel ),
                Content = lb
            };

            return quant;
        }
    }
}

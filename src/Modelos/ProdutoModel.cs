/*
 * Models one product as it is picked for an order: database fields, a quantity, a derived total
 * and display text, and a list of observations. The static database loaders query Postgres through
 * the shared static Postgres helper, always in the order open connection, set command, add
 * parameter, execute reader, read, and close in finally; errors are passed to Excecoes.Mostrar
 * rather than rethrown. The single-product lookups return through ref parameters and a tem_produto
 * flag instead of an object. Igual and IgualObservacao decide whether two picks match, and Clone
 * makes a shallow copy that shares the observation list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;
using Sylatix.Cheff.Paginas;


namespace Sylatix.Cheff.Modelos
{
    public class ProdutoModel : System.ICloneable
    {
        /// <summary>
        /// Starts as an empty list so detalheObs, GetDetalheObs and IgualObservacao can read Count
        /// without a null check; a clone holds the same list object as its source.
        /// </summary>
        public List<ProdutoObservacaoModel> listaObservacoes = new List<ProdutoObservacaoModel>();
        /// <summary>
        /// Loads the products on sale in one group, in the app's search order. A database or parse
        /// error is shown through Excecoes.Mostrar and the rows read so far are returned.
        /// </summary>
        public static ObservableCollection<ProdutoModel> CarregarPorGrupo(int idGrupoSelecionado)
        {
            ObservableCollection<ProdutoModel> listaProdutost = new ObservableCollection<ProdutoModel>();
            try
            {
                string sql = @"SELECT
	                            produto.id_produto,
	                            produto.descricao,
	                            produto.valor_venda,
	                            produto.id_subgrupo,
	                            coalesce(produto_grupo.endereco_impressora, '')             AS endereco_impressora,
	                            coalesce(produto_grupo.endereco_impressora_secundaria, '')  AS endereco_impressora_secundaria,
                            produto_grupo.* 
                            FROM 
	                            produto 
                            LEFT JOIN produto_grupo ON 
	                            produto_grupo.id_produto_grupo = produto.id_grupo 
                            WHERE 
	                            produto.vende_produto = true 
	                            AND 
                                produto.id_grupo = @id 
                                AND 
                                produto.status = 't' 
                            ORDER BY 
	                            produto.posicao_pesquisa_app, produto.descricao, produto.id_produto";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                // The group id is bound as the @id parameter after the command is set and before
                // the reader runs, the order every query in this class follows.
                Postgres.AdicionarParametro("id", idGrupoSelecionado);
                Postgres.ExecutarLeitura();
                while (Postgres.Leitor.Read())
                {
                    // Only the listed fields are filled; qtdComprada starts at 0 and the
                    // observation list empty. An id_subgrupo with no text becomes 0, and the
                    // printer columns are coalesced to '' in the SQL, so a product whose group is
                    // missing from the LEFT JOIN still gets empty addresses rather than a failure.
                    listaProdutost.Add(new ProdutoModel
                    {
                        id = int.Parse(Postgres.Leitor["id_produto"].ToString()),
                        idGrupo = idGrupoSelecionado,
                        idSubGrupo = Postgres.Leitor["id_subgrupo"].ToString() == "" ? 0 : int.Parse(Postgres.Leitor["id_subgrupo"].ToString()),
                        descricao = Postgres.Leitor["descricao"].ToString(),
                        valorUnitario = decimal.Parse(Postgres.Leitor["valor_venda"].ToString()),
                        enderecoImpressora =  Postgres.Leitor["endereco_impressora"].ToString(),
                        enderecoImpressoraSecundaria = Postgres.Leitor["endereco_impressora_secundaria"].ToString()
                    });
                }
            }
            catch (Exception erro)
            {
                Excecoes.Mostrar(erro);
            }
            finally
            {
                // The connection is closed on every path, including after an error shown above.
                Postgres.FecharConexao();
            }

            return listaProdutost;
        }


        /// <summary>
        /// Builds fresh models from each ProdutoItem's product, copying ids, description, price and
        /// printer addresses only; quantity, observations, naoSomaTaxaServico and the hour fields
        /// start at their defaults, and an empty input list gives an empty collection.
        /// </summary>
        public static ObservableCollection<ProdutoModel> CarregarProdutos(List<ProdutoItem> lista)
        {
            ObservableCollection<ProdutoModel> listaProdutos = new ObservableCollection<ProdutoModel>();
            foreach (ProdutoItem item in lista)
            {
                listaProdutos.Add(new ProdutoModel
                {
                    id = item.produto.id,
                    idGrupo = item.produto.idGrupo,
                    idSubGrupo = item.produto.idSubGrupo,
                    descricao = item.produto.descricao,
                    valorUnitario = item.produto.valorUnitario,
                    enderecoImpressora = item.produto.enderecoImpressora,
                    enderecoImpressoraSecundaria = item.produto.enderecoImpressoraSecundaria
                });
            }
            return listaProdutos;
        }

        public int id { get; set; }
        public int idGrupo { get; set; }
        public int idSubGrupo { get; set; }
        public bool naoSomaTaxaServico { get; set; }
        public string hora_inicial { get; set; }
        public string hora_final { get; set; }
        public string descricao { get; set; }
        public decimal valorUnitario { get; set; }
        public double qtdComprada { get; set; }
        public string enderecoImpressora { get; set; }
        public string enderecoImpressoraSecundaria { get; set; }
        public decimal total { get
            {
               // The double quantity is turned into a decimal through its text form and multiplied
               // by the unit price: qtdComprada 2.5 and valorUnitario 10.00 give 25.00.
               return decimal.Parse(qtdComprada.ToString()) * valorUnitario;
            } }
        public string detalhe {
            get {
                // The n format shows two decimals with the current culture's separators; with a
                // dot as decimal separator, quantity 2 at 10 gives "2 X R$ 10.00 = R$20.00".
                return string.Format("{0} X R$ {1:n} = R${2:n}", qtdComprada, valorUnitario, total);
            }
        }

        public string detalheObs
        {
            get
            {
                // Products without observations show the plain detalhe text.
                if(listaObservacoes.Count > 0)
                {
                    return GetDetalheObs();
                }
                else
                {
                    return detalhe;
                }
            }
        }
        private string GetDetalheObs()
        {
            // Aggregate starts from an empty string and puts a space before every description, so
            // observations "A" and "B" produce detalhe + " | COM  A B", with two spaces after COM.
            return detalhe + " | COM " + listaObservacoes.Select(x => x.descricao)
                .Aggregate("", (a, b) => { return a + " " + b; });                  
        }

        /// <summary>
        /// Static, so one value is shared by every ProdutoModel rather than held per product.
        /// </summary>
        public static bool telaLancarProdutosAtiva { get; set; }


        public void LimparObservacao()
        {
            // Assigns a new list instead of clearing the old one, so a clone that shared the
            // previous list keeps its observations.
            listaObservacoes = new List<ProdutoObservacaoModel>();
        }

        /// <summary>
        /// Two picks match when id, group, description, unit price and the observation ids in order
        /// all agree; quantity, subgroup and printer addresses are not compared. p must not be
        /// null, since its fields are read directly.
        /// </summary>
        public bool Igual(ProdutoModel p)
        {
            //checagem nivel 1
            if(this.id != p.id || this.idGrupo != p.idGrupo)
            {
                return false;
            }

            //checagem nivel 2
            if(this.descricao != p.descricao || this.valorUnitario != p.valorUnitario)
            {
                return false;
            }

            //checagem nivel 3
            if(!this.IgualObservacao(p.listaObservacoes))
            {
                return false;
            }

            return true;
        }


        public bool IgualObservacao(List<ProdutoObservacaoModel> lista)
        {
            // A length mismatch returns before the loop, so the indexing below never runs past
            // either list.
            if(this.listaObservacoes.Count != lista.Count)
            {
                return false;
            }
            else
            {
                for(int i=0; i < lista.Count; i++)
                {
                    // Comparison is by position, so the same observations in another order count
                    // as different: ids [1, 2] against [2, 1] fail at index 0.
                    if(lista[i].id != this.listaObservacoes[i].id)
                    {
                        return false;
                    }
                }  
            }

            return true;
        }

        public object Clone()
        {
            // MemberwiseClone copies fields shallowly: value and string fields are independent,
            // but listaObservacoes is the same list object, so an observation added to the copy
            // also appears on the original until LimparObservacao gives one of them a new list.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Confirmação de Produto por descrição.
        /// </summary>
        /// <param name="descricao"></param>
        public static List<ProdutoModel> CarregaProdutoPorDescricao(string descricao)
        {
            List<ProdutoModel> listaProdutos = new List<ProdutoModel>();

            // Wrapping the text in % makes LIKE match it anywhere in the description; PostgreSQL's
            // LIKE is case-sensitive, so "pizza" becomes "%pizza%" and matches "mini pizza" but
            // not "Pizza".
            descricao = "%" + descricao + "%";
            try
            {
                String sql = @"SELECT id_produto, descricao, valor_venda, id_grupo
                            FROM produto 
                            WHERE
	                           descricao LIKE @descricao  
                            AND status = 't'";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("descricao", descricao);
                Postgres.ExecutarLeitura();

                // Only id and descricao are filled, so valorUnitario and idGrupo stay 0; with no
                // ORDER BY the row order is whatever the database returns.
                while (Postgres.Leitor.Read())
                {
                    listaProdutos.Add(new ProdutoModel
                    {
                        id = int.Parse(Postgres.Leitor["id_produto"].ToString()),
                        descricao = Postgres.Leitor["descricao"].ToString()
                    });
                }

            }
            catch (Exception erro)
            {
                Excecoes.Mostrar(erro);
            }
            finally
            {
                Postgres.FecharConexao();
            }

            return listaProdutos;
        }
        /// <summary>
        /// Confirmação de Produto por Código em branco 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="valor"></param>
        /// <param name="prod"></param>
        public static void CarregaProdutoPorId(ref int id, ref double valor, ref string prod, ref int id_grupo, ref bool tem_produto)
        {
            // id is both the key searched for and, on a match, the id read back; valor, prod,
            // id_grupo and tem_produto are outputs.
            try
            {
                String sql = @"SELECT id_produto, descricao, valor_venda, id_grupo
                            FROM produto 
                            WHERE
	                           id_produto = @id 
                            AND status = 't'";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("id", id);
                Postgres.ExecutarLeitura();


                //checa se o resultado e' 1 resultado
                if (Postgres.Leitor.Read())
                {
                    // id_grupo is reset first so a product with a NULL group reports 0 instead of
                    // the caller's old value.
                    id_grupo = 0;
                    tem_produto = true;
                    id = int.Parse(Postgres.Leitor["id_produto"].ToString());
                    valor = double.Parse(Postgres.Leitor["valor_venda"].ToString());
                    prod = Postgres.Leitor["descricao"].ToString();

                    if (Postgres.Leitor["id_grupo"] != DBNull.Value)
                    {
                        id_grupo = int.Parse(Postgres.Leitor["id_grupo"].ToString());
                    }

                }
                else
                {
                    // On no match only tem_produto and prod change; id, valor and id_grupo keep
                    // the caller's values. After an exception tem_produto is false as well.
                    tem_produto = false;
                    prod = "Nenhum produto encontrado!";
                }
            }
            catch (Exception erro)
            {
                // A failed lookup reports no product, whatever the outputs held before.
                tem_produto = false;
                Excecoes.Mostrar(erro);
            }
            finally
            {
                Postgres.FecharConexao();
            }
        }
        /// <summary>
        /// Confirmação de Produto por código do fornecedor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="valor"></param>
        /// <param name="prod"></param>
        public static void CarregaProdutoPorReferencia(ref int id, ref double valor, ref string prod, ref int id_grupo, ref bool tem_produto)
        {
            // Works like the id lookup but matches codigo_fornecedor, and on a match overwrites id
            // with the product's own id_produto, so the caller's reference number is replaced.
            try
            {
                String sql = @"SELECT id_produto, descricao, valor_venda, id_grupo
                            FROM produto 
                            WHERE
	                           codigo_fornecedor = @id 
                            AND status = 't'";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                // The reference is sent as the int's decimal text, so 42 is compared as "42".
                Postgres.AdicionarParametro("id",id.ToString());
                Postgres.ExecutarLeitura();


                //checa se o resultado e' 1 resultado
                if (Postgres.Leitor.Read())
                {
                    id_grupo = 0;
                    tem_produto = true;
                    id = int.Parse(Postgres.Leitor["id_produto"].ToString());
                    valor = double.Parse(Postgres.Leitor["valor_venda"].ToString());
                    prod = Postgres.Leitor["descricao"].ToString();

                    if (Postgres.Leitor["id_grupo"] != DBNull.Value)
                    {
                        id_grupo = int.Parse(Postgres.Leitor["id_grupo"].ToString());
                    }

                }
                else
                {
                    tem_produto = false;
                    prod = "Nenhum produto encontrado!";
                }
            }
            catch (Exception erro)
            {
                tem_produto = false;
                Excecoes.Mostrar(erro);
            }
            finally
            {
                Postgres.FecharConexao();
            }
        }

        /// <summary>
        /// Confirmação de Produto por Código em branco com impressoras
        /// </summary>
        /// <param name="id"></param>
        /// <param name="valor"></param>
        /// <param name="prod"></param>
        public static void CarregaProdutoPorId(ref int id, ref double valor, ref string prod, ref int id_grupo, ref bool tem_produto, ref string enderecoImpressora, ref string enderecoImpressoraSecundaria)
        {
            // The INNER JOIN drops products whose group row is missing, so such a product reports
            // tem_produto false here although the shorter overload finds it.
            try
            {
                String sql = @"SELECT id_produto, p.descricao, valor_venda, id_grupo, g.endereco_impressora, g.endereco_impressora_secundaria
                            FROM produto p
                            INNER JOIN produto_grupo g ON
                            g.id_produto_grupo = p.id_grupo
                            WHERE
	                           id_produto = @id
                            AND p.status = 't'";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("id", id);
                Postgres.ExecutarLeitura();

                //checa se o resultado e' 1 resultado
                if (Postgres.Leitor.Read())
                {
                    id_grupo = 0;
                    tem_produto = true;
                    id = int.Parse(Postgres.Leitor["id_produto"].ToString());
                    valor = double.Parse(Postgres.Leitor["valor_venda"].ToString());
                    prod = Postgres.Leitor["descricao"].ToString();
                    // A NULL address reads as an empty string; when no row matches, both address
                    // outputs keep the caller's values.
                    enderecoImpressora = Postgres.Leitor["endereco_impressora"].ToString();
                    enderecoImpressoraSecundaria = Postgres.Leitor["endereco_impressora_secundaria"].ToString();


                    if (Postgres.Leitor["id_grupo"] != DBNull.Value)
                    {
                        id_grupo = int.Parse(Postgres.Leitor["id_grupo"].ToString());
                    }

                }
                else
                {
                    tem_produto = false;
                    prod = "Nenhum produto encontrado!";
                }
            }
            catch (Exception erro)
            {
                // Any parse or database error leaves tem_produto false; outputs assigned before
                // the failure keep their new values.
                tem_produto = false;
                Excecoes.Mostrar(erro);
            }
            finally
            {
                Postgres.FecharConexao();
            }
        }
    }
}

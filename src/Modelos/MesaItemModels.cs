/*
 * Models the items ordered on a tab (comanda) and the observation options of a product group, and
 * moves them between these objects and the database through the static Postgres helper. Every
 * database method drives that shared helper in the same order: open the connection, set the SQL
 * with ExecutarComando, add parameters, execute, then close in finally. An item is usually built
 * from a product with ParaMesaItem, saved with Cadastrar (which also writes an audit row) and
 * later read back with CarregarExtrato, which returns only unpaid items. Most methods show errors
 * through Excecoes.Mostrar and return normally, while Cadastrar rethrows and GravarAuditoria only
 * writes to the console.
 */
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sylatix.Cheff.Modelos
{
    public class MesaItemModel
    {
        public int id { get; set; }
        public int idComanda { get; set; }
        public int idProduto { get; set; }
        public ProdutoModel produto { get; set; }
        /// <summary>
        /// Filled from the funcionario column by CarregarExtrato; Cadastrar ignores it and stores
        /// SessaoModel.Usuario.id instead.
        /// </summary>
        public int idFuncionario { get; set; }
        public string descricao { get; set; }
        public decimal valorUnitario { get; set; }
        public double quantidade { get; set; }
        /// <summary>
        /// Filled by CarregarExtrato; Cadastrar ignores data and hora and stores the current date
        /// and time.
        /// </summary>
        public DateTime data { get; set; }
        public TimeSpan hora { get; set; }
        public string observacao { get; set; }
        public string status { get; set; }
        public bool mesaPaga { get; set; }
        public bool impresso { get; set; }
        public DateTime dataCancela { get; set; }
        public TimeSpan horaCancela { get; set; }
        public string motivoCancela { get; set; }
        /// <summary>
        /// Set to 0 by CarregarExtrato when the product or its group is missing, since both joins
        /// are LEFT JOINs.
        /// </summary>
        public int id_grupo { get; set; }
        /// <summary>
        /// False unless the item's product group has nao_soma_na_taxa_servico set; a missing group
        /// also gives false.
        /// </summary>
        public bool naoSomaTaxaServico { get; set; }
        public decimal total
        {
            get
            {
                // The double quantity goes through Convert.ToDecimal before multiplying, e.g.
                // quantidade 2.5 and valorUnitario 10.00 give 25.00; the same value is stored as
                // valor_total by Cadastrar.
                return Convert.ToDecimal(quantidade) * valorUnitario;
            }
        }

        public string detalhe
        {
            get
            {
                // The n format follows the current culture, with group separators and two
                // decimals, so 3 units at 4.5 read "3 X R$ 4.50 = R$13.50" under a culture that
                // uses a point for decimals.
                return string.Format("{0} X R$ {1:n} = R${2:n}", quantidade, valorUnitario, total);
            }
        }

        public string detalheObs
        {
            get
            {
                // Only an exact empty string skips the suffix; a null observacao is not equal to
                // string.Empty, so it yields the detail followed by " | COM " and nothing after
                // it.
                if (observacao != string.Empty)
                    return GetDetalheObs();

                return detalhe;
            }
        }

        private string GetDetalheObs()
        {
            // Observations built by ParaMesaItem start with a space, so "sem sal" shows as "... |
            // COM  sem sal".
            return detalhe + " | COM " + observacao;
        }

        public bool IsRecebido { get => StatusMesaItem.IsRecebido(status); }
        public bool IsProducao { get => StatusMesaItem.IsProducao(status); }
        public bool IsCancelado { get => StatusMesaItem.IsCancelado(status); }

        /// <summary>
        /// The item is always stored unpaid, unprinted and with taxa_servico 0, whatever the
        /// object's own fields hold.
        /// </summary>
        public void Cadastrar(string data, string hora, int id_funcionario, string funcionario, string tela,
                                string acao, string computador)
        {
            string sql = @"INSERT INTO comanda_item (
                                        id_comanda,
                                        id_produto,
                                        descricao_produto,
                                        valor_unitario,
                                        quantidade,
                                        valor_total,
                                        data,
                                        hora,
                                        funcionario,
                                        comanda_paga,
                                        impresso,
                                        taxa_servico,
                                        obs  )
                                VALUES (
                                        @id_comanda,
                                        @id_produto,
                                        @descricao_produto,
                                        @valor_unitario,
                                        @quantidade,
                                        @valor_total,
                                        @data,
                                        @hora,
                                        @funcionario,
                                        @comanda_paga,
                                        @impresso,
                                        @taxa_servico,
                                        @obs  )";

            try
            {

                DateTime temp = Convert.ToDateTime(DateTime.Now.TimeOfDay.ToString().Substring(0, 8));

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("@id_comanda", idComanda);
                Postgres.AdicionarParametro("@id_produto", idProduto);
                Postgres.AdicionarParametro("@descricao_produto", descricao);
                Postgres.AdicionarParametro("@valor_unitario", valorUnitario);
                Postgres.AdicionarParametro("@quantidade", quantidade);
                Postgres.AdicionarParametro("@valor_total", total);
                Postgres.AdicionarParametro("@data", DateTime.Now.Date);
                // TimeOfDay.ToString() starts with "hh:mm:ss", so the first 8 characters keep
                // whole seconds only, e.g. 14:05:09.1234567 becomes 14:05:09; Convert.ToDateTime
                // then puts that time on today's date.
                Postgres.AdicionarParametro("@hora", Convert.ToDateTime(DateTime.Now.TimeOfDay.ToString().Substring(0, 8)));
                Postgres.AdicionarParametro("@funcionario", SessaoModel.Usuario.id);
                Postgres.AdicionarParametro("@obs", observacao);
                Postgres.AdicionarParametro("@comanda_paga", false);
                Postgres.AdicionarParametro("@impresso", false);
                Postgres.AdicionarParametro("@taxa_servico", 0);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception ex)
            {
                // The error is shown and then rethrown, so the caller still sees the failure and
                // no audit row is written.
                Excecoes.Mostrar(ex);
                throw;
            }
            finally
            {
                Postgres.FecharConexao();
            }

            // Appended to acao, so the audit action reads the caller's text followed by the tab,
            // product, quantity, unit value and total.
            var cADICIONADOITEMNACOMANDA = " ADICIONADO ITEM NA COMANDA: " + idComanda + " ID_PRODUTO:" + idProduto + " PRODUTO: " + descricao + " QTD: " + quantidade + " VALOR: " + valorUnitario + " TOTAL: " + total;

            // The audit entry is written after the insert's finally block, and only when the
            // insert succeeded; a failed insert is shown and passed on to the caller.
            GravarAuditoria(data, hora, id_funcionario, funcionario, tela, acao+ cADICIONADOITEMNACOMANDA , computador);


        }

        /// <summary>
        /// Parses data as day/month/year, as every caller builds it, and hora with
        /// Convert.ToDateTime under the current culture.
        /// </summary>
        public void GravarAuditoria(string data, string hora, int id_funcionario, string funcionario, string tela,
                                       string acao, string computador)
        {
            try
            {
                string sql = @"INSERT INTO auditoria(
                                        data, hora, id_funcionario, funcionario, tela, acao, computador)
                                        VALUES (@data, @hora, @id_funcionario, @funcionario, @tela, @acao, @computador)";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                // A single-digit or two-digit day and month are both accepted by "d/M/yyyy", but a
                // string in another order or with another separator throws and falls to the catch.
                Postgres.AdicionarParametro("@data", DateTime.ParseExact(data, "d/M/yyyy", CultureInfo.InvariantCulture));
                Postgres.AdicionarParametro("@hora", Convert.ToDateTime(hora));
                Postgres.AdicionarParametro("@id_funcionario", id_funcionario);
                Postgres.AdicionarParametro("@funcionario", funcionario);
                Postgres.AdicionarParametro("@tela", tela);
                Postgres.AdicionarParametro("@acao", acao);
                Postgres.AdicionarParametro("@computador", computador);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception ex)
            {
                // Errors here are only written to the console and swallowed; the return still runs
                // the finally block, so the connection is closed either way.
                Console.Write(ex.ToString());
                return;
            }
            finally
            {
                Postgres.FecharConexao();
            }
        }

        /// <summary>
        /// Despite its name, this deletes the row that matches the item id, tab and product all at
        /// once; if any of the three differs from the stored row, nothing is removed and no error
        /// is raised.
        /// </summary>
        public void Atualizar()
        {
            string sql = @"DELETE FROM comanda_item 
                            WHERE id_comanda_item = @id_comanda_item 
                              AND id_comanda = @id_comanda 
                              AND id_produto = @id_produto";

            try
            {
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("@id_comanda_item", this.id);
                Postgres.AdicionarParametro("@id_produto", this.idProduto);
                Postgres.AdicionarParametro("@id_comanda", this.idComanda);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed, so a caller such as Remover cannot tell whether
                // the delete happened.
                Excecoes.Mostrar(ex);
            }
            finally
            {
                Postgres.FecharConexao();
            }
        }

        /// <summary>
        /// The cancel date, time, status and print flag are set only on this object; Atualizar's
        /// SQL does not write them and deletes the row instead.
        /// </summary>
        public void Remover()
        {
            this.dataCancela = DateTime.Now;
            this.horaCancela = DateTime.Now.TimeOfDay;
            this.status = StatusMesaItem.Cancelado;
            this.impresso = false;
            Atualizar();
        }
        
        public static List<MesaItemModel> CarregarExtrato(MesaModel mesa)
        {
            // Passes only the tab id on; nothing else from the MesaModel is used.
            return CarregarExtrato(mesa.id);
        }

        public static string CarregarObservacao(MesaModel mesa)
        {
            return CarregarObs(mesa.id);
        }

        /// <summary>
        /// Items come back without produto, status, mesaPaga, impresso or the cancel fields, so
        /// these keep their defaults; IsRecebido, IsProducao and IsCancelado see a null status.
        /// </summary>
        public static List<MesaItemModel> CarregarExtrato(int idComanda)
        {
            var retorno = new List<MesaItemModel>();
            var comandaItemModel = new MesaItemModel();

            try
            {
                string sql = @"SELECT
                                id_comanda_item,
                                id_comanda,
                                funcionario,
                                comanda_item.id_produto,
                                descricao_produto,
                                valor_unitario,
                                quantidade,
                                data,
                                hora,
                                obs,
                                pg.id_produto_grupo,
                                pg.nao_soma_na_taxa_servico
                            FROM
                                comanda_item
                            LEFT JOIN produto ON
				                produto.id_produto = comanda_item.id_produto
                            LEFT JOIN produto_grupo pg ON
				                produto.id_grupo = pg.id_produto_grupo
                            WHERE
                                id_comanda    = @id_comanda
                            AND
                                comanda_paga = false";

                // The shared connection is closed before it is opened, so the read starts from a
                // closed connection whatever an earlier call left behind.
                Postgres.FecharConexao();
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("@id_comanda", idComanda);
                Postgres.ExecutarLeitura();

                // A row that fails to parse raises an exception that ends the loop, and the list
                // returned holds only the rows read before it.
                while (Postgres.Leitor.Read())
                {

                    comandaItemModel = new MesaItemModel();

                    comandaItemModel.id              = int.Parse          (Postgres.Leitor["id_comanda_item"].ToString());
                    comandaItemModel.idComanda       = idComanda;
                    comandaItemModel.idFuncionario   = int.Parse          (Postgres.Leitor["funcionario"].ToString());
                    comandaItemModel.idProduto       = int.Parse          (Postgres.Leitor["id_produto"].ToString());
                    comandaItemModel.descricao       =                     Postgres.Leitor["descricao_produto"].ToString();
                    // Numbers, dates and times are converted to text and parsed back under the
                    // current culture, so they depend on that culture reading its own ToString
                    // output.
                    comandaItemModel.valorUnitario   = decimal.Parse      (Postgres.Leitor["valor_unitario"].ToString());
                    comandaItemModel.quantidade      = double.Parse        (Postgres.Leitor["quantidade"].ToString());
                    comandaItemModel.data            = DateTime.Parse      (Postgres.Leitor["data"].ToString());
                    comandaItemModel.hora            = TimeSpan.Parse      (Postgres.Leitor["hora"].ToString());
                    comandaItemModel.observacao      =                     Postgres.Leitor["obs"].ToString();
                    comandaItemModel.id_grupo        =                     Postgres.Leitor["id_produto_grupo"] == DBNull.Value ? 
                                                                           0: int.Parse(Postgres.Leitor["id_produto_grupo"].ToString());
                    // A boolean column's value prints as "True" or "False", so only "True" gives
                    // true; a null group flag gives false.
                    comandaItemModel.naoSomaTaxaServico =                (Postgres.Leitor["nao_soma_na_taxa_servico"] != DBNull.Value ? 
                                                                            Postgres.Leitor["nao_soma_na_taxa_servico"].ToString() == "True" ? 1 : 0 : 0 ) != 0 ;

                    retorno.Add(comandaItemModel);
                } 
            }
            catch (Exception ex)
            {
                Excecoes.Mostrar(ex);
            }
            finally
            {
                Postgres.FecharConexao();
            }

            return retorno;
        }

        /// <summary>
        /// Reads the tab's own obs column, not the items' obs, and returns an empty string when no
        /// row matches or the read fails.
        /// </summary>
        public static string CarregarObs(int idComanda)
        {
            var observacao = "";
            try
            {
                string sql = @"SELECT obs FROM comanda
                            WHERE id_comanda = @id_comanda ";

                Postgres.FecharConexao();
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);

                Postgres.AdicionarParametro("@id_comanda", idComanda);
                Postgres.ExecutarLeitura();


                if (Postgres.Leitor.Read())
                {
                    // Every "obs :" in the text is removed, not only a leading one; a null column
                    // reads as an empty string through DBNull.ToString.
                    observacao = Postgres.Leitor["obs"].ToString().Replace("obs :","");
                }
            }
            catch (Exception ex)
            {
                Excecoes.Mostrar(ex);
            }
            finally
            {
                Postgres.FecharConexao();
            }

            return observacao;

        }

        /// <summary>
        /// Only unpaid items move from origem to destino; paid items stay on the origin tab, and
        /// errors are shown and swallowed.
        /// </summary>
        public static void TransferirItens(int origem, int destino)
        {
            try
            {
                string sql = @"UPDATE comanda_item SET 
                                id_comanda   = @destino
                           WHERE 
                                id_comanda   = @atual 
                                AND 
                                comanda_paga = FALSE";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("destino", destino);
                Postgres.AdicionarParametro("atual", origem);
                Postgres.ExecutarNoBanco();
            }
            catch (Exception ex)
            {
                Excecoes.Mostrar(ex);
            }
            finally
            {
                Postgres.FecharConexao();
            }
        }

        /// <summary>
        /// idFuncionario, data and hora are left at their defaults, which Cadastrar does not read
        /// anyway.
        /// </summary>
        public static MesaItemModel ParaMesaItem(ProdutoModel produto, MesaModel comanda)
        {
            return new MesaItemModel
            {
                idComanda = comanda.id,
                produto = produto,
                idProduto = produto.id,
                descricao = produto.descricao,
                valorUnitario = produto.valorUnitario,
                quantidade = produto.qtdComprada,

                observacao = produto.listaObservacoes.Select(x => x.descricao).Aggregate("", (a, b) => a + " " + b)
            };
        }
    }


    /// <summary>
    /// One observation option of a product group, with the extra price it carries.
    /// </summary>
    public class ProdutoObservacaoModel
    {
        public int id { get; set; }
        public int idGrupo { get; set; }
        public string descricao { get; set; }
        public decimal valor { get; set; }

        /// <summary>
        /// Returns every observation option for the group, or the options read so far if a row
        /// fails; unlike CarregarExtrato it opens the connection without closing it first.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<ProdutoObservacaoModel> Carregar(GrupoProdutoModel grupo)
        {
            var ListaObs = new  System.Collections.ObjectModel.ObservableCollection<ProdutoObservacaoModel>() ;
            try
            {
                string sql = @"SELECT
                                id_produto_grupo_obs,
                                descricao,
                                valor
                            FROM
                                produto_grupo_observacao
                            WHERE
                                id_produto_grupo = @id";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("id", grupo.id);
                Postgres.ExecutarLeitura();

                while (Postgres.Leitor.Read())
                {
                    var vl = 0.00M;
                    // A null price is treated as 0.00 so options without a price can still be
                    // listed.
                    if (Postgres.Leitor["valor"] == DBNull.Value)
                    {
                        vl = 0.00M;
                    }
                    else { 
                         vl      = decimal.Parse(Postgres.Leitor["valor"].ToString());
                    }

                    ListaObs.Add(new ProdutoObservacaoModel
                    {
                        id = int.Parse(Postgres.Leitor["id_produto_grupo_obs"].ToString()),
                        idGrupo = grupo.id,
                        descricao = Postgres.Leitor["descricao"].ToString(),
                        valor = vl
                    });
                }
            }
            catch (Exception ex)
            {
                Excecoes.Mostrar(ex);
            }
            finally
            {
                Postgres.FecharConexao();
            }

            return ListaObs;
        }
    }
}

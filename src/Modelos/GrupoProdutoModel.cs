/*
 * Reads the active product groups from Postgres into an observable list, each with an id, a
 * description and two printer address strings. Carregar drives the static Postgres helper in a
 * fixed order: open the connection, set the command, execute the reader, walk Leitor row by row,
 * and close the connection in finally even after an error. Errors go to Excecoes.Mostrar instead
 * of being thrown, so callers receive the groups read before the failure, possibly none.
 * CarregarAsync runs the same work on a thread-pool task.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;
using Sylatix.Cheff.Modelos;

namespace Sylatix.Cheff.Modelos
{
    public class GrupoProdutoModel
    {
        public int id { get; set; }
        public string descricao { get; set; }
        public string impressora1 { get; set; }
        public string impressora2 { get; set; }

        public static ObservableCollection<GrupoProdutoModel> Carregar()
        {
            ObservableCollection<GrupoProdutoModel> listaGrupos = new ObservableCollection<GrupoProdutoModel>();
            try
            {
                string sql = @"SELECT
	                            id_produto_grupo,
	                            descricao,
	                            endereco_impressora,
	                            endereco_impressora_secundaria 
                            FROM 
	                            produto_grupo 
                            WHERE status = 't' 
                            ORDER BY 
	                            posicao_pesquisa_app, descricao";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.ExecutarLeitura();


                // Rows come back sorted by posicao_pesquisa_app, with description breaking ties,
                // and the list keeps that order.
                while (Postgres.Leitor.Read())
                {
                    var id = int.Parse(Postgres.Leitor["id_produto_grupo"].ToString());
                    var descricao = (Postgres.Leitor["descricao"] == null ? "" : Postgres.Leitor["descricao"].ToString());
                    // A printer address column with no text ends up as an empty string, so neither
                    // address field is left null for a row that is read.
                    var impressora1 = (Postgres.Leitor["endereco_impressora"] == null || Postgres.Leitor["endereco_impressora"].ToString() == "") ? "" : Postgres.Leitor["endereco_impressora"].ToString();
                    var impressora2 = (Postgres.Leitor["endereco_impressora_secundaria"] == null || Postgres.Leitor["endereco_impressora_secundaria"].ToString() == "") ? "" : Postgres.Leitor["endereco_impressora_secundaria"].ToString();

                    listaGrupos.Add(new GrupoProdutoModel
                    {
                        id = id,
                        descricao = descricao,
                        impressora1 = impressora1,
                        impressora2 = impressora2,
                    });

                    id = 0;
                    descricao = "";
                    impressora2 = impressora1 = descricao;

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

            return listaGrupos;
        }

        public static Task<ObservableCollection<GrupoProdutoModel>> CarregarAsync()
        {
            return Task.Run(() =>
            {
                return GrupoProdutoModel.Carregar();
            });
        }
    }
}

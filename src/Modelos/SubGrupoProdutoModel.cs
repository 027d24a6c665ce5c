using System;
using System.Collections.ObjectModel;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;

namespace Sylatix.Cheff.Modelos.SubGrupoProduto
{
    /// <summary>
    /// A subgroup of a product group; produto.id_subgrupo points at it.
    /// </summary>
    public class SubGrupoProdutoModel
    {
        public int id { get; set; }
        public string descricao { get; set; }
    }

    public class SubGrupoProdutoInfraData
    {
        /// <summary>
        /// Loads the active subgroups of one product group. As in GrupoProdutoModel.Carregar, errors
        /// are shown through Excecoes.Mostrar and the subgroups read before the error are returned.
        /// </summary>
        public static ObservableCollection<SubGrupoProdutoModel> Carregar(int idGrupo)
        {
            ObservableCollection<SubGrupoProdutoModel> listaSubGrupos = new ObservableCollection<SubGrupoProdutoModel>();
            try
            {
                string sql = @"SELECT
	                            id_produto_subgrupo,
	                            descricao
                            FROM
	                            produto_subgrupo
                            WHERE id_produto_grupo = @id
                            AND status = 't'
                            ORDER BY
	                            descricao";

                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);
                Postgres.AdicionarParametro("id", idGrupo);
                Postgres.ExecutarLeitura();

                while (Postgres.Leitor.Read())
                {
                    listaSubGrupos.Add(new SubGrupoProdutoModel
                    {
                        id = int.Parse(Postgres.Leitor["id_produto_subgrupo"].ToString()),
                        descricao = Postgres.Leitor["descricao"].ToString()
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

            return listaSubGrupos;
        }
    }
}

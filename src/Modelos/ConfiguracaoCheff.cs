/*
 * Loads the first row of configuracao_cheff into static properties that the rest of the app reads
 * for service charge, cover charge and item split percentage. Carregar must run before these are
 * read; until then they hold their defaults of zero and false. Percentages are stored as whole
 * numbers and turned into fractions on load. ConfiguracaoPesquisaProduto separately reads the
 * product search mode from configuracao_venda. Both methods close the shared Postgres connection,
 * reopen it and close it again in finally. Errors go to Excecoes.Mostrar.
 */
using System;

using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;

namespace Sylatix.Cheff.Modelos
{
    /// <summary>
    /// Configurações do sistema (tabelad configuracao_cheff)
    /// </summary>
    public static class ConfiguracaoCheff
    {


        /// <summary>
        /// Taxa de serviço
        /// </summary>
        public static decimal TaxaServico { get; private set; }

        /// <summary>
        /// Held as a fraction, so a stored 25 becomes 0.25.
        /// </summary>
        public static double PorcentagemItem { get; set; }

        /// <summary>
        /// Cover charge per person; it is 0 whenever UtilizaCouver is false.
        /// </summary>
        public static decimal ValorCouver { get; private set; }

        public static bool UtilizaCouver { get; set; }

        public static decimal GetCouver(int qtdPessoas)
        {
            // With 3 people and a ValorCouver of 15.00 this returns 45.00. It returns 0 when the
            // cover charge is not used.
            return (decimal)qtdPessoas * ValorCouver;
        }

        /// <summary>
        /// Carregar a configuração do cheff
        /// </summary>
        public static void Carregar()
        {
            try
            {

                // LIMIT 1 means only one configuration row is ever used. The coalesce turns a null
                // utiliza_couver into false.
                string sql = @"SELECT 
	                            (SELECT 
                                    valor_venda 
                                 FROM 
                                    servico 
                                 WHERE 
                                    configuracao_cheff.id_couver = servico.id_servico) AS valor_couver,
	                            taxa_servico,
                                coalesce(utiliza_couver, FALSE) AS utiliza_couver,
                                couver,
                                porcentagem_divisao_item
                            FROM 
	                            configuracao_cheff
                            LIMIT 1";


                // Closes first, so the method starts from a closed connection before opening a
                // fresh one.
                Postgres.FecharConexao();
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);

                Postgres.ExecutarLeitura();

                // If the table has no row, every property keeps the value it had before.
                if (Postgres.Leitor.Read())
                {
                    // carregar a taxa de serviço

                    if (Postgres.Leitor["taxa_servico"].ToString() != "")
                    {
                        // A stored 10 gives a TaxaServico of 0.10.
                        TaxaServico = Decimal.Parse(Postgres.Leitor["taxa_servico"].ToString()) / 100;
                    }
                    else
                    {
                        TaxaServico = 0;
                    }

                    // utiliza couver
                    if (Postgres.Leitor["utiliza_couver"].ToString() != "")
                    {
                        // Boolean.Parse accepts the "True" or "False" text of the boolean column.
                        UtilizaCouver = Boolean.Parse(Postgres.Leitor["utiliza_couver"].ToString());
                    }
                    else
                    {
                        UtilizaCouver = false;
                    }


                    if (Postgres.Leitor["porcentagem_divisao_item"].ToString() != "")
                    {
                        PorcentagemItem = Double.Parse(Postgres.Leitor["porcentagem_divisao_item"].ToString()) / 100;
                    }
                    else
                    {
                        PorcentagemItem = 0;
                    }

                    //valor do couver
                    if (UtilizaCouver)
                    {
                        // The couver column is read only when the cover charge is enabled, so
                        // GetCouver gives 0 otherwise.
                        ValorCouver = Decimal.Parse(Postgres.Leitor["couver"].ToString());
                    }
                    else
                    {
                        ValorCouver = 0;
                    }

                }

            }
            catch (Exception erro)
            {
                // Properties assigned before the failing line keep their new values; the rest keep
                // their old ones.
                Excecoes.Mostrar(erro);

            }
            finally
            {
                Postgres.FecharConexao();
            }
        }

        /// <summary>
        /// Returns the configured search mode. It returns 0 when there is no row, the value is
        /// empty or the query fails.
        /// </summary>
        public static int ConfiguracaoPesquisaProduto()
        {
            int retorno = 0;

            try
            {

                // There is no LIMIT here; only the first returned row is read.
                string sql = @"SELECT forma_pesquisa_pdv FROM configuracao_venda";


                Postgres.FecharConexao();
                Postgres.AbrirConexao();
                Postgres.ExecutarComando(sql);

                Postgres.ExecutarLeitura();

                if (Postgres.Leitor.Read())
                {
                    if (Postgres.Leitor["forma_pesquisa_pdv"].ToString() != "")
                    {
                        retorno = Int32.Parse(Postgres.Leitor["forma_pesquisa_pdv"].ToString());
                    }
                    else
                    {
                        retorno = 0;
                    }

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

            return retorno;
        }

    }
}

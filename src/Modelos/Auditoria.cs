/*
 * Writes one audit row into the auditoria table through the shared Postgres helper. It opens the
 * connection, sets the parameterised INSERT, binds the seven values and executes it. Any exception
 * is written to the console and not passed on, so callers never learn that a row was lost; the
 * connection is closed in every case.
 */
using System;

namespace Sylatix.Cheff.Modelos
{
    /// <summary>
    /// Classe para gravar auditoria
    /// </summary>
    public class Auditoria
    {

        public static void GravarAuditoria(
            string data,
            string hora,
            int id_funcionario,
            string funcionario,
            string tela,
            string acao,
            string computador)
        {
            try
            {



                string sql = @"INSERT INTO auditoria(
                                        data, hora, id_funcionario, funcionario, tela, acao, computador)
                                        VALUES (@data, @hora, @id_funcionario, @funcionario, @tela, @acao, @computador)";


                Sylatix.Cheff.BaseDeDados.Postgres.AbrirConexao();
                Sylatix.Cheff.BaseDeDados.Postgres.ExecutarComando(sql);
                // The date is read as day/month/year, as every caller builds it, whatever the
                // device culture; a date or time string that cannot be converted throws here, and
                // no row is written.
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@data", DateTime.ParseExact(data, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture));
                // Convert.ToDateTime reads the time with the current culture, unlike the fixed
                // day/month/year format used for @data just above.
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@hora", Convert.ToDateTime(hora));
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@id_funcionario", id_funcionario);
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@funcionario", funcionario);
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@tela", tela);
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@acao", acao);
                Sylatix.Cheff.BaseDeDados.Postgres.AdicionarParametro("@computador", computador);

                // The row is written only if every parameter above converted without throwing.
                Sylatix.Cheff.BaseDeDados.Postgres.ExecutarNoBanco();


            }
            catch (Exception erro)
            {
                // The error goes only to the console output; nothing is shown to the user or
                // returned.
                Console.Write(erro.ToString());

            }
            finally
            {
                // Runs even when a parse failed before the INSERT executed, so the shared
                // connection is not left open.
                Sylatix.Cheff.BaseDeDados.Postgres.FecharConexao();
            }
        }
    }
}

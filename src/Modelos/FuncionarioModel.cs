/*
 * Models an employee with an id and a display name, and checks a password or lists employees
 * through the shared Postgres helper. Every query follows the same order on that helper: open the
 * connection, set the command text, add any parameters, execute the read, consume Postgres.Leitor,
 * and close the connection in finally. Failures are written to the audit log under the current
 * session user and shown via Excecoes.Mostrar instead of being rethrown, so callers get false or
 * whatever list was built so far.
 */
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sylatix.Cheff.Modelos
{
    public class FuncionarioModel
    {
        public int id { get; set; }
        public string nome { get; set; }
        public string condigoGarcomFormatado
        {
            get
            {
                // D2 pads the id to at least two digits: id 7 gives "Código: 07", while id 123
                // stays "Código: 123".
                return $"Código: {id:D2}";
            }
        }

        /// <summary>
        /// Matches on the id already set on this instance; the database hashes senha with MD5 and
        /// compares it to the stored value, and the employee must be active and allowed to log in.
        /// A null or empty senha returns false without opening a connection.
        /// </summary>
        public bool Autenticar(string senha)
        {
            bool resultado = false;
            if (!String.IsNullOrEmpty(senha))
            {
                try
                {
                    string comando = @"SELECT
                                id_funcionario
                            FROM
                                funcionario
                            WHERE
                                id_funcionario       = @id
                                AND
                                (SELECT MD5(@senha)) = senha
                                AND
                                status_funcionario   = true
                                AND
                                nao_faz_login        = false";

                    Postgres.AbrirConexao();
                    Postgres.ExecutarComando(comando);
                    Postgres.AdicionarParametro("id", id);
                    Postgres.AdicionarParametro("senha", senha);
                    Postgres.ExecutarLeitura();

                    // A single Read is enough, since any returned row means the credentials
                    // matched.
                    resultado = Postgres.Leitor.Read();
                }
                catch (Exception erro)
                {
                    // Date and time parts are not zero-padded, so 9:05:07 is recorded as 9:5:7.
                    Auditoria.GravarAuditoria($"{DateTime.Now.Date.Day}/{DateTime.Now.Date.Month}/{DateTime.Now.Date.Year}",
                        $"{DateTime.Now.Hour}:{DateTime.Now.Minute}:{DateTime.Now.Second}",
                        SessaoModel.Usuario.id,
                        SessaoModel.Usuario.nome, "MODEL FUNCIONARIOS", 
                        "AUTENTICAR: LOG ERRO: " + erro.ToString(), 
                        "APLICATIVO");

                    Excecoes.Mostrar(erro);
                }
                finally
                {
                    Postgres.FecharConexao();
                }
            }

            return resultado;
        }

        public static List<FuncionarioModel> CarregarTodos()
        {
            List<FuncionarioModel> funcionarios = new List<FuncionarioModel>();

            {
                try
                {
                    string comando = @"SELECT
                                id_funcionario,
                                login
                            FROM
                                funcionario
                            WHERE
                                nao_faz_login = false
                                AND status_funcionario = true
                            ORDER BY
                                nome, id_funcionario";

                    // Closing first resets the shared connection in case an earlier caller left it
                    // open.
                    Postgres.FecharConexao();
                    Postgres.AbrirConexao();
                    Postgres.ExecutarComando(comando);
                    Postgres.ExecutarLeitura();

                    while (Postgres.Leitor.Read())
                    {
                        // nome is taken from the login column, while the rows are sorted by the
                        // name column and then by id.
                        funcionarios.Add(new FuncionarioModel()
                        {
                            id = Int32.Parse(Postgres.Leitor["id_funcionario"].ToString()),
                            nome = Postgres.Leitor["login"].ToString()
                        });
                    }
                }
                catch (Exception erro)
                {
                    Auditoria.GravarAuditoria($"{DateTime.Now.Date.Day}/{DateTime.Now.Date.Month}/{DateTime.Now.Date.Year}",
                        $"{DateTime.Now.Hour}:{DateTime.Now.Minute}:{DateTime.Now.Second}",
                        SessaoModel.Usuario.id,
                        SessaoModel.Usuario.nome, "MODEL FUNCIONARIOS",
                        "CARREGAR TODOS FUNCIONARIOS: LOG ERRO: " + erro.ToString(),
                        "APLICATIVO");

                    Excecoes.Mostrar(erro);
                }
                finally
                {
                    Postgres.FecharConexao();
                }

            }

            return funcionarios;
        }

        /// <summary>
        /// Runs the synchronous load on a thread-pool task so callers can await it.
        /// </summary>
        public static Task<List<FuncionarioModel>> CarregarTodosAsync()
        {
            return Task.Run(() =>
            {
                return CarregarTodos();
            });
        }
    }
}

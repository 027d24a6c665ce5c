using System;
using Npgsql;
using Sylatix.Cheff.Modelos;

namespace Sylatix.Cheff.BaseDeDados
{
    /// <summary>
    /// Shared helper over Npgsql: the models open a connection, set a command, bind its parameters
    /// and read or execute it, then close. Each thread keeps its own connection, command and
    /// reader, so the table watcher's timer thread does not reuse the page's.
    /// </summary>
    public static class Postgres
    {
        const string Usuario = "garcom";
        const string Senha = "garcom";

        static string stringConexao;

        [ThreadStatic]
        static NpgsqlConnection conexao;
        [ThreadStatic]
        public static NpgsqlCommand Cmd;
        [ThreadStatic]
        public static NpgsqlDataReader Leitor;

        /// <summary>
        /// Builds the connection from the saved settings: servidor is the host and nomeBanco the
        /// database, with the user that the database script creates.
        /// </summary>
        public static void Iniciar()
        {
            ConfiguracaoModel config = new SQLiteConexao().CarregarPrimerio();
            stringConexao = new NpgsqlConnectionStringBuilder
            {
                Host = config.servidor,
                Database = config.nomeBanco,
                Username = Usuario,
                Password = Senha
            }.ConnectionString;
        }

        public static void AbrirConexao()
        {
            conexao = new NpgsqlConnection(stringConexao);
            conexao.Open();
        }

        public static void FecharConexao()
        {
            Leitor?.Close();
            conexao?.Close();
        }

        public static void ExecutarComando(string sql)
        {
            Cmd = new NpgsqlCommand(sql, conexao);
        }

        public static void AdicionarParametro(string nome, object valor)
        {
            Cmd.Parameters.AddWithValue(nome, valor);
        }

        public static void ExecutarLeitura()
        {
            Leitor = Cmd.ExecuteReader();
        }

        public static void ExecutarNoBanco()
        {
            Cmd.ExecuteNonQuery();
        }
    }
}

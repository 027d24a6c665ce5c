using System;
using System.IO;
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Modelos;
using Xunit;

// The Postgres helper and the app's models are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testes
{
    /// <summary>
    /// Each test starts from the schema's sample data in the test database, restaurante_teste, and
    /// from a saved configuration pointing at it, in a SQLite file under a new temporary folder.
    /// </summary>
    public abstract class Base
    {
        protected Base()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("restaurante").FullName);
            new SQLiteConexao().Cadastrar(new ConfiguracaoModel { servidor = "127.0.0.1", nomeBanco = "restaurante_teste", numeroColuna = 3 });
            Postgres.Iniciar();
            Executar("DROP SCHEMA public CASCADE; CREATE SCHEMA public; " + File.ReadAllText("esquema.sql"));
        }

        protected static void Executar(string sql)
        {
            Postgres.AbrirConexao();
            Postgres.ExecutarComando(sql);
            Postgres.ExecutarNoBanco();
            Postgres.FecharConexao();
        }
    }
}

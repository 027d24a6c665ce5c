/*
 * Process-wide session state: the logged-in user, which MesaModel's business methods read, and the
 * configuration that Iniciar loads from SQLite.
 */
using Sylatix.Cheff.BaseDeDados;
using Npgsql;

namespace Sylatix.Cheff.Modelos
{
    public static class SessaoModel
    {
        public static FuncionarioModel  Usuario;
        public static ConfiguracaoModel Config;
        public static void Iniciar()
        {
            SQLiteConexao SQLite = new SQLiteConexao();
            Config = SQLite.CarregarPrimerio();
        }
    }
}

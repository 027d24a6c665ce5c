using System;
using System.IO;
using SQLite;
using Sylatix.Cheff.Modelos;

namespace Sylatix.Cheff.BaseDeDados
{
    /// <summary>
    /// The device's own settings, kept in one SQLite file in the user's local application data.
    /// </summary>
    public class SQLiteConexao
    {
        static SQLiteConnection Abrir()
        {
            string pasta = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var conexao = new SQLiteConnection(Path.Combine(pasta, "configuracao.db3"));
            // The table is created on first use; "id" is mapped as the auto-increment key.
            conexao.CreateTable<ConfiguracaoModel>(CreateFlags.ImplicitPK | CreateFlags.AutoIncPK);
            return conexao;
        }

        /// <summary>
        /// The first saved configuration, or null before the first setup.
        /// </summary>
        public ConfiguracaoModel CarregarPrimerio()
        {
            using (var conexao = Abrir())
                return conexao.Table<ConfiguracaoModel>().FirstOrDefault();
        }

        public void Cadastrar(ConfiguracaoModel config)
        {
            using (var conexao = Abrir())
                conexao.Insert(config);
        }

        public void Atualizar(ConfiguracaoModel config)
        {
            using (var conexao = Abrir())
                conexao.Update(config);
        }
    }
}

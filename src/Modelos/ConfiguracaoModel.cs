/*
 * Declares a settings record mapped by SQLite.Net, keyed by an auto-incremented id; its text
 * columns carry MaxLength limits and the remaining options are plain byte, double and bool values.
 */
using SQLite.Net.Attributes;

namespace Sylatix.Cheff.Modelos
{
    public class ConfiguracaoModel
    {
        [PrimaryKey]
        [AutoIncrement]
        public int id { get; set; }
        [MaxLength(200)]
        public string nomeEmpresa { get; set; }
        [MaxLength(50)]
        public string cnpj { get; set; }
        [MaxLength(200)]
        public string servidor { get; set; }
        [MaxLength(200)]
        public string nomeBanco { get; set; }
        public byte numeroColuna { get; set; }
        public double porcentagemDesconto { get; set; }
        public bool pesquisaPorDescricao { get; set; }
        public bool pesquisaPorCodigo { get; set; }
    }
}

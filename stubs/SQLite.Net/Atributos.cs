// Stand-in for SQLite.Net-PCL, which is not served: only the attribute names that ConfiguracaoModel
// uses, handed on to sqlite-net-pcl's attributes of the same name. sqlite-net-pcl honours MaxLength
// through the derived type, but finds the key and auto-increment by their exact type, so
// SQLiteConexao maps the "id" key with CreateFlags.ImplicitPK | CreateFlags.AutoIncPK.
namespace SQLite.Net.Attributes
{
    public class PrimaryKeyAttribute : SQLite.PrimaryKeyAttribute
    {
    }

    public class AutoIncrementAttribute : SQLite.AutoIncrementAttribute
    {
    }

    public class MaxLengthAttribute : SQLite.MaxLengthAttribute
    {
        public MaxLengthAttribute(int tamanho) : base(tamanho)
        {
        }
    }
}

/*
 * Tab status strings as stored in the database, with checks that upper-case their argument so
 * "ocupada" matches OCUPADA; a null status throws.
 */
using System;

namespace Sylatix.Cheff.Modelos
{
    public static class StatusMesa
    {
        public static string Livre = "LIVRE";
        public static string Ocupado = "OCUPADA";
        public static string Fechamento = "FECHAMENTO";
        public static string Conferir = "CONFERIR";
        public static bool IsLivre(string status) { return (status.ToUpper() == Livre); }
        public static bool IsOcupado(string status) { return (status.ToUpper() == Ocupado); }
        public static bool IsFechamento(string status) { return (status.ToUpper() == Fechamento); }
        public static bool IsConferir(string status) { return (status.ToUpper() == Conferir); }
    }
}

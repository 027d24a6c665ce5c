/*
 * Item status strings with the same upper-casing checks as StatusMesa; PRODUCAO is the value
 * AtualizarImpressaoItems filters on, and a null status throws.
 */
using System;

namespace Sylatix.Cheff.Modelos
{
    public static class StatusMesaItem
    {
        public static string Recebido = "RECEBIDO";
        public static string Producao = "PRODUCAO";
        public static string Cancelado = "CANCELADO";
        public static bool IsRecebido(string status) { return (status.ToUpper() == Recebido); }
        public static bool IsProducao(string status) { return (status.ToUpper() == Producao); }
        public static bool IsCancelado(string status) { return (status.ToUpper() == Cancelado); }
    }
}

/*
 * Startup hook that delegates to Postgres.Iniciar.
 */
using Sylatix.Cheff.BaseDeDados;

namespace Sylatix.Cheff.Modelos
{
    /// <summary>
    /// Iniciando programa
    /// </summary>
    public class Inicializar
    {
        public static void Iniciar()
        {
            Postgres.Iniciar();
        }
    }
}

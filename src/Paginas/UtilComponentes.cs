/*
 * Turns a length into a font size, with a smaller size for a larger length.
 */
namespace Sylatix.Cheff.Paginas
{
    public static class UtilComponentes
    {
        /// <summary>
        /// The bounds are checked in ascending order, so the first match wins; for example, 12
        /// gives 12, 30 gives 10, and 40 gives 9.
        /// </summary>
        public static int GetTamanhoFonte(int t)
        {
            if (t < 8)
            {
                return 14;
            }
            else if (t < 10)
            {
                return 13;
            }
            else if (t < 16)
            {
                return 12;
            }
            else if (t < 26)
            {
                return 11;
            }
            else if (t < 32)
            {
                return 10;
            }

            return 9;
        }
    }
}

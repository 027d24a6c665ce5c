namespace Sylatix.Cheff.Paginas
{
    /// <summary>
    /// The pages the side menu opens.
    /// </summary>
    public enum MenuItems
    {
        TransferirMesa,
        Configuracoes
    }
}

/*
 * Page-menu entry holding a title, an icon and its target page.
 */
namespace Sylatix.Cheff.Paginas
{
    public class MasterPageItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public MenuItems Pagina { get; set; }
    }
}

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Sylatix.Cheff.Modelos;
using Sylatix.Cheff.Paginas.ReservaMesa;

namespace Sylatix.Cheff.Paginas
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaginaNumeroPessoas : ContentPage
	{
        private MesaModel mesa;
		public PaginaNumeroPessoas (MesaModel mesa)
		{
			InitializeComponent ();
            this.mesa = mesa;
            this.Title = mesa.nome;

            btnAbrir.Clicked += (o, e) => { AbrirMesa(); };
            // Focus is set on every appearance, so the numeric keyboard is shown straight away.
            this.Appearing += (o, a) => { tbNumeroPessoas.Focus(); };
        }

        private void RemoverDaPilha()
        {
            foreach (Page p in Navigation.NavigationStack)
            {
                if (p.GetType() == typeof(PaginaNumeroPessoas))
                {
                    Navigation.RemovePage(p);
                }
            }
        }

        private async void AbrirMesa()
        {
            // The number typed in tbNumeroPessoas is the cover count; with no number typed the
            // table opens with one cover charge.
            mesa.quantidadeCouver = int.TryParse(tbNumeroPessoas.Text, out int pessoas) ? pessoas : 1;
            mesa.AbrirMesa();
            // This page is removed after the push, while its Navigation still reaches the stack, so
            // Back from the reservation page skips it and returns to the page below.
            await Navigation.PushAsync(new PaginaReservaMesa(mesa));
            Navigation.RemovePage(this);
        }
    }
}

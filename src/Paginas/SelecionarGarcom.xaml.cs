/*
 * Lists staff members for selection and opens the authentication page for the one picked. The
 * constructor registers this page as Excecoes.MainPage, starts the asynchronous load, and then
 * sets an empty list. The loaded list replaces that empty list when the await completes.
 */
using Sylatix.Cheff.Modelos;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sylatix.Cheff.Paginas
{
    public partial class SelecionarGarcom : ContentPage
    {
        public SelecionarGarcom()
        {
            InitializeComponent();
            try
            { 
                Sylatix.Cheff.Mensagens.Excecoes.MainPage = this;
                CarregarFuncionarios();
                lvwGarcom.ItemsSource = new List<FuncionarioModel>();
            }
            catch (Exception ex)
            {
                Console.Write(ex.ToString());
            }
        }

        /// <summary>
        /// The errors are caught here because exceptions from an async void method would not reach
        /// the constructor's catch.
        /// </summary>
        private async void CarregarFuncionarios()
        {
            try
            {
                lvwGarcom.ItemsSource = await FuncionarioModel.CarregarTodosAsync();
            }
            catch (Exception ex)
            {
                Console.Write(ex.ToString());
            }
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (args.SelectedItem is FuncionarioModel garcom)
            {
                await Navigation.PushAsync(new AutenticarPagina(garcom));

                // Clearing the selection lets the same person be picked again after navigating
                // back.
                lvwGarcom.SelectedItem = null; 
            }
        }
    }
}

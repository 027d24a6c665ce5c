/*
 * Shows a password check for one already-chosen employee. The button runs the check: success loads
 * configuration, starts a session for that employee and pushes the main page modally. Failure
 * clears the field and shows a message. IsLoading raises PropertyChanged so bindings can follow
 * the busy state.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sylatix.Cheff.Modelos;

namespace Sylatix.Cheff.Paginas
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AutenticarPagina : ContentPage, INotifyPropertyChanged
	{
		public AutenticarPagina (FuncionarioModel funcionario)
		{
			InitializeComponent ();
            // Makes the page its own binding context, so XAML bindings such as IsLoading resolve
            // against it.
            Construtor();

            this.funcionario = funcionario;
            lbUsuario.Text = funcionario.nome;
            btnEntrar.Clicked += (o, a) => { MantemAutenticacao(); };
            this.Appearing += (o, a) => { tbSenha.Focus(); };
        }
        private FuncionarioModel funcionario;
        private bool isLoading;

        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
        private void Construtor()
        {
            // Writes the field directly, so no change notification fires here.
            isLoading = false;
            base.BindingContext = this;
        }
        private void IniciarSessao()
        {
            ConfiguracaoCheff.Carregar();
            // The user is assigned after configuration loads and before Iniciar runs.
            SessaoModel.Usuario = funcionario;
            SessaoModel.Iniciar();
        }
        async void MantemAutenticacao()
        {
            IsLoading = true;
            if (funcionario.Autenticar(tbSenha.Text))
            {
                IniciarSessao();
                // The busy state clears before the modal push is awaited.
                IsLoading = false;
                await Navigation.PushModalAsync(new PaginaPrincipal());
            }
            else
            {
                tbSenha.Text = "";
                lbMsg.IsVisible = true;
                tbSenha.Focus();
                IsLoading = false;
            }
        }
    }
}

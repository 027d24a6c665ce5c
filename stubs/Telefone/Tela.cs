// Stand-in for the phone's screen and finger: shows the page on top as text, numbered, and does
// what a finger does for each typed command. Pages get IsPlatformEnabled and Appearing/Disappearing
// as a phone's renderers give them, and alerts are printed and answered with their accept button.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telefone
{
    public class Tela
    {
        readonly Application app;
        readonly List<Alvo> alvos = new List<Alvo>();
        Dictionary<Element, string> nomes = new Dictionary<Element, string>();
        List<Page> visiveis = new List<Page>();
        string ultimoTexto;

        public const string Comandos = "tocar <alvo> | digitar <alvo> <texto> | alternar <alvo> | escolher <linha> | acao <linha> <ação> | aba <aba> | voltar | menu | sair";

        public Tela(Application app)
        {
            this.app = app;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (pagina, alerta) =>
            {
                Console.WriteLine($"** ALERTA {alerta.Title}: {alerta.Message} [{alerta.Accept ?? alerta.Cancel}]");
                // A phone shows the alert and waits for the user's choice; here no one chooses:
                // the result is true whenever the alert has an accept button, so a one-button
                // alert, which has only a cancel button, always gets false.
                alerta.SetResult(alerta.Accept != null);
            });
        }

        /// <summary>
        /// Runs one command; false when the command is "sair".
        /// </summary>
        public bool Executar(string linha)
        {
            string[] partes = linha.Trim().Split(' ', 2);
            string resto = partes.Length > 1 ? partes[1].Trim() : "";
            try
            {
                switch (partes[0].ToLowerInvariant())
                {
                    case "":
                        break;
                    case "tocar":
                        Element tocado = Achar<Element>(resto, e => e is Button || e is ToolbarItem);
                        if (tocado is Button botao && botao.IsEnabled)
                            ((IButtonController)botao).SendClicked();
                        else if (tocado is ToolbarItem item && item.IsEnabled)
                            ((IMenuItemController)item).Activate();
                        break;
                    case "digitar":
                        string[] campo = resto.Split(' ', 2);
                        Achar<InputView>(campo[0]).Text = campo.Length > 1 ? campo[1] : "";
                        break;
                    case "alternar":
                        Achar<Switch>(resto).IsToggled ^= true;
                        break;
                    case "escolher":
                        Linha escolhida = Achar<Linha>(resto);
                        if (escolhida.Celula.IsEnabled)
                            escolhida.Lista.NotifyRowTapped(escolhida.Indice, escolhida.Celula);
                        break;
                    case "acao":
                        int corte = Math.Max(resto.LastIndexOf(' '), 0);
                        Linha alvo = Achar<Linha>(resto.Substring(0, corte));
                        MenuItem menu = alvo.Celula.ContextActions.FirstOrDefault(m => Igual(m.Text, resto.Substring(corte)))
                            ?? throw new ComandoInvalido("a linha não tem essa ação");
                        ((IMenuItemController)menu).Activate();
                        break;
                    case "aba":
                        TabbedPage abas = Cadeia(false).OfType<TabbedPage>().LastOrDefault() ?? throw new ComandoInvalido("não há abas");
                        abas.CurrentPage = (int.TryParse(resto, out int n) ? abas.Children.ElementAtOrDefault(n - 1) : abas.Children.FirstOrDefault(a => Igual(a.Title, resto)))
                            ?? throw new ComandoInvalido("não há essa aba");
                        break;
                    case "voltar":
                        Voltar();
                        break;
                    case "menu":
                        (Cadeia(false).OfType<MasterDetailPage>().FirstOrDefault() ?? throw new ComandoInvalido("não há menu lateral")).IsPresented = true;
                        break;
                    case "sair":
                        return false;
                    default:
                        throw new ComandoInvalido("comandos: " + Comandos);
                }
            }
            catch (ComandoInvalido erro)
            {
                Console.WriteLine("?? " + erro.Message);
            }
            return true;
        }

        /// <summary>
        /// The phone's back button: the page on top handles it, else the top modal page closes.
        /// </summary>
        void Voltar()
        {
            IReadOnlyList<Page> modais = app.MainPage.Navigation.ModalStack;
            Page raiz = modais.Count > 0 ? modais[modais.Count - 1] : app.MainPage;
            if (!raiz.SendBackButtonPressed())
            {
                // When the page on top does not handle back and no modal page is open, an Android
                // phone leaves the app; here the command is only reported as having nowhere to go
                // back to.
                if (modais.Count == 0)
                    throw new ComandoInvalido("não há para onde voltar");
                raiz.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Runs the main thread's work until it settles, giving pages that came into view or left
        /// it their Appearing and Disappearing.
        /// </summary>
        public void Assentar()
        {
            do
                Plataforma.Assentar();
            while (AtualizarVisiveis());
        }

        bool AtualizarVisiveis()
        {
            IEnumerable<Page> raizes = new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack);
            foreach (Page pagina in raizes.SelectMany(Todas))
                pagina.IsPlatformEnabled = true;

            List<Page> agora = Cadeia(true);
            List<Page> sairam = visiveis.Where(p => !agora.Contains(p)).ToList();
            List<Page> entraram = agora.Where(p => !visiveis.Contains(p)).ToList();
            visiveis = agora;
            sairam.ForEach(p => p.SendDisappearing());
            entraram.ForEach(p => p.SendAppearing());
            return sairam.Count + entraram.Count > 0;
        }

        static IEnumerable<Page> Todas(Page pagina)
        {
            IEnumerable<Page> filhas = pagina is NavigationPage navegacao ? navegacao.Navigation.NavigationStack
                : pagina is MasterDetailPage mestre ? new[] { mestre.Master, mestre.Detail }
                : pagina is TabbedPage abas ? abas.Children
                : Enumerable.Empty<Page>();
            return new[] { pagina }.Concat(filhas.Where(f => f != null).SelectMany(Todas));
        }

        /// <summary>
        /// The page on top and the pages that hold it: the last modal page, else MainPage, then
        /// through navigation, side menu and tabs. An open side menu shows its Master; for
        /// Appearing, its Detail stays in view beneath it.
        /// </summary>
        List<Page> Cadeia(bool comDetalhe)
        {
            IReadOnlyList<Page> modais = app.MainPage.Navigation.ModalStack;
            var cadeia = new List<Page>();
            var pendentes = new Queue<Page>();
            pendentes.Enqueue(modais.Count > 0 ? modais[modais.Count - 1] : app.MainPage);
            while (pendentes.Count > 0)
            {
                Page pagina = pendentes.Dequeue();
                cadeia.Add(pagina);
                if (pagina is NavigationPage navegacao)
                    pendentes.Enqueue(navegacao.CurrentPage);
                else if (pagina is TabbedPage abas && abas.CurrentPage != null)
                    pendentes.Enqueue(abas.CurrentPage);
                else if (pagina is MasterDetailPage mestre)
                {
                    if (mestre.IsPresented)
                        pendentes.Enqueue(mestre.Master);
                    if (!mestre.IsPresented || comDetalhe)
                        pendentes.Enqueue(mestre.Detail);
                }
            }
            return cadeia;
        }

        /// <summary>
        /// Prints the page on top; unless sempre, only when it changed since it was last printed.
        /// </summary>
        public void Mostrar(bool sempre)
        {
            string texto = Texto();
            if (sempre || texto != ultimoTexto)
                Console.Write(texto);
            ultimoTexto = texto;
        }

        string Texto()
        {
            alvos.Clear();
            List<Page> cadeia = Cadeia(false);
            nomes = cadeia.SelectMany(NomesDaPagina).GroupBy(par => par.Key).ToDictionary(g => g.Key, g => g.First().Value);

            var texto = new StringBuilder();
            texto.AppendLine();
            texto.AppendLine("== " + string.Join(" > ", cadeia.Select(p => p.Title).Where(t => !string.IsNullOrEmpty(t))) + " ==");
            foreach (TabbedPage abas in cadeia.OfType<TabbedPage>())
                texto.AppendLine("abas: " + string.Join("  ", abas.Children.Select(a => a == abas.CurrentPage ? "[" + a.Title + "]" : a.Title)));
            if (cadeia.OfType<MasterDetailPage>().Any(m => !m.IsPresented))
                texto.AppendLine("(menu lateral fechado: menu)");
            foreach (ToolbarItem item in cadeia.SelectMany(p => p.ToolbarItems))
                Adicionar(texto, item, "barra", item.Text, item.IsEnabled);
            if (cadeia.Last() is ContentPage conteudo && conteudo.Content != null)
                Visitar(texto, conteudo.Content);
            return texto.ToString();
        }

        /// <summary>
        /// The x:Name of each element, from the fields that the XAML generates in the page class.
        /// </summary>
        static IEnumerable<KeyValuePair<Element, string>> NomesDaPagina(Page pagina)
        {
            return pagina.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(f => f.GetCustomAttribute<GeneratedCodeAttribute>() != null && f.GetValue(pagina) is Element)
                .Select(f => new KeyValuePair<Element, string>((Element)f.GetValue(pagina), f.Name));
        }

        void Visitar(StringBuilder texto, Element elemento)
        {
            if (elemento is VisualElement visual && !visual.IsVisible)
                return;

            switch (elemento)
            {
                case Label rotulo:
                    if (!string.IsNullOrEmpty(rotulo.Text))
                        texto.AppendLine((nomes.TryGetValue(rotulo, out string nome) ? nome + ": " : "") + rotulo.Text);
                    return;
                case Button botao:
                    Adicionar(texto, botao, "botão", botao.Text, botao.IsEnabled);
                    return;
                case Entry campo:
                    Adicionar(texto, campo, "campo", string.IsNullOrEmpty(campo.Text) ? "(" + campo.Placeholder + ")" : campo.IsPassword ? "***" : campo.Text, campo.IsEnabled);
                    return;
                case SearchBar busca:
                    Adicionar(texto, busca, "busca", string.IsNullOrEmpty(busca.Text) ? "(" + busca.Placeholder + ")" : busca.Text, busca.IsEnabled);
                    return;
                case Switch chave:
                    Adicionar(texto, chave, "chave", chave.IsToggled ? "ligada" : "desligada", chave.IsEnabled);
                    return;
                case ListView lista:
                    for (int i = 0; i < lista.TemplatedItems.Count; i++)
                    {
                        Cell celula = lista.TemplatedItems[i];
                        string acoes = celula.ContextActions.Count > 0 ? "   (acao: " + string.Join(", ", celula.ContextActions.Select(m => m.Text)) + ")" : "";
                        Adicionar(texto, new Linha { Lista = lista, Indice = i, Celula = celula }, "linha", TextoDaCelula(celula), celula.IsEnabled, acoes);
                    }
                    return;
            }

            foreach (Element filho in elemento.LogicalChildren)
                Visitar(texto, filho);
        }

        /// <summary>
        /// What a row's cell template shows for its item.
        /// </summary>
        static string TextoDaCelula(Cell celula)
        {
            if (celula is TextCell textual)
                return textual.Text + (string.IsNullOrEmpty(textual.Detail) ? "" : " | " + textual.Detail);
            if (celula is ViewCell visual)
                return string.Join(" ", Rotulos(visual.View));
            return celula.ToString();
        }

        static IEnumerable<string> Rotulos(Element elemento)
        {
            if (elemento is VisualElement visual && !visual.IsVisible)
                return Enumerable.Empty<string>();
            if (elemento is Label rotulo)
                return string.IsNullOrEmpty(rotulo.Text) ? Enumerable.Empty<string>() : new[] { rotulo.Text };
            return elemento.LogicalChildren.SelectMany(Rotulos);
        }

        void Adicionar(StringBuilder texto, object elemento, string tipo, string descricao, bool habilitado, string acoes = "")
        {
            string nome = elemento is Element e && nomes.TryGetValue(e, out string n) ? n : null;
            alvos.Add(new Alvo { Elemento = elemento, Nome = nome, Texto = descricao });
            texto.AppendLine($"[{alvos.Count}] {tipo}{(nome == null ? "" : " " + nome)}: {descricao}{(habilitado ? "" : " (desabilitado)")}{acoes}");
        }

        /// <summary>
        /// A shown element by its number, its x:Name or its text.
        /// </summary>
        T Achar<T>(string alvo, Func<T, bool> tipo = null) where T : class
        {
            IEnumerable<Alvo> candidatos = alvos.Where(a => a.Elemento is T t && (tipo == null || tipo(t)));
            Alvo achado = candidatos.FirstOrDefault(a => int.TryParse(alvo, out int numero) && alvos.IndexOf(a) == numero - 1)
                ?? candidatos.FirstOrDefault(a => a.Nome == alvo) ?? candidatos.FirstOrDefault(a => Igual(a.Texto, alvo));
            return (achado ?? throw new ComandoInvalido("não há \"" + alvo + "\" para isso na tela")).Elemento as T;
        }

        static bool Igual(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.CurrentCultureIgnoreCase);

        class Alvo
        {
            public object Elemento;
            public string Nome;
            public string Texto;
        }

        class Linha
        {
            public ListView Lista;
            public int Indice;
            public Cell Celula;
        }

        class ComandoInvalido : Exception
        {
            public ComandoInvalido(string mensagem) : base(mensagem)
            {
            }
        }
    }
}

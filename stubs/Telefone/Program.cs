// Start of the console stand-in for the phone: installs the stand-in platform, creates the app's
// App as LoadApplication would, shows the page on top and relays the commands typed on standard
// input, one at a time, on the main thread.
using System;
using System.Threading;

namespace Telefone
{
    static class Program
    {
        static void Main()
        {
            Plataforma.Instalar();
            var tela = new Tela(new Sylatix.Cheff.App());
            Console.WriteLine("Comandos: " + Tela.Comandos);
            tela.Assentar();
            tela.Mostrar(true);

            bool rodando = true;
            var pronto = new AutoResetEvent(false);
            new Thread(() =>
            {
                string linha;
                while (rodando && (linha = Console.ReadLine()) != null)
                {
                    Plataforma.Postar(() =>
                    {
                        Console.WriteLine("> " + linha);
                        rodando = tela.Executar(linha);
                        tela.Assentar();
                        if (rodando)
                            tela.Mostrar(true);
                        pronto.Set();
                    });
                    pronto.WaitOne();
                }
                Plataforma.Postar(() => rodando = false);
            }) { IsBackground = true }.Start();

            while (rodando)
            {
                // Work that arrives between commands, such as the table watcher's refresh.
                Plataforma.RodarProxima();
                tela.Assentar();
                if (rodando)
                    tela.Mostrar(false);
            }
        }
    }
}

/*
 * Writes exception details to the console. Npgsql and socket errors first get a fixed message
 * about failing to reach the server. MainPage is assigned by pages but is not read by Mostrar.
 */
using System;
using System.Net.Sockets;
using Npgsql;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sylatix.Cheff.Mensagens
{
    public static class Excecoes
    {
        public static Page MainPage;

        public static void Mostrar(Exception ex)
        {
            switch (ex)
            {
                case NpgsqlException npgsql:
                    Console.WriteLine("Não foi possível estabelecer uma conexão com o servidor!");
                    break;
                case SocketException socket:
                    Console.WriteLine("Não foi possível estabelecer uma conexão com o servidor!");
                    break;
            }

            // Runs for every exception, including the two cases above.
            Console.WriteLine(ex.Message);
        }
    }
}

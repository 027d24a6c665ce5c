/*
 * Polls the tables in use every 30 seconds on a System.Threading.Timer and raises the stored event
 * when their statuses change. Iniciarlizar stores the handler and the baseline collection, then
 * starts polling. The ativo flag makes repeated Iniciar or Parar calls do nothing. Each tick
 * reloads the tables and compares the status strings in order. On a difference it invokes the
 * handler with the new collection as sender and keeps that collection as the new baseline. Ticks
 * run on a thread-pool thread, not the UI thread.
 */
using Sylatix.Cheff.BaseDeDados;
using Sylatix.Cheff.Mensagens;
using Sylatix.Cheff.Modelos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Forms;

namespace Sylatix.Cheff.Paginas
{
    public static class ObservaMesa
    {
        static bool ativo = false;
        static Timer timer;
        static readonly int intervalo = 30000; // 30 Segundos
        static EventHandler evento;
        static ObservableCollection<MesaModel> listaMesa;

        public static void Iniciarlizar (EventHandler ev, ObservableCollection<MesaModel> lista)
        {
            evento = ev;
            listaMesa = lista;
            Iniciar();
        }

        public static void Iniciar()
        {
            if (!ativo)
            {
                ativo = true;
                // The first tick fires one interval after starting, not immediately.
                timer = new Timer(Observa, true, intervalo, intervalo);
            }
        }

        public static void Parar()
        {
            if (ativo)
            {
                ativo = false;
                // Disposing stops further ticks, and the next Iniciar creates a fresh timer.
                timer.Dispose();
            }
        }

        private static void Observa(object obj)
        {
            ObservableCollection<MesaModel> lista;
            // A failed load is shown and this tick is skipped, so the timer thread never ends the app.
            try { lista = MesaModel.CarregarTodasEmUso(); }
            catch (Exception erro) { Excecoes.Mostrar(erro); return; }
            IEnumerable<string> s1 = lista.Select(x => x.status).ToList();
            // With no baseline this is null, so the first successful load always differs and
            // raises the event.
            IEnumerable<string> s2 = listaMesa?.Select(x => x.status).ToList();
            if (!EhIgual(s1, s2))
            {
                evento.Invoke(lista, EventArgs.Empty);
                listaMesa = lista;
            }
        }

        /// <summary>
        /// Order matters: statuses ["A","B"] against ["A","C"] have equal counts but differ at
        /// index 1, so the result is false.
        /// </summary>
        static bool EhIgual(IEnumerable<string> lista1, IEnumerable<string> lista2)
        {
            // A null list counts as equal only to another null list.
            if (lista1 != null && lista2 != null)
            {
                if (lista1.Count() != lista2.Count())
                    return false;

                for (int i = 0; i < lista1.Count(); i++)
                {
                    if (lista1.ElementAt(i) != lista2.ElementAt(i))
                        return false;
                }
            }            
            return (lista1 == null) == (lista2 == null);
        }
    }
}

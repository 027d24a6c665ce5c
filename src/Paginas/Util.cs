/*
 * Switches a busy display on or off, always on the main thread, so background tasks can call it.
 * It toggles the activity indicator, the page's IsBusy flag and the visibility of a busy layout.
 * It also writes the message into that layout's second child. Any argument passed as null is
 * skipped.
 */
using System.Linq;
using Xamarin.Forms;

namespace Sylatix.Cheff.Paginas
{
    public class Util
    {
        public static void Mostrar(Page pg, StackLayout stackBusy, ActivityIndicator actBusy, bool busy, string msg = "Aguarde...")
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (busy)
                {
                    if (actBusy != null)
                        actBusy.IsRunning = true;

                    if (pg != null)
                        pg.IsBusy = true;
                        
                    if (stackBusy != null && stackBusy.Children.Any())
                    {
                        stackBusy.IsVisible = true;

                        // The message label is expected at index 1. If that child is not a Label,
                        // the cast gives null and the text is left alone.
                        Label lb = stackBusy.Children[1] as Label;

                        if (lb != null)
                            lb.Text = msg;
                    }
                }
                else
                {
                    if (actBusy != null)
                        actBusy.IsRunning = false;

                    if (stackBusy != null && stackBusy.Children.Any())
                    {
                        stackBusy.IsVisible = false;

                        // Hiding also writes msg, so an idle call without a message resets the
                        // label to "Aguarde...".
                        Label lb = stackBusy.Children[1] as Label;

                        if (lb != null)
                            lb.Text = msg;
                    }

                    if (pg != null)
                        pg.IsBusy = false;
                }
            });
        }

    }
}

// Stand-in for the phone's Xamarin.Forms platform, which is not served here: it does what the
// platform's Forms.Init does for the shared code (Device.PlatformServices, Device.Info and the system
// resources in DependencyService) and keeps the phone's main thread as a queue that this thread runs. Sizes and
// fonts are fixed numbers; nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telefone
{
    public class Plataforma : IPlatformServices
    {
        static readonly BlockingCollection<Action> fila = new BlockingCollection<Action>();
        static Thread principal;
        static int ocupadasAntes;

        /// <summary>
        /// Makes the calling thread the phone's main thread and installs the platform services.
        /// </summary>
        public static void Instalar()
        {
            principal = Thread.CurrentThread;
            ocupadasAntes = Ocupadas();
            SynchronizationContext.SetSynchronizationContext(new Contexto());
            Device.PlatformServices = new Plataforma();
            Device.Info = new Aparelho();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, RecursosDoSistema>();
        }

        public static void Postar(Action acao) => fila.Add(acao);

        /// <summary>
        /// Runs the main thread's queued work until none is left, no pool work is waiting and no more
        /// pool threads are busy than before the app started (their work may post more), or for at
        /// most half a minute.
        /// </summary>
        public static void Assentar()
        {
            DateTime limite = DateTime.Now.AddSeconds(30);
            while (true)
            {
                if (fila.TryTake(out Action acao, 50))
                    acao();
                else if (Ocupadas() <= ocupadasAntes && ThreadPool.PendingWorkItemCount == 0 || DateTime.Now > limite)
                    return;
            }
        }

        static int Ocupadas()
        {
            ThreadPool.GetMaxThreads(out int maximo, out _);
            ThreadPool.GetAvailableThreads(out int livres, out _);
            return maximo - livres - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        /// <summary>
        /// Waits for the next piece of main-thread work and runs it.
        /// </summary>
        public static void RodarProxima() => fila.Take()();

        public bool IsInvokeRequired => Thread.CurrentThread != principal;

        public string RuntimePlatform => "Console";

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Postar(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Postar(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public Ticker CreateTicker() => new Relogio();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("O console não baixa imagens.");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("O console não tem armazenamento isolado.");

        public void OpenUriAction(Uri uri) => Console.WriteLine("ABRIR " + uri);

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Continuations of awaits made on the main thread come back to its queue, as on a phone.
        /// </summary>
        class Contexto : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Postar(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        class Relogio : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Postar(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        class Aparelho : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        class RecursosDoSistema : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

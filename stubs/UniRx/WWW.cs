// Stand-in for UniRx's ObservableWWW and the engine's WWW: a real HTTP GET whose result arrives on a frame. Not UniRx itself.
using System;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Rx = System.Reactive.Linq.Observable;

namespace UnityEngine
{
    public class WWW
    {
        internal WWW(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}

namespace UniRx
{
    public static class ObservableWWW
    {
        private static readonly HttpClient _Client = new HttpClient();

        // GAME_WEB_ORIGIN, when set, replaces the url's scheme, host and port. The response (or the
        // error, also for a non-success status) is queued and delivered by the next FrameScheduler.Tick.
        public static IObservable<UnityEngine.WWW> GetWWW(string url)
        {
            return Rx.Create<UnityEngine.WWW>(o =>
            {
                var cancel = new CancellationTokenSource();
                var inbox = FrameScheduler.Inbox;
                var target = Redirect(url);
                Task.Run(async () =>
                {
                    Action deliver;
                    try
                    {
                        using (var response = await _Client.GetAsync(target, cancel.Token))
                        {
                            response.EnsureSuccessStatusCode();
                            var www = new UnityEngine.WWW(await response.Content.ReadAsStringAsync(cancel.Token));
                            deliver = () =>
                            {
                                o.OnNext(www);
                                o.OnCompleted();
                            };
                        }
                    }
                    catch (Exception e)
                    {
                        deliver = () => o.OnError(e);
                    }
                    inbox.Enqueue(() =>
                    {
                        if (!cancel.IsCancellationRequested)
                        {
                            deliver();
                        }
                    });
                });
                return Disposable.Create(cancel.Cancel);
            });
        }

        private static string Redirect(string url)
        {
            var origin = Environment.GetEnvironmentVariable("GAME_WEB_ORIGIN");
            if (string.IsNullOrEmpty(origin) || !Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return url;
            }
            return origin.TrimEnd('/') + uri.PathAndQuery;
        }
    }
}

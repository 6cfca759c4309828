// The phone stand-in: no MAUI platform, Android SDK or device exists on this machine, so this plays
// the platform's part and no more. It runs the app's UI thread, hands the app the Essentials
// services, NFC reader, camera and alerts, starts the app through MauiProgram.CreateMauiApp, takes
// one command a line and prints what the phone does and what the screen shows.
using System.Collections.Concurrent;
using System.Text;
using BarcodeScanner.Mobile;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using PeldeLio;
using Plugin.NFC;
using SkiaSharp.Extended.UI.Controls;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace PhoneHost;

public sealed class Phone : IDisposable
{
    readonly UiThread _ui = new();
    readonly TextWriter _output;
    readonly StringBuilder _said = new();
    readonly Devices _devices;
    Window? _window;
    Popup? _popup;

    public Phone(TextWriter output)
    {
        _output = output;
        _devices = new Devices(this);
        _ui.Run(() =>
        {
            DispatcherProvider.SetCurrent(_ui);
            _devices.Install();
            CrossNFC.Current = new NfcReader();
            Methods.CameraPermissionRefused = false;
        });
    }

    public Page Top => ((NavigationPage)_window!.Page!).CurrentPage;

    /// <summary>Starts the app as the platform does, and returns what it printed.</summary>
    public string Start() => Run(() =>
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        typeof(MauiApp).Assembly.GetType("Microsoft.Maui.MauiContextExtensions")!
            .GetMethod("InitializeAppServices")!.Invoke(null, [mauiApp]);
        var services = new ServiceCollection()
            .AddKeyedSingleton<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", (_, _) => Alert)
            .BuildServiceProvider();
        var context = new MauiContext(services);
        var app = mauiApp.Services.GetRequiredService<IApplication>();
        _window = (Window)app.CreateWindow(new ActivationState(context));
        _window.Handler = new WindowHandler(context);
        _window.Page!.Handler = new ScreenHandler(this, context);
        ((IWindow)_window).Created();
        ((IWindow)_window).Activated();
    });

    /// <summary>
    /// Every alert is printed and answered at once with false, the answer of its cancel button,
    /// where on a phone the alert stays until the user taps a button.
    /// </summary>
    Task<bool> Alert(Page page, AlertArguments alert)
    {
        Print($"alert [{alert.Title}] {alert.Message} ({alert.Cancel})");
        return Task.FromResult(false);
    }

    /// <summary>Carries out one command, waits until the app is idle but for its speeches, and returns what it printed.</summary>
    public string Do(string command)
    {
        var words = command.Trim().Split(' ', 2);
        var (verb, argument) = (words[0], words.Length > 1 ? words[1] : "");
        return Run(() =>
        {
            switch (verb)
            {
                case "tap": Tap(argument); break;
                case "switch": Find<Switch>(verb, toggle => toggle.IsToggled = !toggle.IsToggled); break;
                case "pick": Find<Picker>(verb, picker => picker.SelectedIndex = picker.Items.IndexOf(argument)); break;
                case "back":
                    if (_popup != null) _popup = null;
                    else _window!.Page!.SendBackButtonPressed();
                    break;
                case "tag": CrossNFC.Current.Present(new TagInfo { Identifier = [4, 0xA2, 0x1F], Records = [new NFCNdefRecord { Message = argument }] }); break;
                case "tag-empty": CrossNFC.Current.Present(new TagInfo { Identifier = [4, 0xA2, 0x1F] }); break;
                case "tag-unreadable": CrossNFC.Current.Present(null); break;
                case "tag-unsupported": CrossNFC.Current.Present(new TagInfo { IsSupported = false }); break;
                case "nfc": CrossNFC.Current.Switch(argument == "on"); break;
                case "qr": Find<CameraView>(verb, camera => camera.Show(argument)); break;
                case "refuse-camera": Methods.CameraPermissionRefused = true; break;
                case "shake": _devices.Shake(); break;
                default: Print($"unknown command: {verb} (the README lists the commands)"); break;
            }
        });
    }

    string Run(Action action)
    {
        _said.Clear();
        _ui.Run(action);
        if (_window != null)
            Print(Screen());
        return _said.ToString();
    }

    internal void Print(string line)
    {
        _said.AppendLine(line);
        _output.WriteLine(line);
    }

    IEnumerable<IVisualTreeElement> Shown() =>
        (_popup?.Content ?? (IVisualTreeElement)Top).GetVisualTreeDescendants();

    void Find<T>(string verb, Action<T> use)
    {
        if (Shown().OfType<T>().FirstOrDefault() is { } control)
            use(control);
        else
            Print($"nothing to {verb}: no {typeof(T).Name} on the screen");
    }

    internal Task Speech(CancellationToken token) => _ui.Speech(token);

    void Tap(string target)
    {
        foreach (var element in Shown())
        {
            if (element is Button button && (button.Text ?? "") == target)
                button.SendClicked();
            else if (element is ImageButton image && Image(image.Source) == target)
                image.SendClicked();
            else
                continue;
            return;
        }
        Print($"nothing to tap: {target}");
    }

    static string Place(Location location) => $"{location.Latitude:0.#####},{location.Longitude:0.#####}";

    static string? Image(ImageSource? source) => (source as FileImageSource)?.File;

    string Screen()
    {
        var screen = new StringBuilder($"== {Top.GetType().Name}: {Top.Title} ==\n");
        foreach (var element in Shown())
        {
            var line = element switch
            {
                Label label when !string.IsNullOrEmpty(label.Text) => label.Text,
                Button button => $"[{button.Text}]",
                ImageButton image => $"[{Image(image.Source)}]",
                Image image => $"image {Image(image.Source)}",
                Switch toggle => $"switch {(toggle.IsToggled ? "on" : "off")}",
                Picker picker => $"picker {picker.Title} {string.Join(", ", picker.Items)}",
                CameraView camera => $"camera {(camera.IsScanning ? "scanning" : "idle")}, torch {(camera.TorchOn ? "on" : "off")}",
                SKLottieView animation => $"animation {animation.Source}",
                Map map => $"map at {Place(map.VisibleRegion!.Center)}; pins: {string.Join("; ", map.Pins.Select(pin => $"{pin.Label} {Place(pin.Location)}"))}",
                _ => null
            };
            if (line != null)
                screen.AppendLine("  " + line);
        }
        return screen.ToString().TrimEnd();
    }

    /// <summary>
    /// Navigation finishes at once with nothing drawn: pages still without a handler get a
    /// ScreenHandler and the stack is reported done, where a platform handler would first show the
    /// new page.
    /// </summary>
    void Navigated(IStackNavigation navigation, NavigationRequest request, IMauiContext context)
    {
        foreach (var page in request.NavigationStack.Where(page => page.Handler == null))
            page.Handler = new ScreenHandler(this, context);
        navigation.NavigationFinished(request.NavigationStack);
    }

    void ShowPopup(Popup popup)
    {
        _popup = popup;
        Print("popup opens");
    }

    public void Dispose() => _ui.Dispose();

    /// <summary>A platform view for windows and pages: it draws nothing and carries out navigation and popups.</summary>
    sealed class ScreenHandler : ViewHandler<IView, object>
    {
        /// <summary>
        /// The property mapper is empty, so no property change reaches a platform view, and only
        /// the navigation and popup commands are carried out; a MAUI handler maps each property
        /// onto its native control.
        /// </summary>
        public ScreenHandler(Phone phone, IMauiContext context) : base(new PropertyMapper<IView>(), new CommandMapper<IView, ScreenHandler>
        {
            ["RequestNavigation"] = (_, view, request) => phone.Navigated((IStackNavigation)view, (NavigationRequest)request!, context),
            ["ShowPopup"] = (_, _, popup) => phone.ShowPopup((Popup)popup!),
        })
        {
            SetMauiContext(context);
        }

        protected override object CreatePlatformView() => new();
    }

    sealed class WindowHandler : ElementHandler<IWindow, object>
    {
        public WindowHandler(IMauiContext context) : base(new PropertyMapper<IWindow>())
        {
            SetMauiContext(context);
        }

        protected override object CreatePlatformElement() => new();
    }

    /// <summary>
    /// The app's UI thread: a queue that counts its work, async void methods included, so a command
    /// ends when the app is idle but for the speeches in progress.
    /// </summary>
    sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider, IDisposable
    {
        readonly BlockingCollection<Action> _queue = [];
        readonly Thread _thread;
        readonly List<(int Command, TaskCompletionSource Speech)> _speeches = [];
        int _pending, _speaking, _command;
        Exception? _failure;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { _failure ??= e; }
                    Interlocked.Decrement(ref _pending);
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>Carries out a command, then ends the speeches that earlier commands started.</summary>
        public void Run(Action action)
        {
            var command = ++_command;
            Wait(action);
            Wait(() =>
            {
                var ended = _speeches.FindAll(speech => speech.Command < command);
                _speeches.RemoveAll(speech => speech.Command < command);
                ended.ForEach(speech => speech.Speech.TrySetResult());
            });
        }

        /// <summary>A speech lasts until its token stops it or until the command after the one that started it is done.</summary>
        public Task Speech(CancellationToken token)
        {
            var speech = new TaskCompletionSource();
            Interlocked.Increment(ref _speaking);
            speech.Task.ContinueWith(_ => Interlocked.Decrement(ref _speaking), TaskContinuationOptions.ExecuteSynchronously);
            token.Register(() => speech.TrySetCanceled(token));
            _speeches.Add((_command, speech));
            return speech.Task;
        }

        void Wait(Action action)
        {
            Dispatch(action);
            var waited = System.Diagnostics.Stopwatch.StartNew();
            while (Volatile.Read(ref _pending) > Volatile.Read(ref _speaking))
            {
                if (waited.Elapsed > TimeSpan.FromSeconds(30))
                    throw new TimeoutException("The app is still busy after 30 s");
                Thread.Sleep(10);
            }
            if (Interlocked.Exchange(ref _failure, null) is { } failure)
                throw new InvalidOperationException("The app failed", failure);
        }

        public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref _pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref _pending);

        public bool IsDispatchRequired => Thread.CurrentThread != _thread;

        /// <summary>Refused once the phone is off, as the bindings of an app that was closed still try.</summary>
        public bool Dispatch(Action action)
        {
            if (_queue.IsAddingCompleted)
                return false;
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }

        /// <summary>
        /// This stub has no timers and throws, where a MAUI dispatcher returns a working
        /// IDispatcherTimer.
        /// </summary>
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();
        /// <summary>
        /// Gives this dispatcher on every thread, while MAUI's provider gives null on a thread that
        /// has no dispatcher.
        /// </summary>
        public IDispatcher GetForCurrentThread() => this;
        public void Dispose() => _queue.CompleteAdding();
    }
}

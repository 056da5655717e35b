// The host that plays the phone (no Android or iOS here): it starts the real App on its platform
// services, shows the current page as text and turns input lines into taps, typing and answers.
//   N            tap or toggle item N          N some text   type into entry N
//   back         go back                       wait S        let S seconds pass
//   manikin [M] ventilate BREATHS PRESSURE INTERVAL_MS | tilt on|off | hr BPM | stop | away | near | list
//   quit
// The data folder (database, preferences, app.log) is NEONATALIE_DATA, else ~/.neonatalie.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NeoNatalie.Live;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Switch = Xamarin.Forms.Switch;
using Zalrevel.BLE.Simulation;

namespace NeoNatalie.Host
{
    public class Phone
    {
        public readonly UiThread Ui = new UiThread();
        public SimulatedAdapter Adapter { get; private set; }
        public App App { get; private set; }
        public object PendingDialog { get; private set; }
        public List<string> Dialogs { get; } = new List<string>();

        public static void UseDataFolder(string folder)
        {
            Directory.CreateDirectory(Path.Combine(folder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", folder);
        }

        public Task Start() => Ui.Run(() =>
        {
            var platform = new HostPlatform(Ui);
            Device.PlatformServices = platform;
            Device.Info = new HostDeviceInfo();
            // The idiom is fixed to Phone here, so App.IsPhone is always true, where a real device
            // reports its own idiom.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, alert) => Show(alert,
                $"ALERT {alert.Title}: {alert.Message}" + (alert.Accept != null ? $"  [1] {alert.Accept}  [2] {alert.Cancel}" : $"  [1] {alert.Cancel}")));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, sheet) => Show(sheet,
                "CHOOSE " + string.Join("  ", Choices(sheet).Select((c, i) => $"[{i + 1}] {c}"))));
            Adapter = new SimulatedAdapter(
                new SimulatedManikin("NeoNatalie A", "AA:00:00:00:00:01", new Version(1, 2, 0, 5), -55),
                new SimulatedManikin("NeoNatalie B", "AA:00:00:00:00:02", new Version(1, 1, 0, 3), -80));
            App = new App(new PlatformInitializer(Adapter));
            App.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName != nameof(Application.MainPage)) return;
                if (App.MainPage is NavigationPage navigation)
                {
                    navigation.Pushed += (__, ___) => ShowCurrentPage();
                    navigation.Popped += (__, ___) => ShowCurrentPage();
                    navigation.PoppedToRoot += (__, ___) => ShowCurrentPage();
                }
                ShowCurrentPage();
            };
        });

        /// <summary>The page now on screen gets Appearing, the one it covers Disappearing, as a platform does.</summary>
        private void ShowCurrentPage()
        {
            if (CurrentPage == _shownPage) return;
            ((IPageController)_shownPage)?.SendDisappearing();
            _shownPage = CurrentPage;
            ((IPageController)_shownPage)?.SendAppearing();
        }

        private Page _shownPage;

        private void Show(object dialog, string text)
        {
            PendingDialog = dialog;
            Dialogs.Add(text);
            Console.WriteLine(text);
        }

        private static List<string> Choices(ActionSheetArguments sheet)
            => new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(c => c != null).ToList();

        public Page CurrentPage => (App.MainPage as NavigationPage)?.CurrentPage ?? App.MainPage;

        /// <summary>Answers the open alert or action sheet with choice N (1-based).</summary>
        public void Answer(int choice)
        {
            switch (PendingDialog)
            {
                case AlertArguments alert:
                    // An alert without an accept button answers false whatever the number; with
                    // one, only choice 1 answers true and any other number answers false.
                    alert.SetResult(alert.Accept != null && choice == 1);
                    break;
                case ActionSheetArguments sheet:
                    // A number with no matching choice answers null.
                    sheet.SetResult(Choices(sheet).ElementAtOrDefault(choice - 1));
                    break;
            }
            PendingDialog = null;
        }

        /// <summary>The page as text lines; interactive items get numbers.</summary>
        public List<string> Render(List<object> items)
        {
            var lines = new List<string>();
            var page = CurrentPage;
            if (page == null) return lines;
            // Set by hand because no renderer is attached here; on a phone the platform sets it
            // when it gives the page a renderer.
            page.IsPlatformEnabled = true;
            lines.Add($"== {page.Title ?? page.GetType().Name} ==");
            Walk(page is ContentPage content ? content.Content : null, lines, items);
            return lines;
        }

        private static void Walk(Element element, List<string> lines, List<object> items)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            string Number(object item) { items.Add(item); return $"[{items.Count}]"; }
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var texts = new List<string>();
                CollectTexts(view, texts);
                lines.Add($"{Number(view)} {(texts.Any() ? string.Join(" ", texts) : "(icon)")}");
                return;
            }
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(text) && text.All(c => c < '\uE000')) lines.Add(text);
                    return;
                case Button button:
                    lines.Add($"{Number(button)} <{button.Text}>{(button.IsEnabled ? "" : " (disabled)")}");
                    return;
                case Entry entry:
                    lines.Add($"{Number(entry)} entry \"{entry.Text}\" ({entry.Placeholder})");
                    return;
                case Editor editor:
                    lines.Add($"{Number(editor)} editor \"{editor.Text}\" ({editor.Placeholder})");
                    return;
                case Switch @switch:
                    lines.Add($"{Number(@switch)} switch {(@switch.IsToggled ? "on" : "off")}");
                    return;
                case ProgressBar bar:
                    lines.Add($"progress {bar.Progress:P0}");
                    return;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (var i = 0; i < cells.Count; i++)
                    {
                        var texts = new List<string>();
                        if (cells[i] is ViewCell cell) CollectTexts(cell.View, texts);
                        var marked = cells[i] is ViewCell c && Highlighted(c.View) ? "* " : "";
                        lines.Add($"{Number((list, i))} {marked}{string.Join(" | ", texts)}");
                    }
                    return;
                case OxyPlot.Xamarin.Forms.PlotView plot when plot.Model != null:
                    foreach (var series in plot.Model.Series.OfType<OxyPlot.Series.LineSeries>())
                        lines.Add($"graph series ({series.YAxisKey}): {series.Points.Count} points, max {(series.Points.Any() ? series.Points.Max(p => p.Y) : 0)}");
                    foreach (var band in plot.Model.Annotations.OfType<OxyPlot.Annotations.RectangleAnnotation>())
                        lines.Add($"graph band {band.Text}: {band.MinimumX:0.#}s-{band.MaximumX:0.#}s");
                    return;
                case AbsoluteLayout layout when layout.Children.OfType<Image>().Any():
                    lines.Add("graph action icons at x " + string.Join(", ", layout.Children.OfType<Image>().Select(i => $"{AbsoluteLayout.GetLayoutBounds(i).X:0}")));
                    return;
            }
            foreach (var child in ((IElementController)element)?.LogicalChildren ?? Enumerable.Empty<Element>())
                Walk(child, lines, items);
        }

        /// <summary>A selected row shows its colour; the text marks it with a star.</summary>
        private static bool Highlighted(Element element)
            => element is VisualElement v && v.BackgroundColor != Color.Default && v.BackgroundColor != Color.White
               || ((IElementController)element).LogicalChildren.Any(Highlighted);

        private static void CollectTexts(Element element, List<string> texts)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            if (element is Label label && !string.IsNullOrWhiteSpace(label.Text) && label.Text.All(c => c < '\uE000')) texts.Add(label.Text);
            foreach (var child in ((IElementController)element).LogicalChildren) CollectTexts(child, texts);
        }

        /// <summary>Taps, toggles or types into a numbered item.</summary>
        public static void Use(object item, string text)
        {
            switch (item)
            {
                case Button button when button.IsEnabled:
                    ((IButtonController)button).SendClicked();
                    break;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap:
                    tap.SendTapped(view);
                    break;
                case Entry entry:
                    entry.Text = text;
                    break;
                case Editor editor:
                    editor.Text = text;
                    break;
                case Switch @switch:
                    @switch.IsToggled = !@switch.IsToggled;
                    break;
                case ValueTuple<ListView, int> row:
                    row.Item1.NotifyRowTapped(row.Item2, null);
                    break;
            }
        }
    }

    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("NEONATALIE_DATA")
                       ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".neonatalie");
            Phone.UseDataFolder(data);
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(data, "app.log")));
            Trace.AutoFlush = true;

            var phone = new Phone();
            await phone.Start();
            var items = new List<object>();
            await Settle(phone, items);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit") break;
                if (line.Length == 0) continue;
                Console.WriteLine($"> {line}");
                try
                {
                    await Execute(phone, items, line);
                }
                catch (Exception exception)
                {
                    Console.WriteLine($"! {exception.Message}");
                }
                await Settle(phone, items);
            }
        }

        private static async Task Settle(Phone phone, List<object> items)
        {
            await Task.Delay(600);
            var lines = await phone.Ui.Run(() => { items.Clear(); return Task.FromResult(phone.Render(items)); });
            Console.WriteLine(string.Join(Environment.NewLine, lines));
        }

        private static async Task Execute(Phone phone, List<object> items, string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (phone.PendingDialog != null && int.TryParse(words[0], out var choice))
            {
                await phone.Ui.Run(() => phone.Answer(choice));
                return;
            }
            switch (words[0])
            {
                case "back":
                    await phone.Ui.Run(() => phone.CurrentPage.Navigation.PopAsync());
                    return;
                case "wait":
                    await Task.Delay(TimeSpan.FromSeconds(double.Parse(words[1])));
                    return;
                case "manikin":
                    await phone.Ui.Run(() => Manikin(phone, words.Skip(1).ToArray()));
                    return;
            }
            if (int.TryParse(words[0], out var number) && number >= 1 && number <= items.Count)
            {
                var text = line.Substring(words[0].Length).Trim();
                await phone.Ui.Run(() => Phone.Use(items[number - 1], text));
                return;
            }
            Console.WriteLine("! unknown command");
        }

        private static async Task<bool> Manikin(Phone phone, string[] words)
        {
            var manikins = phone.Adapter.Manikins;
            var manikin = manikins.FirstOrDefault(m => m.State == Zalrevel.BLE.DeviceState.Connected) ?? manikins[0];
            if (words.Length > 0 && int.TryParse(words[0], out var index))
            {
                manikin = manikins[index - 1];
                words = words.Skip(1).ToArray();
            }
            int Arg(int i) => int.Parse(words[i]);
            switch (words.FirstOrDefault())
            {
                case "ventilate": await manikin.Ventilate(Arg(1), Arg(2), Arg(3)); break;
                case "tilt": manikin.TiltHead(words[1] == "on"); break;
                case "hr": manikin.SetHeartRate(Arg(1)); break;
                case "stop": manikin.Stop(); break;
                case "away": manikin.GoOutOfRange(); break;
                case "near": manikin.ComeBackInRange(); break;
                default:
                    foreach (var (m, i) in manikins.Select((m, i) => (m, i)))
                        Console.WriteLine($"manikin {i + 1}: {m.DisplayName} firmware {m.Firmware} signal {m.SignalStrength} {m.State}{(m.InRange ? "" : " out of range")}");
                    break;
            }
            return true;
        }
    }
}

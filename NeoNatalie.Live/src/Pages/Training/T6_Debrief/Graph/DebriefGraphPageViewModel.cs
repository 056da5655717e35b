/*
 * Sizes a debrief chart of a training session to the screen and overlays a marker for each
 * scenario action along its time axis. The constructor builds the plot model from the base class's
 * session summary and keeps its time axis. The page must hand over its icon layout before any
 * markers appear. Refresh runs on each navigation to the page: it resizes the chart and resets the
 * time axis, then half a second later redraws the markers on the main thread from the plot area's
 * rendered width.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Images.Activities;
using OxyPlot;
using OxyPlot.Axes;
using Prism.Navigation;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief.Graph
{
    public class DebriefGraphPageViewModel : BaseDebriefPageViewModel
    {
        public DebriefGraphPageViewModel(INavigationService navigationService, LearnerService learnerService, SessionManager sessionManager, TimeOutService timeOutService) :
            base(navigationService, sessionManager, learnerService, timeOutService)
        {
            GraphModel = GraphModelCreator.CreateGraphModel(SessionSummary);
            // First throws if no axis carries the key; GraphModelCreator always adds one with
            // TimeAxisKey, so this finds the bottom time axis.
            _timeAxis = GraphModel.Axes.First(a => a.Key == GraphModelCreator.TimeAxisKey);
        }

        public void PassIconsLayoutFromPage(AbsoluteLayout icons)
        {
            _iconsLayout = icons;
            // Markers are drawn only by the delayed step in Refresh, so a layout passed here stays
            // empty until then.
            ResetAxisAndRefresh();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            Refresh();
        }

        public void Refresh()
        {
            ScaleGraphViewsToScreenSize();
            ResetAxisAndRefresh();
            // The delay gives the plot time to render, because PlotArea and the axis screen
            // coordinates are filled in by rendering and EstimateTimeAxisLength treats zero values
            // as not yet known. Layout children are changed back on the main thread.
            Task.Delay(500)
                .ContinueWith(_ => Device.InvokeOnMainThreadAsync(DrawActionIcons));
        }

        private void ScaleGraphViewsToScreenSize()
        {
            var isPhone = App.IsPhone;
            // Example: a phone screen 400 wide gives a graph 400 - 2*10 = 380 wide and, after
            // truncation, 380 / 1.618 = 234 high.
            var horizontalOffset = isPhone
                ? 10
                : 30;
            GraphWidth = (int) App.ScreenWidth - 2 * horizontalOffset;
            GraphHeight = (int)(GraphWidth / 1.618); // Golden ratio, holy golden ratio!
            RaisePropertyChanged(nameof(GraphWidth));
            RaisePropertyChanged(nameof(GraphHeight));
            GraphModel.InvalidatePlot(false);
            RaisePropertyChanged(nameof(GraphModel));
        }
        
        private void DrawActionIcons()
        {
            if (_iconsLayout == null)
            {
                return;
            }

            // Integer division: a graph 234 high gives a marker strip 29 high, and ticks and icons
            // half that, 14.5.
            ActionHeight = GraphHeight / GraphToActionHeightScaleFactor;
            ActionWidth = (int)GraphModel.PlotArea.Width;
            RaisePropertyChanged(nameof(ActionHeight));
            RaisePropertyChanged(nameof(ActionWidth));
            
            // Old markers are cleared before the length check, so a plot that has not rendered yet
            // leaves the strip empty rather than stale.
            _iconsLayout.Children.Clear();
            var timeAxisLength = EstimateTimeAxisLength();
            if (!timeAxisLength.HasValue)
            {
                return;
            }
            
            var height = ActionHeight / 2.0;
            var iconSize = new Size(height, height);

            var sessionDurationInMs = SessionSummary.Duration.TotalMilliseconds;
            // Pixels per millisecond. A 300 wide plot area over a 60000 ms session gives 0.005, so
            // an action stamped 30000 sits 150 from the left.
            var scaleFactor = ActionWidth / sessionDurationInMs;

            foreach (var scenarioAction in SessionSummary.ScenarioActions)
            {
                var imageSource = ActivitiesImages.GetImageSourceFromActionType(scenarioAction.Action);

                var horizontalOffset = scenarioAction.TimeStamp * scaleFactor;

                // A black tick one unit wide runs from the top of the strip down to half its
                // height.
                _iconsLayout.Children.Add(new BoxView { BackgroundColor = Color.Black },
                    new Rectangle(horizontalOffset, 0, 1, height), AbsoluteLayoutFlags.None);

                // Centers the icon horizontally on the tick and places it directly below it.
                var labelLeft = horizontalOffset - height / 2;
                _iconsLayout.Children.Add(new Image { Source = imageSource },
                    new Rectangle(new Point(labelLeft, height), iconSize), AbsoluteLayoutFlags.None);
            }
        }

        /// <summary>
        /// Returns the rendered width of the time axis. It falls back to the plot area width, or
        /// returns null when neither has been laid out yet.
        /// </summary>
        private double? EstimateTimeAxisLength()
        {
            if (_timeAxis != null)
            {
                if (_timeAxis.ScreenMax.X > 0)
                {
                    return _timeAxis.ScreenMax.X - _timeAxis.ScreenMin.X;    
                }
            }

            if (GraphModel.PlotArea.BottomRight.X > 0)
            {
                return GraphModel.PlotArea.BottomRight.X - GraphModel.PlotArea.BottomLeft.X;
            }

            return default;
        }

        public int GraphHeight { get; private set; }
        public int GraphWidth { get; private set; }
        public int ActionHeight { get; private set; }
        public int ActionWidth { get; private set; }
        public PlotModel GraphModel { get; }
        
        private void ResetAxisAndRefresh()
        {
            if (GraphModel == null)
            {
                return;
            }
            if (_timeAxis == null)
            {
                return;
            }
            // Pins the left end of the time axis at zero, the session start.
            _timeAxis.Minimum = 0;
            GraphModel.InvalidatePlot(false);
        }

        private readonly Axis _timeAxis;
        private AbsoluteLayout _iconsLayout;
        private const int GraphToActionHeightScaleFactor = 8; // higher -> lower icons
        private const int DefaultMajorTickSize = 7;
    }
}

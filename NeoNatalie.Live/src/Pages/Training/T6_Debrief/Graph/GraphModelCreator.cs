/*
 * Builds the OxyPlot chart of a session. Ventilation pressure is plotted on a left axis and heart
 * rate on a right axis, both against a shared bottom time axis in seconds, with shaded bands for
 * airway status periods. CreateGraphModel stores the summary in a static field that the series and
 * annotation helpers read, so they depend on it being set first. Each series is bound to its axes
 * by key and colored from its y axis. The bands are drawn against the heart rate axis range.
 */
using System;
using System.Linq;
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Localization;
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief.Graph
{
    public static class GraphModelCreator
    {
        private static readonly OxyColor HeartRateColor = OxyColor.Parse("#9932CC");
        private static readonly OxyColor PressureColor = OxyColor.Parse("#4682B4");
        public const string TimeAxisKey = "time";

        /// <summary>
        /// Shared across calls. Each CreateGraphModel overwrites it, and the helpers read whichever
        /// summary was set last.
        /// </summary>
        private static SessionSummary _sessionSummary;
        public static PlotModel CreateGraphModel(SessionSummary sessionSummary)
        {
            _sessionSummary = sessionSummary;

            var sessionDuration = sessionSummary.Duration;
            var timeAxis = new TimeSpanAxis
            {
                Title = AppResources.TimeAxis,
                Key = TimeAxisKey,
                Position = AxisPosition.Bottom,
                AbsoluteMinimum = 0,
                MajorStep = Plotting.GetTickInterval(sessionDuration),
                StringFormat = "m:ss",
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            var pressureAxis = new LinearAxis
            {
                Title = AppResources.VentilationPressureAxis,
                Key = "pressure",
                Position = AxisPosition.Left,
                TitleColor = PressureColor,
                AxislineColor = PressureColor,
                TextColor = PressureColor,
                AbsoluteMinimum = 0,
                IsPanEnabled = false,
                IsZoomEnabled = false,
            };
            // This fixed 50–200 range also sets the height of every airway band, because the bands
            // take their vertical limits from this axis.
            var heartRateAxis = new LinearAxis
            {
                Title = AppResources.HeartRateAxis,
                Key = "heartRate",
                Position = AxisPosition.Right,
                TitleColor = HeartRateColor,
                AxislineColor = HeartRateColor,
                TextColor = HeartRateColor,
                Minimum = 50,
                Maximum = 200,
                IsPanEnabled = false,
                IsZoomEnabled = false
            };
            
            var ventilationStarted = sessionSummary.VentilationStarted;
            var sessionStart = sessionSummary.SessionStart;
            
            // Pressure samples are counted from ventilation start, so their times are shifted by
            // its offset from session start. With no recorded start the difference is null and the
            // shift is zero.
            var delaySinceSessionStart = ventilationStarted - sessionStart;
            var startingPressureDelay = delaySinceSessionStart ?? TimeSpan.Zero;
            var pressureSeries = MakePressureSeries(startingPressureDelay.TotalSeconds);
            var heartRateSeries = MakeHeartRateSeries();

            AssignSeriesToAxes(pressureSeries, timeAxis, pressureAxis);
            AssignSeriesToAxes(heartRateSeries, timeAxis, heartRateAxis);
            var plotModel = new PlotModel
            {
                Axes =
                {
                    timeAxis, pressureAxis, heartRateAxis
                }
            };
            plotModel.Series.Add(pressureSeries);
            plotModel.Series.Add(heartRateSeries);
            
            AddAnnotationsToModel(plotModel, timeAxis, heartRateAxis);

            return plotModel;
        }

        private static double TimestampToAxisValue(int timestampInMs, double delayInSeconds = 0)
        {
            // Example: 2500 ms with a 5 s delay gives 7.5 on the time axis.
            return delayInSeconds + timestampInMs / 1000.0;
        }

        private static LineSeries MakeHeartRateSeries()
        {
            var dataPoints = new LineSeries();
            // Heart rate timestamps are plotted unshifted, measured from session start.
            foreach (var heartRateSample in _sessionSummary.HeartRateSamples)
            {
                var xValue = TimestampToAxisValue(heartRateSample.TimeStamp);
                dataPoints.Points.Add(new DataPoint(xValue, heartRateSample.HeartRate));
            }

            return dataPoints;
        }

        private static LineSeries MakePressureSeries(double delay)
        {
            var dataPoints = new LineSeries();
            var halvedPressures = _sessionSummary.VentilationPressures.Select(p => p / 2.0).ToList();
            var count = halvedPressures.Count;
            var interval = _sessionSummary.VentilationPressureSampleInterval;
            var currentTime = 0;
            // Samples are evenly spaced from the delay. With a 100 ms interval and a 5 s delay,
            // index 3 falls at 300 ms and plots at 5.3 s.
            for (var index = 0; index < count; index++)
            {
                var xValue = TimestampToAxisValue(currentTime, delay);
                dataPoints.Points.Add(new DataPoint(xValue, halvedPressures[index]));
                currentTime += interval;
            }

            return dataPoints;
        }
        
        private static void AssignSeriesToAxes(LineSeries series, TimeSpanAxis xAxis, LinearAxis yAxis)
        {
            series.XAxisKey = xAxis.Key;
            series.YAxisKey = yAxis.Key;
            // The line takes its axis's text color, so each line matches the axis it is read
            // against.
            series.Color = yAxis.TextColor;
        }

        private static void AddAnnotationsToModel(PlotModel model,
            TimeSpanAxis xAxis, LinearAxis yAxis)
        {
            var samples = _sessionSummary.AirwaySamples;
            if (!samples.Any())
            {
                return;
            }

            // Counts the bands added so far; the count staggers their label heights.
            var addedAnnotations = 0;
            var firstSample = samples.First();
            var lastStatus = firstSample.CombinedAirwayStatus;
            // Samples are walked as runs of equal status. A band opens at the first sample of each
            // run and is closed at the next change of status or at the session end.
            var annotation = MakeAnnotation(firstSample.TimeStamp, lastStatus);

            RectangleAnnotation MakeAnnotation(int startTimeStamp, CombinedAirwayStatus newStatus)
            {
                return new RectangleAnnotation
                {
                    Text = TextResolver.GetAirwayStatusAnnotation(newStatus),
                    Fill = Plotting.GetColorForAirwayStatus(newStatus),
                    MinimumX = TimestampToAxisValue(startTimeStamp),
                    MinimumY = yAxis.Minimum,
                    MaximumY = yAxis.Maximum,
                    XAxisKey = xAxis.Key,
                    YAxisKey = yAxis.Key,
                };
            }
            void CloseAnnotation(double endTime)
            {
                annotation.MaximumX = endTime;
                // The horizontal midpoint of the band, used as the label's x value.
                var textX = annotation.MinimumX + (annotation.MaximumX - annotation.MinimumX)/2;
                var baseY = 100;
                // Labels cycle through six heights, 100 to 150 in steps of 10, so successive
                // labels sit at different heights; the seventh band returns to 100.
                var offset = 1.0 * (addedAnnotations % 6) * 10;
                var yTextPosition = baseY + offset;
                annotation.TextPosition = new DataPoint(textX, yTextPosition);
                model.Annotations.Add(annotation);
                addedAnnotations++;
            }
  
            for (var i = 1; i < samples.Count; i++)
            {
                var sample = samples[i];

                // An unchanged status extends the open band.
                if (sample.CombinedAirwayStatus == lastStatus)
                {
                    continue;
                }

                var currentTimeStamp = sample.TimeStamp;
                // When Plotting.ShouldAnnotate rejects the previous status, its band is never
                // added to the model, but its run still ends at this sample.
                if(Plotting.ShouldAnnotate(lastStatus))
                {
                    CloseAnnotation(TimestampToAxisValue(currentTimeStamp));
                }

                lastStatus = sample.CombinedAirwayStatus;
                annotation = MakeAnnotation(currentTimeStamp, lastStatus);
            } 
            // Add the last annotation using the session summary duration 
            if(Plotting.ShouldAnnotate(lastStatus))
            {
                // Example: statuses A at 0 ms, B at 2500 ms and A at 4000 ms in a 6 s session give
                // bands A 0–2.5, B 2.5–4 and A 4–6 s. Each band is kept only if its status is
                // annotated.
                CloseAnnotation(_sessionSummary.Duration.TotalSeconds);
            }

        }
    }
}

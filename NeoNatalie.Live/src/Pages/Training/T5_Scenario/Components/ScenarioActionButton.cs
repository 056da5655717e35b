/*
 * Builds a tappable scenario action tile: an icon, an action description and a press count inside
 * a shadowed white frame, with a green overlay frame in the same grid cell. On each swipe or tap
 * the count goes up, NewScenarioActionRegistered fires with the action type, and the overlay
 * briefly flashes. Breathing actions also turn the tile grey.
 */
using System;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Images.Activities;
using NeoNatalie.Live.Styles;
using NewbornTraining.Common.Models.Enums;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T5_Scenario.Components
{
	public class ScenarioActionButton : ContentView
	{
		public event EventHandler<ActionType> NewScenarioActionRegistered;

		readonly Frame _buttonFrame;
		readonly Frame _pushedFrame;

		/// <summary>
		/// Counts presses for the lifetime of this control; Reset does not clear it or the count
		/// label.
		/// </summary>
		int _numberOfTimesPressed;

		public ScenarioActionButton(
			ActionType activityType,
			double symbolSize,
			double fontSize)
		{
			var stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
			var icon = new Image { Source = ActivitiesImages.GetImageSourceFromActionType(activityType), WidthRequest = symbolSize, HeightRequest = symbolSize };
			icon.Margin = new Thickness(App.IsPhone ? 4 : symbolSize / 3.0, 0, 0, 0);
			icon.HorizontalOptions = LayoutOptions.Start;
			stackLayout.Children.Add(icon);

			var actionLabel = new Label
			{
				Text = TextResolver.GetActionDescription(activityType),
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = fontSize,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center,
				TextColor = NeoColors.DarkGrey
			};
			stackLayout.Children.Add(actionLabel);

			// Starts as a single blank and is replaced by the press count on the first tap.
			var countLabel = new Label
			{
				Text = " ",
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.End,
				FontSize = fontSize,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalOptions = LayoutOptions.Center,
				TextColor = NeoColors.Grey,
				Padding = new Thickness(0, 0, symbolSize / 2.0, 0)
			};
			stackLayout.Children.Add(countLabel);

			_buttonFrame = new Frame
			{
				Content = stackLayout,
				Visual = VisualMarker.Material,
				Padding = 0,
				HasShadow = true,
				BackgroundColor = Color.White,
				HeightRequest = symbolSize * 2.0
			};

			var listener = new MicroSwipeOrTapListener(_buttonFrame, App.ScreenWidth);
			// The handler reads _pushedFrame, which is assigned further down; this works because
			// the handler only runs on a tap, after the constructor has finished.
			listener.MicroSwipeOrTapHasHappened += async (sender, args) =>
			{
				_numberOfTimesPressed++;
				countLabel.Text = _numberOfTimesPressed.ToString();
				NewScenarioActionRegistered?.Invoke(this, activityType);
				// Opacity is zeroed before showing the overlay so the flash fades in from
				// transparent: 50 ms up to 0.8, then 350 ms back to 0.
				_pushedFrame.Opacity = 0;
				_pushedFrame.IsVisible = true;
				await _pushedFrame.FadeTo(0.8, 50);
				// The grey stays after the flash until Reset changes the background.
				if (activityType == ActionType.Breathing)
					_buttonFrame.BackgroundColor = Color.LightGray;
				await _pushedFrame.FadeTo(0, 350);
				_pushedFrame.IsVisible = false;
			};

			_pushedFrame = new Frame
			{
				Content = new Label { Text = " " },
				Margin = 0,
				Padding = 0,
				BackgroundColor = NeoColors.LGHGreen,
				HasShadow = false,
				IsVisible = false,
				CornerRadius = 0,
				IsClippedToBounds = true
			};

			var grid = new Grid
			{
				RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
				ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
			};
			grid.Children.Add(_buttonFrame, 0, 0);
			// Added second so the overlay draws on top of the button frame in the same cell.
			grid.Children.Add(_pushedFrame, 0, 0);

			Content = grid;
		}

		/// <summary>
		/// Sets the background to WhiteSmoke, not the initial White, on the main thread so callers
		/// on any thread can use it.
		/// </summary>
		internal void Reset() => Device.BeginInvokeOnMainThread(() => { _buttonFrame.BackgroundColor = Color.WhiteSmoke; });
	}
}

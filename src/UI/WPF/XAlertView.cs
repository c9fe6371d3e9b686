/*
 * Shows an alert in a borderless, transparent window sized to its presenter, holding a mask and a
 * centred card with a mode band, custom views, title, message and buttons. Open first finishes any
 * alert already showing, then records the new alert and window. Every way out ends in Finish,
 * which clears that state, unhooks custom-button handlers, empties the panels that hold custom
 * views and reports the button number to Closed and ClosedAsync. A cancel reports -1.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
	/// <summary>
	/// Shows one Alert at a time in a borderless window that covers its presenter.
	/// </summary>
	public class XAlertView : IAlertView
	{
		/// <summary>
		/// The instance is created on first access, and every alert goes through it, so only one
		/// alert can be open at a time.
		/// </summary>
		static XAlertView instance;
		public static XAlertView Instance => instance ?? (instance = new XAlertView());

		Alert alert;
		Window window;
		readonly List<Panel> panels = new List<Panel>();
		/// <summary>
		/// Each pair holds a custom button view and the handler Open attached to it, so Finish can
		/// remove that same delegate from the view's Actioned.
		/// </summary>
		readonly List<(IButtonView view, EventHandler handler)> customButtonHandlers = new List<(IButtonView, EventHandler)>();

		public bool IsOpen => window != null;

		XAlertView()
		{
		}

		public void Open(Alert alert, Window presenter, Alert.Configuration configuration)
		{
			// Finish ignores a null window, so with nothing open this does nothing; otherwise the
			// showing alert is reported as cancelled with -1 before the new one is built.
			Finish(this.window, -1);

			var content = new StackPanel();
			var card = new Border
			{
				Background = Brush(configuration.BackgroundColour),
				CornerRadius = new CornerRadius(configuration.CornerRadius),
				Margin = new Thickness(20),
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
				Child = content
			};
			// A width of zero or less leaves MaxWidth unset, so the card grows with its content.
			if (configuration.MaximumWidth > 0)
			{
				card.MaxWidth = configuration.MaximumWidth;
			}

			var root = new Grid { Background = Brush(configuration.MaskColour) };
			root.Children.Add(card);
			// The window copies the presenter's position, size and maximized state and takes it as
			// Owner, so it sits over the presenter; its transparent background lets the mask
			// colour show.
			var window = new Window
			{
				Owner = presenter,
				WindowStyle = WindowStyle.None,
				AllowsTransparency = true,
				Background = Brushes.Transparent,
				ResizeMode = ResizeMode.NoResize,
				ShowInTaskbar = false,
				WindowStartupLocation = WindowStartupLocation.Manual,
				Left = presenter.Left,
				Top = presenter.Top,
				Width = presenter.ActualWidth,
				Height = presenter.ActualHeight,
				WindowState = presenter.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal,
				Content = root
			};

			content.Children.Add(ModeView(alert.Mode, configuration));
			var body = new StackPanel { Margin = new Thickness(20) };
			content.Children.Add(body);
			panels.Add(body);
			if (alert.TopCustomView != null)
			{
				// Custom views are cast to UIElement, so on WPF they must be UIElements or the
				// cast throws.
				body.Children.Add((UIElement)alert.TopCustomView);
			}
			if (!string.IsNullOrEmpty(alert.Title))
			{
				body.Children.Add(Text(alert.Title, configuration.TitleFont, configuration.TitleTextColour));
			}
			if (!string.IsNullOrEmpty(alert.Message))
			{
				body.Children.Add(Text(alert.Message, configuration.MessageFont, configuration.MessageTextColour));
			}
			if (alert.BottomCustomView != null)
			{
				body.Children.Add((UIElement)alert.BottomCustomView);
			}

			// The primary button comes first and gets number 0, and the secondary buttons follow
			// from 1; these numbers are reported on close. For example, a primary and two
			// secondaries are 0, 1 and 2.
			var buttons = new List<Alert.Button>();
			if (alert.PrimaryButton != null)
			{
				buttons.Add(alert.PrimaryButton);
			}
			buttons.AddRange(alert.SecondaryButtons);
			for (var number = 0; number < buttons.Count; number++)
			{
				body.Children.Add(ButtonView(buttons[number], number, window, configuration));
			}

			root.MouseLeftButtonDown += (sender, e) =>
			{
				// The mask catches clicks that bubble up from anywhere, and the card's IsMouseOver
				// tells them apart, so a click on the card does not cancel.
				if (alert.Cancellable && !card.IsMouseOver)
				{
					Finish(window, -1);
				}
			};
			window.PreviewKeyDown += (sender, e) =>
			{
				if (alert.Cancellable && e.Key == Key.Escape)
				{
					Finish(window, -1);
				}
			};
			// Closed by anything else, such as its owner closing: report it like a cancel.
			window.Closed += (sender, e) => Finish(window, -1, true);

			this.alert = alert;
			this.window = window;
			window.Show();
		}

		/// <summary>
		/// Closes the alert open now after the delay, on its window's dispatcher, reporting -1.
		/// </summary>
		public void Close(TimeSpan afterDelay)
		{
			// The window is captured now, so if another alert opens before the delay ends, Finish
			// sees a different current window and does nothing.
			var window = this.window;
			if (window == null)
				return;

			// The continuation may run off the UI thread, so Finish is marshalled back to the
			// window's dispatcher before it touches WPF objects.
			Task.Delay(afterDelay).ContinueWith(task => window.Dispatcher.BeginInvoke(new Action(() => Finish(window, -1))));
		}

		/// <summary>
		/// Does nothing unless the window is the open alert's, so each alert is reported once.
		/// </summary>
		void Finish(Window window, int button, bool windowClosed = false)
		{
			if (window == null || window != this.window)
				return;

			// State is cleared first, so the Closed event that window.Close raises below reaches
			// Finish again, fails the guard and returns.
			var alert = this.alert;
			this.alert = null;
			this.window = null;

			foreach (var (view, handler) in customButtonHandlers)
			{
				view.Actioned -= handler;
			}
			customButtonHandlers.Clear();
			// Frees the custom views, so the same alert can show them again.
			foreach (var panel in panels)
			{
				panel.Children.Clear();
			}
			panels.Clear();

			if (!windowClosed)
			{
				window.Hide();
				window.Close();
			}

			// The callbacks run last, after the window is gone, so they can open another alert at
			// once.
			alert.Closed?.Invoke(button);
			alert.ClosedAsync?.Invoke(button);
		}

		UIElement ButtonView(Alert.Button button, int number, Window window, Alert.Configuration configuration)
		{
			if (button.CustomView != null)
			{
				// The custom view's Actioned already runs the button's Handler.
				EventHandler handler = (sender, e) => Finish(window, number);
				button.CustomView.Actioned += handler;
				customButtonHandlers.Add((button.CustomView, handler));
				var holder = new StackPanel { Margin = new Thickness(0, 10, 0, 0) };
				holder.Children.Add((UIElement)button.CustomView);
				panels.Add(holder);
				return holder;
			}

			// A null label shows as empty text; ToUpper here uses the current culture.
			var label = button.Label ?? "";
			var view = new Button
			{
				Content = configuration.UppercaseButtonText ? label.ToUpper() : label,
				Height = configuration.ButtonHeight,
				Margin = new Thickness(0, 10, 0, 0),
				Template = ButtonTemplate(configuration.ButtonCornerRadius)
			};
			switch (button.Type)
			{
				case Alert.ButtonType.Positive:
					view.Background = Brush(configuration.PositiveButtonBackgroundColour);
					view.Foreground = Brush(configuration.PositiveButtonTextColour);
					break;
				case Alert.ButtonType.Negative:
					view.Background = Brush(configuration.NegativeButtonBackgroundColour);
					view.Foreground = Brush(configuration.NegativeButtonTextColour);
					break;
				default:
					view.Background = Brush(configuration.NeutralButtonBackgroundColour);
					view.Foreground = Brush(configuration.NeutralButtonTextColour);
					break;
			}
			ApplyFont(view, configuration.ButtonFont);
			view.Click += (sender, e) =>
			{
				// The button's Handler runs before Finish, while its alert is still the current
				// one and before Closed is reported.
				button.Handler?.Invoke();
				Finish(window, number);
			};
			return view;
		}

		static UIElement ModeView(AlertMode mode, Alert.Configuration configuration)
		{
			Colour colour, iconColour;
			string icon;
			// Progress has no icon; the null icon later selects an indeterminate progress bar
			// instead of a glyph.
			switch (mode)
			{
				case AlertMode.Progress:
					colour = configuration.ProgressModeColour;
					iconColour = configuration.ProgressModeIconColour;
					icon = null;
					break;
				case AlertMode.Success:
					colour = configuration.SuccessModeColour;
					iconColour = configuration.SuccessModeIconColour;
					icon = "\u2713";
					break;
				case AlertMode.Failure:
					colour = configuration.FailureModeColour;
					iconColour = configuration.FailureModeIconColour;
					icon = "\u2715";
					break;
				default:
					colour = configuration.InfoModeColour;
					iconColour = configuration.InfoModeIconColour;
					icon = "i";
					break;
			}

			// Only the top corners are rounded, with the card's radius, so the band follows the
			// card's upper edge.
			var band = new Border
			{
				Background = Brush(colour),
				CornerRadius = new CornerRadius(configuration.CornerRadius, configuration.CornerRadius, 0, 0),
				Height = 64
			};
			if (icon == null)
			{
				band.Child = new ProgressBar
				{
					IsIndeterminate = true,
					Foreground = Brush(iconColour),
					Background = Brushes.Transparent,
					BorderThickness = new Thickness(0),
					Height = 6,
					Margin = new Thickness(40, 0, 40, 0)
				};
			}
			else
			{
				band.Child = new TextBlock
				{
					Text = icon,
					Foreground = Brush(iconColour),
					FontSize = 32,
					FontWeight = FontWeights.Bold,
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center
				};
			}
			return band;
		}

		static TextBlock Text(string text, Font font, Colour colour)
		{
			var view = new TextBlock
			{
				Text = text,
				Foreground = Brush(colour),
				TextWrapping = TextWrapping.Wrap,
				TextAlignment = TextAlignment.Center,
				Margin = new Thickness(0, 0, 0, 10)
			};
			ApplyFont(view, font);
			return view;
		}

		static void ApplyFont(DependencyObject view, Font font)
		{
			if (font == null)
				return;

			// These are inherited TextElement properties, so the font reaches a Button's content
			// and a TextBlock alike.
			view.SetValue(TextElement.FontFamilyProperty, new FontFamily(font.FamilyName));
			view.SetValue(TextElement.FontSizeProperty, (double)font.Size);
		}

		static ControlTemplate ButtonTemplate(float cornerRadius)
		{
			// The template draws only a rounded Border bound to the button's Background, with
			// centred content, so it replaces the default button chrome and its hover and press
			// visuals.
			var border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.CornerRadiusProperty, new CornerRadius(cornerRadius));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
			var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
			presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
			presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
			border.AppendChild(presenter);
			return new ControlTemplate(typeof(Button)) { VisualTree = border };
		}

		static SolidColorBrush Brush(Colour colour)
		{
			return new SolidColorBrush(Color.FromArgb(colour.A, colour.R, colour.G, colour.B));
		}
	}
}

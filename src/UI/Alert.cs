/*
 * Describes a modal alert through settable properties or chained With/In/As builder methods: mode,
 * title, message, optional custom views, one primary and any number of secondary buttons,
 * cancellability and a close callback. Open checks that there is some text, then passes the alert
 * to one shared XAlertView together with a process-wide Configuration. OpenAsync turns the close
 * callback into a Task. Static Close and HasOpenAlert act on that shared view. Configure must run
 * before the first Open, because that first Open fixes the configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WelbeBex.Xplat.UI.WPF;

namespace WelbeBex.Xplat.UI
{
	public class Alert
	{
		public delegate void CloseHandler(int button);

		/// <summary>
		/// Set by the first Open. After that, Configure is ignored, even if that Open threw on
		/// empty text.
		/// </summary>
		static bool shown = false;

		public AlertMode Mode { get; set; }
		public string Title { get; set; }
		public string Message { get; set; }
		public IView TopCustomView { get; set; }
		public IView BottomCustomView { get; set; }
		Button primaryButton;
		public Button PrimaryButton
		{
			get
			{
				return primaryButton;
			}
			set
			{
				primaryButton = value;
				// A button whose Type was never assigned, such as one made from a plain string,
				// becomes Positive when used as primary. An explicit Neutral is kept.
				if (primaryButton != null && !primaryButton.typeSet)
				{
					primaryButton.Type = ButtonType.Positive;
				}
			}
		}

		List<Button> secondaryButtons = new List<Button>();
		public Button[] SecondaryButtons
		{
			get
			{
				// Returns a copy, so changing the returned array does not change the alert's
				// buttons.
				return secondaryButtons?.ToArray() ?? new Button[0];
			}
			set
			{
				// Copies the given buttons, and null becomes an empty list, so later
				// WithSecondaryButton calls append to this copy.
				secondaryButtons = new List<Button>(value ?? new Button[0]);
			}
		}

		public bool Cancellable { get; set; }

		/// <summary>
		/// The shared view is fetched only on first use of Instance.
		/// </summary>
		private static readonly Lazy<XAlertView> lazy = new Lazy<XAlertView>(() => XAlertView.Instance);
		internal static XAlertView Instance => lazy.Value;
		/// <summary>
		/// Checks IsValueCreated first, so asking whether an alert is open never creates the view.
		/// </summary>
		public static bool HasOpenAlert => lazy.IsValueCreated && Instance.IsOpen;

		public enum ButtonType
		{
			Neutral = 0,
			Positive,
			Negative
		}

		public class Button
		{
			private ButtonType type;
			/// <summary>
			/// Records an explicit Type assignment, even of Neutral, so the PrimaryButton setter
			/// can tell a default from a chosen type.
			/// </summary>
			internal bool typeSet = false;

			public Button()
			{ }

			public Button(IButtonView customView)
			{
				CustomView = customView;
				// The lambda reads Handler when the event fires, so a Handler assigned after
				// construction still runs. A null customView throws here.
				CustomView.Actioned += (a,b) => Handler?.Invoke();
			}

			public static implicit operator Button(string label)
			{
				// A null label converts to a null button, so assigning a null string to
				// PrimaryButton clears it.
				if (label == null)
					return null;
				return new Button { Label = label };
			}

			public ButtonType Type
			{
				get
				{
					return this.type;
				}
				set
				{
					this.type = value;
					this.typeSet = true;
				}
			}

			public string Label { get; set; }

			public IButtonView CustomView { get; }

			public Action Handler { get; set; }
		}

		public class Configuration
		{
			public float CornerRadius { get; set; } = 15;
			public Colour MaskColour { get; set; } = Colour.FromARGB(102, 0, 0, 0);
			public float MaximumWidth { get; set; } = 0;
			public Colour BackgroundColour { get; set; } = Colour.FromRGB(255, 255, 255);

			public Colour InfoModeColour { get; set; } = Colour.FromRGB(102, 102, 102);
			public Colour ProgressModeColour { get; set; } = Colour.FromRGB(102, 102, 102);
			public Colour SuccessModeColour { get; set; } = Colour.FromRGB(76, 175, 80);
			public Colour FailureModeColour { get; set; } = Colour.FromRGB(244, 67, 54);

			public Colour InfoModeIconColour { get; set; } = Colour.White;
			public Colour ProgressModeIconColour { get; set; } = Colour.White;
			public Colour SuccessModeIconColour { get; set; } = Colour.White;
			public Colour FailureModeIconColour { get; set; } = Colour.White;

			public Font TitleFont { get; set; } = null;
			public Colour TitleTextColour { get; set; } = Colour.Black;

			public Font MessageFont { get; set; } = null;
			public Colour MessageTextColour { get; set; } = Colour.Black;

			public bool UppercaseButtonText { get; set; } = false;
			public Font ButtonFont { get; set; } = null;
			public float ButtonCornerRadius { get; set; } = 10;
			public float ButtonHeight { get; set; } = 40;

			public Colour NeutralButtonBackgroundColour { get; set; } = Colour.FromRGB(136, 136, 136);
			public Colour NeutralButtonTextColour { get; set; } = Colour.FromRGB(255, 255, 255);
			public Colour PositiveButtonBackgroundColour { get; set; } = Colour.FromRGB(76, 175, 80);
			public Colour PositiveButtonTextColour { get; set; } = Colour.FromRGB(255, 255, 255);
			public Colour NegativeButtonBackgroundColour { get; set; } = Colour.FromRGB(244, 67, 54);
			public Colour NegativeButtonTextColour { get; set; } = Colour.FromRGB(255, 255, 255);
		}

		/// <summary>
		/// Set only while OpenAsync is waiting, and cleared once its result arrives.
		/// </summary>
		internal CloseHandler ClosedAsync { get; set; }
		public CloseHandler Closed { get; set; }

		#region Builder methods
		public Alert InMode(AlertMode mode)
		{
			Mode = mode;
			return this;
		}

		public Alert WithTitle(string title)
		{
			Title = title;
			return this;
		}

		public Alert WithMessage(string message)
		{
			Message = message;
			return this;
		}

		public Alert WithTopCustomView(IView topCustomView)
		{
			TopCustomView = topCustomView;
			return this;
		}

		public Alert WithBottomCustomView(IView bottomCustomView)
		{
			BottomCustomView = bottomCustomView;
			return this;
		}

		public Alert WithPrimaryButton(string label)
		{
			// Primary buttons default to Positive and secondary ones to Neutral; every overload
			// sets Type explicitly.
			return WithPrimaryButton(label, ButtonType.Positive, null);
		}

		public Alert WithPrimaryButton(string label, Action handler)
		{
			return WithPrimaryButton(label, ButtonType.Positive, handler);
		}

		public Alert WithPrimaryButton(string label, ButtonType type)
		{
			return WithPrimaryButton(label, type, null);
		}

		public Alert WithPrimaryButton(string label, ButtonType type, Action handler)
		{
			PrimaryButton = new Button
			{
				Label = label,
				Type = type,
				Handler = handler
			};
			return this;
		}

		public Alert WithSecondaryButton(string label)
		{
			return WithSecondaryButton(label, ButtonType.Neutral, null);
		}

		public Alert WithSecondaryButton(string label, Action handler)
		{
			return WithSecondaryButton(label, ButtonType.Neutral, handler);
		}

		public Alert WithSecondaryButton(string label, ButtonType type)
		{
			return WithSecondaryButton(label, type, null);
		}

		public Alert WithSecondaryButton(string label, ButtonType type, Action handler)
		{
			// Each call appends one more button; nothing replaces earlier secondary buttons.
			secondaryButtons.Add(new Button
			{
				Label = label,
				Type = type,
				Handler = handler,
			});
			return this;
		}

		public Alert AsCancellable(bool cancellable)
		{
			Cancellable = cancellable;
			return this;
		}

		public Alert WithCloseHandler(CloseHandler handler)
		{
			Closed = handler;
			return this;
		}

		#endregion

		public void Open(Window fromPresenter)
		{
			if (!shown)
			{
				shown = true;
				// If Configure was never called, a default Configuration is created here and used
				// from then on.
				if (globalConfiguration == null)
				{
					globalConfiguration = new Configuration();
				}
			}

			// Whitespace-only text counts as empty. At least one of Title or Message needs visible
			// text.
			if (string.IsNullOrWhiteSpace(Title) && string.IsNullOrWhiteSpace(Message))
			{
				throw new InvalidOperationException("At least one of the Title or Message properties must contain non-empty text.");
			}

			Instance.Open(this, fromPresenter, globalConfiguration);
		}

		public async Task<int> OpenAsync(Window fromPresenter)
		{
			var tcs = new TaskCompletionSource<int>();

			// TrySetResult ignores any close report after the first, so the awaited result is the
			// first button reported.
			ClosedAsync = (int button) => tcs.TrySetResult(button);

			Open(fromPresenter);

			var result = await tcs.Task;

			// Cleared after completion, so a later plain Open does not reach a finished
			// TaskCompletionSource.
			ClosedAsync = null;

			return result;
		}

		private static Configuration globalConfiguration;

		public static void Close()
		{
			Close(TimeSpan.Zero);
		}

		public static void Close(double afterDelayInSeconds)
		{
			// The delay is in seconds, so 1.5 becomes a TimeSpan of 1500 ms.
			Close(TimeSpan.FromSeconds(afterDelayInSeconds));
		}

		public static void Close(TimeSpan afterDelay)
		{
			Instance.Close(afterDelay);
		}

		public static void Configure(Configuration configuration)
		{
			// Runs at most once, and only before the first Open; later calls log a warning and
			// return. A null configuration throws only when the call is not ignored.
			if (globalConfiguration != null || shown)
			{
				Log.Warning("Alert.Configure() should only be called once, before any call to Show(). Ignoring this call.");
				return;
            }
			globalConfiguration = configuration ?? throw new ArgumentNullException(nameof(configuration));
		}
	}
}

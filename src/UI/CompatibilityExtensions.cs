/*
 * Maps the older window-based ShowAlert and controller-based HideAlert calls onto Alert. ShowAlert
 * builds and opens a new Alert from its parameters, while HideAlert closes the shared alert after
 * an optional delay.
 */
using System;
using System.Linq;
using System.Windows;

namespace WelbeBex.Xplat.UI
{
	public static class CompatibilityExtensions
	{
		[Obsolete("This is here for backwards compatibility with the old AlertView. New code should use the 'new Alert().Show()' or 'new Alert().ShowAsync()' alternatives.")]
		public static void ShowAlert(this Window presenter, string title, string message = null, AlertMode mode = AlertMode.Info,
			string primaryButtonTitle = null, string[] otherButtonTitles = null,
			bool cancellable = false, Alert.CloseHandler completion = null)
		{
			new Alert
			{
				// The string primary title converts implicitly: null gives no primary button, and
				// any other title becomes a Positive button. Other titles become Neutral secondary
				// buttons, and a null array leaves the secondary list empty.
				Title = title,
				Message = message,
				Mode = mode,
				PrimaryButton = primaryButtonTitle,
				SecondaryButtons = otherButtonTitles?.Select(label => (Alert.Button) label).ToArray(),
				Cancellable = cancellable,
				Closed = completion
			}
				.Open(presenter);
		}

		public static void HideAlert(this IViewController viewController)
		{
			// The controller is not used. Every overload closes the single shared alert, with the
			// delay given in seconds or as a TimeSpan.
			HideAlert(viewController, TimeSpan.Zero);
		}

		public static void HideAlert(this IViewController viewController, double afterDelay)
		{
			HideAlert(viewController, TimeSpan.FromSeconds(afterDelay));
		}

		public static void HideAlert(this IViewController viewController, TimeSpan afterDelay)
		{
			Alert.Close(afterDelay);
		}
	}
}

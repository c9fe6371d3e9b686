using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A WPF Button that calls each Actioned handler with (this, EventArgs.Empty) when clicked.
	/// </summary>
	public class XBarItem : Button
	{
		readonly List<EventHandler> actionedHandlers = new List<EventHandler>();

		public void AddActionedHandler(EventHandler handler)
		{
			actionedHandlers.Add(handler);
		}

		public void RemoveActionedHandler(EventHandler handler)
		{
			actionedHandlers.Remove(handler);
		}

		protected override void OnClick()
		{
			base.OnClick();
			foreach (var handler in actionedHandlers.ToArray())
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}

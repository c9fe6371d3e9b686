/*
 * Adds a settable custom view, and routes Actioned subscriptions through AddActionedHandler and
 * RemoveActionedHandler.
 */
using System;

namespace WelbeBex.Xplat.UI
{
	public partial class XBarButtonItem : XBarItem, IBarButtonItem
	{
		public IView CustomView { get; set; }

		public event EventHandler Actioned
		{
			add => AddActionedHandler(value);
			remove => RemoveActionedHandler(value);
		}
	}
}

/*
 * A bar button item with an optional custom view and an Actioned event.
 */
using System;

namespace WelbeBex.Xplat.UI
{
	public interface IBarButtonItem
	{
		IView CustomView { get; set; }
		event EventHandler Actioned;
	}
}

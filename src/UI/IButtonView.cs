/*
 * A view that raises Actioned; XAlertView finishes its alert on it.
 */
using System;

namespace WelbeBex.Xplat.UI
{
	public interface IButtonView : IView
	{
		event EventHandler Actioned;
	}
}

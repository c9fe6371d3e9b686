using System;
using System.Linq;

namespace WelbeBex.Xplat.UI
{
	public static class ViewFactory
	{
		/// <summary>
		/// Makes TView itself when it is a class, else a non-abstract class with a public
		/// parameterless constructor that implements it, found in the loaded assemblies.
		/// </summary>
		public static TView CreateView<TView>(ViewConfigurationDelegate<TView> configurationDelegate = null) where TView : class, IView
		{
			var viewType = typeof(TView);
			if (!viewType.IsClass || viewType.IsAbstract)
			{
				viewType = AppDomain.CurrentDomain.GetAssemblies()
					.SelectMany(assembly => assembly.GetTypes())
					.FirstOrDefault(type => type.IsClass && !type.IsAbstract && typeof(TView).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
					?? throw new InvalidOperationException($"No class with a public parameterless constructor implements {typeof(TView).FullName}.");
			}

			var view = (TView)Activator.CreateInstance(viewType);
			configurationDelegate?.Invoke(view);
			return view;
		}
	}
}

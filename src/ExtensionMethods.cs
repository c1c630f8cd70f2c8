/*
 * Adds a Refresh extension that makes a WPF element's dispatcher run its pending work
 * synchronously.
 */
namespace PRILAVIO
{
    using System.Windows;
    using System.Windows.Threading;

    using Application = System.Windows.Application;

    public static class ExtensionMethods
    {
        private static readonly System.Action EmptyDelegate = delegate { };

        public static void Refresh(this UIElement uiElement)
        {
            // Invoke blocks until this empty delegate runs, so queued work of Render priority or
            // higher goes first.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}

namespace CortexTools3
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Focus helpers for a focus scope such as a window.
    /// </summary>
    public static class EnhancedFocusScope
    {
        /// <summary>
        /// Gives the keyboard focus to the element that has the logical focus in the scope.
        /// </summary>
        public static void SetFocusOnActiveElementInScope(DependencyObject scope)
        {
            if (FocusManager.GetFocusedElement(scope) is IInputElement element)
            {
                Keyboard.Focus(element);
            }
        }
    }
}

/*
 * Converts a ClickEvent into a RoutedEvent by resolving it through RazorEngine's
 * ImpromptuInterface GetTargetContext helper. If that yields a MainMenuViewModel, the conversion
 * hands back the click event of its first most-recently-used item; otherwise it returns null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Bravilio.Mvvm.ViewModel
{
    //This class is created to pass the event to the function which is called in
    //Impromptu interface 
    //For eable the ICommand in MRU List
    sealed class ClickEvent
    {
        #region Private Variable
        /// <summary>
        /// Static, so each new ClickEvent overwrites the handler shared by all instances.
        /// </summary>
        private static Action<object, RoutedEventArgs> staticEventName;
        private static Type ActionType;
        #endregion

        #region Public Methods
        public ClickEvent(Action<object, RoutedEventArgs> currentClickEventPursue)
        {
            staticEventName = currentClickEventPursue;
        }
        #endregion

        #region Event or Override Methods
        static public implicit operator RoutedEvent(ClickEvent eventHappening)
        {
            ActionType = typeof(MainMenuViewModel);
            Boolean isNullableObj = false;
            Type t = Type.GetType("");
            object instanceToStore = RazorEngine.Compilation.ImpromptuInterface.Optimization.Util.GetTargetContext(eventHappening, ref t, ref isNullableObj);
            // Any other result, null included, falls through to return null.
            if (instanceToStore is MainMenuViewModel)
            {
                // Only the first MRU entry is read, so MRUItems must hold at least one item here.
                return (instanceToStore as MainMenuViewModel).MRUItems[0].MenuItemWhenClicked;
            }
            return null;
        }
        #endregion
    }
}

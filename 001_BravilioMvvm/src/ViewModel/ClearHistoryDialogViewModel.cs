namespace Bravilio.Mvvm.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bravilio.Mvvm.Domain;

    /// <summary>
    /// The histories the clear history dialog offers, one check box each.
    /// </summary>
    public class ClearHistoryDialogViewModel : ViewModelBase<ClearHistoryDialogViewModel>
    {
        /// <summary>
        /// The terminal command history is the one the terminal shows, so clearing it empties the
        /// terminal's list as well.
        /// </summary>
        public ClearHistoryDialogViewModel(MostRecentlyUsed terminalCommands)
        {
            foreach (MRUType type in Enum.GetValues(typeof(MRUType)))
            {
                this.Histories.Add(type == MRUType.MRUTerminalCommands ? terminalCommands : new MostRecentlyUsed(type));
            }
        }

        /// <summary>
        /// Gets the histories, each with its name and whether it is checked.
        /// </summary>
        public List<MostRecentlyUsed> Histories { get; } = new List<MostRecentlyUsed>();

        /// <summary>
        /// Clears the checked histories, in the registry too.
        /// </summary>
        public void ClearCheckedHistories()
        {
            foreach (MostRecentlyUsed history in this.Histories.Where(history => history.IsChecked))
            {
                // A history is read before it is cleared, so that its saved entries are removed.
                _ = history.Items;
                history.Clear();
            }
        }
    }
}

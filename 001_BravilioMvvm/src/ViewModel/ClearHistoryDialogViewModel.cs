namespace Bravilio.Mvvm.ViewModel
{
    using System.Collections.Generic;
    using System.Linq;
    using Bravilio.Mvvm.Domain;

    /// <summary>
    /// The histories the clear history dialog offers, one check box each.
    /// </summary>
    public class ClearHistoryDialogViewModel : ViewModelBase<ClearHistoryDialogViewModel>
    {
        private readonly MostRecentlyUsed barcodeFiles = new MostRecentlyUsed(MRUType.MRUBarcodeFiles);
        private readonly MostRecentlyUsed barcodeFolders = new MostRecentlyUsed(MRUType.MRUBarcodeFolder);

        /// <summary>
        /// The terminal command history is the one the terminal shows, so clearing it empties the
        /// terminal's list as well. The barcode folders go with the barcode files, whose name they
        /// share.
        /// </summary>
        public ClearHistoryDialogViewModel(MostRecentlyUsed terminalCommands)
        {
            this.Histories.Add(new MostRecentlyUsed(MRUType.MRUDownloadFiles));
            this.Histories.Add(terminalCommands);
            this.Histories.Add(this.barcodeFiles);
            this.Histories.Add(new MostRecentlyUsed(MRUType.MRUBarcodeStatements));
            this.Histories.Add(new MostRecentlyUsed(MRUType.MRUBarcodeOverrideCaption));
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
            var cleared = this.Histories.Where(history => history.IsChecked).ToList();
            if (this.barcodeFiles.IsChecked)
            {
                cleared.Add(this.barcodeFolders);
            }

            foreach (MostRecentlyUsed history in cleared)
            {
                history.Clear();
            }
        }
    }
}

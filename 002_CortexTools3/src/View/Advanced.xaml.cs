/*
 * Code-behind for the advanced terminal view. It follows the AdvancedViewModel set as DataContext
 * and formats each reply the model publishes. It appends that reply to a rich text box and acts on
 * clear, copy, search and focus requests, which arrive as property changes. The character display
 * radio buttons and the model's ADV_CharacterDisplay are kept in step in both directions. Property
 * changes may come from another thread, so all terminal work is marshalled to the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.ViewModel;
using ResourceLibrary.LocalResources;

namespace CortexTools3.View;

/// <summary>
/// Interaction logic for Advanced.xaml
/// </summary>
public partial class Advanced : UserControl
{
    /// <summary>
    /// Model whose PropertyChanged is subscribed; replaced and resubscribed whenever DataContext
    /// changes, and null while DataContext is not an AdvancedViewModel.
    /// </summary>
    private AdvancedViewModel viewModel;

    public Advanced()
    {
        InitializeComponent();
        // The clear button's "List" variant also empties the command history.
        ClearListButton.CommandParameter = MainWindowRes.AdvancedClearButton + "List";
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The pattern variable shadows the field, so this only starts the model's services and
        // does not set the subscribed model.
        if (DataContext is Bravilio.Mvvm.ViewModel.AdvancedViewModel viewModel)
            viewModel.InitializeServices();
    }

    /// <summary>
    /// Turns the terminal text of a reply into what the terminal shows: XML indented when asked, and
    /// the characters that can't be printed dropped (Printable), as \xNN (Hex) or by name (&lt;CR&gt;);
    /// with ASCII the codes of the reply follow on a line of their own.
    /// </summary>
    private static string FormatTerminalData(AdvancedViewModel.TerminalDataArgs args, bool showAscii)
    {
        // A null reply is treated as empty text.
        string text = args.Data ?? string.Empty;
        if (args.IsXMLFormattingMsgsEnabled)
        {
            try
            {
                // Parsing and reserialising through XDocument gives indented output; text that is
                // not one well-formed document throws and stays unchanged.
                text = XDocument.Parse(text).ToString();
            }
            catch (XmlException)
            {
                // Not a whole XML document: shown as it came.
            }
        }

        var shown = new StringBuilder();
        foreach (char c in text)
        {
            // Control characters below space and DEL count as non-printable, except CR, LF and
            // tab, which keep the line layout; characters above 0x7F pass through. In Printable
            // mode a non-printable character matches neither branch below and is dropped.
            bool printable = (c >= ' ' && c != '\x7F') || c == '\r' || c == '\n' || c == '\t';
            if (printable)
            {
                shown.Append(c);
            }
            else if (args.ADV_CharacterDisplay == AdvancedViewModel.CharacterDisplay.Hex)
            {
                // Example: character 0x02 becomes the four characters \x02.
                shown.AppendFormat("\\x{0:X2}", (int)c);
            }
            else if (args.ADV_CharacterDisplay == AdvancedViewModel.CharacterDisplay.NonPrintable)
            {
                // The cast to byte loses nothing here, since only codes below 0x20 and 0x7F reach
                // this branch; the name comes from the dictionary.
                shown.Append('<').Append(DLConstants.dicNonPrintableCodes[(byte)c]).Append('>');
            }
        }

        if (showAscii)
        {
            // The code line is built from the raw reply, not the indented XML, as two-digit
            // uppercase hex separated by spaces: the reply \x02OK\x03 gives 02 4F 4B 03.
            shown.AppendLine().Append(string.Join(" ", (args.Data ?? string.Empty).Select(c => ((int)c).ToString("X2"))));
        }

        return shown.ToString();
    }

    private void Advanced_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Detaching from the old model first keeps one subscription per model, so replies are not
        // appended twice after a switch.
        if (viewModel != null)
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        viewModel = DataContext as AdvancedViewModel;
        if (viewModel != null)
        {
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The field is set before the buttons, so if setting IsChecked raises
            // CharacterDisplay_Checked, it writes back the same mode just read.
            DisplayPrintable.IsChecked = viewModel.ADV_CharacterDisplay == AdvancedViewModel.CharacterDisplay.Printable;
            DisplayHex.IsChecked = viewModel.ADV_CharacterDisplay == AdvancedViewModel.CharacterDisplay.Hex;
            DisplayNonPrintable.IsChecked = viewModel.ADV_CharacterDisplay == AdvancedViewModel.CharacterDisplay.NonPrintable;
        }
    }

    private void CharacterDisplay_Checked(object sender, RoutedEventArgs e)
    {
        if (viewModel != null)
        {
            // Any sender other than the Hex or non-printable button selects Printable.
            viewModel.ADV_CharacterDisplay = sender == DisplayHex ? AdvancedViewModel.CharacterDisplay.Hex
                : sender == DisplayNonPrintable ? AdvancedViewModel.CharacterDisplay.NonPrintable
                : AdvancedViewModel.CharacterDisplay.Printable;
        }
    }

    /// <summary>
    /// Replies arrive on the reader's thread; the terminal is changed on its own.
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Invoke runs synchronously, so the thread raising the change waits until the terminal is
        // updated.
        Dispatcher.Invoke(() =>
        {
            switch (e.PropertyName)
            {
                case nameof(AdvancedViewModel.ADV_TerminalDataArgs):
                    // Empty replies add nothing, not even a blank line.
                    if (!string.IsNullOrEmpty(viewModel.ADV_TerminalDataArgs.Data))
                    {
                        TerminalOutput.AppendText(FormatTerminalData(viewModel.ADV_TerminalDataArgs, viewModel.ADV_ShowASCII) + Environment.NewLine);
                        TerminalOutput.ScrollToEnd();
                    }

                    break;
                case nameof(AdvancedViewModel.ADV_TerminalTabCMDs):
                    // Only ClearDisplay and Copy act here; other command values are ignored.
                    if (viewModel.ADV_TerminalTabCMDs == AdvancedViewModel.TerminalDataCMDs.ClearDisplay)
                    {
                        TerminalOutput.Document.Blocks.Clear();
                    }
                    else if (viewModel.ADV_TerminalTabCMDs == AdvancedViewModel.TerminalDataCMDs.Copy)
                    {
                        // Copies the whole terminal text, including any code lines, not just the
                        // selection.
                        Clipboard.SetText(new TextRange(TerminalOutput.Document.ContentStart, TerminalOutput.Document.ContentEnd).Text);
                    }

                    break;
                case nameof(AdvancedViewModel.ADV_SearchRichText):
                    HighlightSearchText(viewModel.ADV_SearchRichText);
                    break;
                case nameof(AdvancedViewModel.ADV_TerminalCommandGotFocus):
                    if (viewModel.ADV_TerminalCommandGotFocus)
                    {
                        SearchTermTextBox.Focus();
                    }

                    break;
            }
        });
    }

    /// <summary>
    /// Marks every place of the text in the terminal; an empty text removes the marks.
    /// </summary>
    private void HighlightSearchText(string searchText)
    {
        FlowDocument document = TerminalOutput.Document;
        // Every search first clears earlier marks across the whole document.
        new TextRange(document.ContentStart, document.ContentEnd).ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
        if (string.IsNullOrEmpty(searchText))
        {
            return;
        }

        var found = new List<TextRange>();
        // Walks each context position and searches only inside text runs, so a match is found only
        // where it lies wholly within one run.
        for (TextPointer position = document.ContentStart; position != null; position = position.GetNextContextPosition(LogicalDirection.Forward))
        {
            if (position.GetPointerContext(LogicalDirection.Forward) != TextPointerContext.Text)
            {
                continue;
            }

            string run = position.GetTextInRun(LogicalDirection.Forward);
            // Case-insensitive ordinal search; each next search starts after the previous match,
            // so matches never overlap: searching aa in aaaa marks offsets 0 and 2.
            for (int index = run.IndexOf(searchText, StringComparison.OrdinalIgnoreCase); index >= 0;
                index = run.IndexOf(searchText, index + searchText.Length, StringComparison.OrdinalIgnoreCase))
            {
                found.Add(new TextRange(position.GetPositionAtOffset(index), position.GetPositionAtOffset(index + searchText.Length)));
            }
        }

        // Marks are applied only after the walk, since setting a background can split runs and
        // change the positions the walk is using.
        foreach (TextRange range in found)
        {
            range.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Yellow);
        }
    }
}

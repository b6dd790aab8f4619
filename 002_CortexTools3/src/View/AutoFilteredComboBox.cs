namespace CortexTools3.View
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// An editable combo box that shows only the items containing the typed text, and opens its
    /// list while the text matches any.
    /// </summary>
    public class AutoFilteredComboBox : ComboBox
    {
        private TextBox editableTextBox;

        public AutoFilteredComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            StaysOpenOnEdit = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (editableTextBox != null)
            {
                editableTextBox.TextChanged -= EditableTextBox_TextChanged;
            }

            editableTextBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (editableTextBox != null)
            {
                editableTextBox.TextChanged += EditableTextBox_TextChanged;
            }
        }

        /// <summary>
        /// A chosen item sets the text as well; the list then shows every item again.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null)
            {
                Items.Filter = null;
            }
        }

        private void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SelectedItem != null && Equals(SelectedItem.ToString(), Text))
            {
                return;
            }

            string text = Text;
            Items.Filter = item => string.IsNullOrEmpty(text)
                || (item?.ToString() ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase);
            IsDropDownOpen = !string.IsNullOrEmpty(text) && !Items.IsEmpty;
        }
    }
}

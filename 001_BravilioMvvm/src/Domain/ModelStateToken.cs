using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Class to hold common values used in the <see cref="ModelStateDictionary"/> class
/// </summary>
/// <inheritdoc cref="IEnumerable"/>
/// <inheritdoc cref="IModel"/>
/// <inheritdoc cref="IEnumerator"/>
public class ModelStateToken : System.Collections.IEnumerator, System.Collections.IEnumerable, IModel
{
    private object device = default;
    private object dependencyObject = default;
    private DependencyObject bootstrapper = default;

    /// <summary>
    /// Static and shared; the order defines the enumeration sequence, and
    /// ModelStateDictionary.Values returns this same list.
    /// </summary>
    private static List<ActionDescriptor> actionOptions = new List<ActionDescriptor>()
    { ActionDescriptor.BarcodeCreation
    , ActionDescriptor.Configuration
    , ActionDescriptor.DownloadingFile
    , ActionDescriptor.Terminal
    , ActionDescriptor.UploadingFile
    , ActionDescriptor.UploadingImage
    , ActionDescriptor.SimpleParsing
    , ActionDescriptor.DataParsing
    , ActionDescriptor.DLIDProcessing
    , ActionDescriptor.ConnectedReset
    };

    /// <summary>
    /// Retrieve the result of the value evaluated in the method <see cref="MoveNext()"/> 
    /// </summary>
    object System.Collections.IEnumerator.Current
    {
        get { return current; }
    }

    /// <summary>
    /// Never returns false: after the last item it wraps to index 0, so a foreach over this token
    /// does not end unless the caller breaks out.
    /// </summary>
    bool System.Collections.IEnumerator.MoveNext()
    {
        // Each instance keeps its own position.
        currentListIndex++;
        if (currentListIndex == (actionOptions.Count))
        {
            // reset the counter at end
            currentListIndex = 0;
        }

        current = actionOptions[currentListIndex];
        return true;
    }

    /// <summary>
    /// Reset the current value to the second value in the enumerable
    /// </summary>
    public void Reset()
    {
        // Goes to index 1 (Configuration), matching the initial values; the next MoveNext then
        // gives DownloadingFile.
        currentListIndex = 1;
        current = actionOptions[currentListIndex];
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        // Returns itself, so every enumeration shares this token's state.
        return (System.Collections.IEnumerator)this;
    }

    /// <summary>
    /// First part of the update, then perpare the source contents to provide the dictionary with the information contained that will provide
    /// IEnumerator the knowledge of the collection to enumerate.
    /// </summary>
    /// <param name="updater">Summary description in the base boilerplate about the mode of update to be performed into the source for the dictionary</param>
    public void UpdateWithBuilder(StringBuilder updater)
    {
        // updater must not be null; an empty builder keeps the previous action text.
        if (updater.Length > 0)
        {
            currentAction = updater.ToString();
        }

        if (bootstrapper == null)
        {
            // WPF only allows a Window to be created on an STA thread.
            bootstrapper = new Window();
        }
    }

    ActionDescriptor current = ActionDescriptor.Configuration;

    string currentAction = string.Empty;
    int currentListIndex = 1;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelStateToken"/> class.
    /// </summary>
    public ModelStateToken()
    {
    }

    /// <summary>
    /// Gets the action options.
    /// </summary>
    /// <value>
    /// The action options.
    /// </value>
    public static List<ActionDescriptor> ActionOptions { get => actionOptions; }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public string ID => $"ModelStateDictionary Current Item {current}";

    /// <summary>
    /// Gets the viewmodel module.
    /// </summary>
    /// <value>
    /// The viewmodel module.
    /// </value>
    public string Module => "CodeDeviceViewModel";

    /// <summary>
    /// Gets a value indicating whether this <see cref="ModelStateToken"/> can execute.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this <see cref="ModelStateToken"/> can execute; otherwise, <c>false</c>.
    /// </value>
    public bool CanExecute => true;

    /// <summary>
    /// Gets or sets the sub context.
    /// </summary>
    /// <value>
    /// The sub context.
    /// </value>
    public object SubContext { get => device; set => device = value; }

    /// <summary>
    /// Gets or sets the other sub context.
    /// </summary>
    /// <value>
    /// The other sub context.
    /// </value>
    public object OtherSubContext { get => dependencyObject; set => dependencyObject = value; }
}

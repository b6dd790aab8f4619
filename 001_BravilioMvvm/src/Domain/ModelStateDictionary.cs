using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// Class containing the current <see cref="ModelStateToken"/> instance values, that can be handled by the framework to create singleton objects from a given 
///  <see cref="ModelStateToken"/> instance.
/// </summary>
/// <inheritdoc cref="Collection.Dictionary(IEnumerable{KeyValuePair{TKey, TValue}}, IEqualityComparer{TKeyCollection})"/>
public class ModelStateDictionary : Dictionary<string, ActionDescriptor> 
{
    /// <summary>
    /// Holds enum names as keys; static, so it is shared by every dictionary instance.
    /// </summary>
    private static List<string> stateOptions = new List<string>()
    {
        ActionDescriptor.BarcodeCreation.ToString()
        , ActionDescriptor.Configuration.ToString()
        , ActionDescriptor.DownloadingFile.ToString()
        , ActionDescriptor.Terminal.ToString()
        , ActionDescriptor.UploadingFile.ToString()
        , ActionDescriptor.UploadingImage.ToString()
        , ActionDescriptor.SimpleParsing.ToString()
        , ActionDescriptor.DataParsing.ToString()
        , ActionDescriptor.DLIDProcessing.ToString()
        , ActionDescriptor.ConnectedReset.ToString()
    };


    /// <summary>
    /// The default initialized constructor of the class type.
    /// </summary>
    public ModelStateDictionary()
    {
    }

    /// <summary>
    /// An index properly to get the value of the dictionary for a given key.
    /// </summary>
    /// <param name="key">The key that will be used to find a given value in the dictionary.</param>
    /// <inheritdoc cref="IReadOnlyDictionary{TKey, TValue}"/>
    public new ActionDescriptor this[string key]
    {
        // Never throws for a missing key; it yields Configuration, as TryGetValue does.
        get
        {
            _ = TryGetValue(key, out var result);
            return result;
        }
        // Assignments are discarded.
        set
        {
        }
    }

    /// <inheritdoc cref="Keys"/>
    public new ICollection<string> Keys => (ICollection<string>)stateOptions;

    /// <inheritdoc cref="Values"/>
    public new ICollection<ActionDescriptor> Values => ModelStateToken.ActionOptions;

    /// <inheritdoc cref="Count"/>
    public new int Count => stateOptions.Count;

    public bool IsReadOnly => true;

    /// <inheritdoc/>
    public new void Add (string key, ActionDescriptor value)
    {
        // ContainsKey checks the static name list, so a known name is never stored in the base
        // dictionary; only unknown keys reach it.
        if(!(ContainsKey(key)))
        {
            base.TryAdd(key, value);
        }
    }

    /// <inheritdoc/>
    public void Add (KeyValuePair<string, ActionDescriptor> item)
    {
        if(stateOptions.Contains(item.Key))
        {
            return;
        }
        else
        {
            Add(item.Key, item.Value);
        }
    }

    /// <inheritdoc cref="Clear"/>
    public new void Clear ()
    {
        // Empties the entries stored in this instance; the shared name list stays.
        base.Clear();
    }

    /// <inheritdoc cref="Contains(KeyValuePair{string, ActionDescriptor})"/>
    public bool Contains(KeyValuePair<string, ActionDescriptor> item)
    {
        if(stateOptions.Contains(item.Key) && (ModelStateToken.ActionOptions.Contains(item.Value)))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <inheritdoc cref="ContainsKey(string)"/>
    public new bool ContainsKey (string key)
    {
        if(stateOptions.Contains(key))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <inheritdoc cref="CopyTo(KeyValuePair{string, ActionDescriptor}[], int)"/>
    public void CopyTo(KeyValuePair<string, ActionDescriptor>[] array, int arrayIndex)
    {

    }
    
    /// <inheritdoc cref="Remove(string)"/>
    public new bool Remove (string key)
    {
        // Nothing is ever removed.
        return false;
    }

    /// <inheritdoc cref="Remove(KeyValuePair{string, ActionDescriptor})"/>
    public new bool Remove(KeyValuePair<string, ActionDescriptor> item)
    {
        return false;
    }

    /// <inheritdoc cref="TryGetValue(string, out ActionDescriptor)"/>
    public new bool TryGetValue (string key, out ActionDescriptor value)
    {
        // A listed key's value comes from parsing the key name: "DataParsing" gives
        // ActionDescriptor.DataParsing. A listed key that is not an enum name returns false. Other
        // keys give the value that Add stored for them.
        if(stateOptions.Contains(key))
        {
            return Enum.TryParse<ActionDescriptor>(key, out value);
        }
        else if(base.TryGetValue(key, out value))
        {
            return true;
        }
        else
        {
            value = ActionDescriptor.Configuration;
            return false;
        }
    }

    /// <inheritdoc cref="IEnumerable.GetEnumerator()"/>
    public new IEnumerator GetEnumerator()
    {
        // Enumerates the key-value pairs stored in this instance.
        return base.GetEnumerator();
    }
}

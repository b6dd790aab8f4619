using System.Collections.Generic;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Interface;

/// <summary>
/// Declared without an access modifier, so it is internal to this assembly; the returned dictionary
/// is keyed by string.
/// </summary>
interface IFakeCollectionHolder
{
    /// <summary>
    /// This method will create a fake <see cref="System.Collections.Generic.Dictionary{TKey, TValue}"/> instance where parsing information will be stored if applies.
    /// </summary>
    /// <param name="parsingInfoID">data parsing field from a dependency object (i.e. configuration feature)</param>
    /// <param name="parseCommand">a command to send to the SimpleParsing execution callback method to run a parse a file associated to a 82x reader with a command</param>
    Dictionary<string, ReaderDevice> CreateFakeCodeDeviceCommCollectionObject(string parsingInfoID, string parseCommand);
}

namespace Bravilio.Mvvm.Interface;

/// <summary>
/// Interface for implementing and communicating with a third-party module (called via application interface)
/// Must provide an Initialize() method.
/// </summary>
public interface IModule
{
    /// <summary>
    /// Implementers must provide Initialize; it takes no arguments and returns nothing.
    /// </summary>
    void Initialize();
}

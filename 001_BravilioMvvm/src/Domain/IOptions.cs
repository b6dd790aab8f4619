/*
 * Exposes a Value of a covariant options type that must be a class with a public parameterless
 * constructor.
 */
namespace Bravilio.Mvvm.Domain;
public interface IOptions<out TOptions> where TOptions : class, new()
{
    TOptions Value { get; }
}

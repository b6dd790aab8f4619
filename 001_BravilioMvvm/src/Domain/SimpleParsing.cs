/*
 * Declares SimpleParsing as an empty class with no members or behavior.
 */
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.Domain;
using ResourceLibrary;
using ResourceLibrary.Brand;

namespace Bravilio.Mvvm.Domain;

public class SimpleParsing
{
}

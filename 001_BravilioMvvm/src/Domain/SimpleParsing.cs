using CodeCorp.Advanced.SimpleParsing;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.modeler;
using CodeCorp.Framework.Support.Interfaces;
using Bravilio.Mvvm.Definition;
using Bravilio.Mvvm.Definition.SMFilterInspection;
using Bravilio.Mvvm.Definition.SMGroupInspection;
using CodeCorp.Commands;
using CodeCorp.Domain;
using CodeCorp.Framework;
using Bravilio.Mvvm.Domain;
using CodeCorp.PlatformAbstractions;
using ResourceLibrary;
using ResourceLibrary.Brand;

namespace Bravilio.Mvvm.Domain;

/// <summary>
/// This class declares no members, so it carries no state or behaviour of its own.
/// </summary>
public class SimpleParsing
{
}

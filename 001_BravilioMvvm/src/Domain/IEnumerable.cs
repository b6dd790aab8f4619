/*
 * Declares a two-type-parameter interface whose single method returns a sequence of string and
 * ReaderDevice tuples.
 */
using Bravilio.Mvvm.Domain;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Bravilio.Mvvm.Domain;

public interface IEnumerable<T1, T2>
{
    IEnumerable<Tuple<string, ReaderDevice>> GetTargetContext();
}

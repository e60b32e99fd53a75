/*
 * Exposes string paths both as one flat sequence and grouped under string keys.
 */
using System.Collections.Generic;
namespace DALRINOR.Common.PCL.DataStructures
{
    public interface IPathProvider
    {
        IDictionary<string, IEnumerable<string>> KeyedPaths { get; }
        IEnumerable<string> Paths { get; }
    }
}

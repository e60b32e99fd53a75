using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DALRINOR.Common.PCL
{
    /// <summary>
    /// A script engine: the scripts it found, and running them with progress and error reports.
    /// </summary>
    public interface IScriptEngine<TScript>
    {
        event ExceptionOccuredEventHandler AsyncException;
        event ProgressChangedEventHandler ProgressChanged;
        IEnumerable<TScript> Scripts { get; }
        IEnumerable<TScript> GetScriptsForVersion(Version version);
        IEnumerable<TScript> GetScriptsToRun();
        void ExecuteScripts();
        Task BeginExecuteScripts(Task finished);
        void OnAsyncException(Exception ex);
        void OnProgressChanged(string filename, int current, int max);
    }
}

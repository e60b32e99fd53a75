using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVATEC.ZENMEDOR.Core
{
    /// <summary>
    /// Whether a plugin's windows float or dock as documents in the main window (a user setting).
    /// </summary>
    [Serializable]
    public class PluginDocumentState
    {
        public PluginDocumentState()
        {
        }

        public PluginDocumentState(PluginType plugin, bool floating)
        {
            Plugin = plugin;
            Floating = floating;
        }

        public PluginType Plugin { get; set; }

        public bool Floating { get; set; }
    }

    /// <summary>
    /// The document states of the plugins; the indexer gives a plugin's state, or null when it
    /// has none yet. Stored as a user setting, so it round-trips through XmlSerializer.
    /// </summary>
    [Serializable]
    public class PluginDocumentStates : List<PluginDocumentState>
    {
        public PluginDocumentState this[PluginType plugin]
        {
            get { return this.FirstOrDefault(s => s.Plugin == plugin); }
        }
    }
}

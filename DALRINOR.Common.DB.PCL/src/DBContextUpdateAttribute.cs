using System;

namespace DALRINOR.Common.DB.PCL
{
    /// <summary>
    /// Records a version string and whether the change at that version adds or removes.
    /// </summary>
    public class DBContextUpdateAttribute : Attribute
    {
        public string Version { get; }

        public UpdateType Type { get; }

        public DBContextUpdateAttribute(string version, UpdateType type)
        {
            Version = version;
            Type = type;
        }

        public enum UpdateType
        {
            Add,
            Remove,

            /// <summary>
            /// The names callers also use for a type-level update: create or drop the table.
            /// </summary>
            Create = Add,
            Drop = Remove
        }
    }
}

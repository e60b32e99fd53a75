/*
 * Marks a property as a database column with its name, SQL type, length, precision, scale, update
 * flag and a value-binding string. Equality and hashing are by value, so two attributes describing
 * the same column match as equal and as dictionary keys.
 */
using System;
using System.Data;
using System.Diagnostics;

namespace DALRINOR.Common.DB.PCL
{
        [DebuggerDisplay("Column={Name} Type={Type}")]
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
        public sealed class ColumnAttribute : Attribute, IEquatable<ColumnAttribute>
        {
            public bool Update { get; set; } = true;

            public string DBValueBinding { get; set; }

            public string Name { get; private set; }

            public SqlDbType Type { get; private set; }

            public int VarcharCount { get; }

            /// <summary>
            /// Precision defaults to 18 and Scale to 0.
            /// </summary>
            public int Precision { get; set; } = 18;

            public int Scale { get; set; }

            /// <summary>
            /// A two-argument use such as Column("ID", SqlDbType.Int) binds here, not to the
            /// overload with the optional length, so VarcharCount stays at 0.
            /// </summary>
            public ColumnAttribute(string name, SqlDbType type)
            {
                Name = name;
                Type = type;
            }

            /// <summary>
            /// Chosen when a length is passed: Column("Guid", SqlDbType.VarChar, 36) gives
            /// VarcharCount 36.
            /// </summary>
            public ColumnAttribute(string name, SqlDbType type, int varcharCount = -1)
            {
                Name = name;
                Type = type;
                VarcharCount = varcharCount;
            }

            #region Equality

            public bool Equals(ColumnAttribute other)
            {
                if (ReferenceEquals(null, other)) return false;
                if (ReferenceEquals(this, other)) return true;
                // Requires the base Attribute check as well as matching Name, Type, VarcharCount,
                // Update, Precision and Scale.
                return base.Equals(other) && string.Equals(Name, other.Name) && Type == other.Type 
                    && VarcharCount == other.VarcharCount && Update == other.Update && Precision == other.Precision
                    && Scale == other.Scale;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                return obj is ColumnAttribute && Equals((ColumnAttribute)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Mixes the same fields as Equals, multiplying by 397 before each XOR.
                    // Unchecked lets the products wrap on overflow, and a null Name adds 0.
                    int hashCode = base.GetHashCode();
                    hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (int)Type;
                    hashCode = (hashCode * 397) ^ VarcharCount;
                    hashCode = (hashCode * 397) ^ Update.GetHashCode();
                    hashCode = (hashCode * 397) ^ Precision;
                    hashCode = (hashCode * 397) ^ Scale;
                    return hashCode;
                }
            }

            public static bool operator ==(ColumnAttribute left, ColumnAttribute right)
            {
                // The static object.Equals treats two nulls as equal and one null as unequal
                // before it calls the typed Equals.
                return Equals(left, right);
            }

            public static bool operator !=(ColumnAttribute left, ColumnAttribute right)
            {
                return !Equals(left, right);
            }

            #endregion
        }
}

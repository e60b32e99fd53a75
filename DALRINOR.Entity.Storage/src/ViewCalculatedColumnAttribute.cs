/*
 * Describes a computed view column on a property: its name, SQL type and sizing, plus the name of
 * a static method that builds the column's SQL fragments. GetColumnCalculation finds that method
 * by name on the initializer's type or its base types. It invokes the method once and caches the
 * returned artifact, so later calls return the same object whatever arguments they pass.
 * AsColumnAttribute turns the settings into a plain ColumnAttribute, and equality combines the
 * base attribute's equality with the column fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    [DebuggerDisplay("Column={Name} Type={Type}")]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ViewCalculatedColumnAttribute : Attribute, IEquatable<ViewCalculatedColumnAttribute>
    {
        /// <summary>
        /// Set only by the four-argument constructor; the other constructor leaves it null.
        /// </summary>
        private readonly string _Action;

        public ViewCalculatedColumnArtifact GetColumnCalculation(EntityDBInitializer entityDBInitializer , Dictionary<string , object> args)
        {
            // The cached artifact is built on the first call only, so the initializer and args
            // from later calls are not used.
            if (CalculationArtifacts == null)
            {
                MethodInfo m = null;
                Type currentType = entityDBInitializer.Type;
                // Walks from the initializer's type up through its base types. At each level it
                // takes the first runtime method whose name matches, which may be non-public or
                // inherited.
                while (m == null)
                {
                    var methods = currentType.GetTypeInfo().GetRuntimeMethods();
                    m = methods.FirstOrDefault(me => me.Name == _Action);

                    if (m == null)
                    {
                        currentType = currentType.BaseType;
                    }
                }

                // Passing a null target means the matched method is invoked as static, with the
                // initializer, this attribute and args as its three arguments.
                CalculationArtifacts = (ViewCalculatedColumnArtifact) m.Invoke(null , new object[] { entityDBInitializer, this, args });
            }

            return CalculationArtifacts;
        }

        private ViewCalculatedColumnArtifact CalculationArtifacts { get; set; }

        public string Name { get; private set; }
        public SqlDbType Type { get; private set; }
        /// <summary>
        /// Holds the constructor's source argument, not the action name.
        /// </summary>
        public string ActionName { get; }
        /// <summary>
        /// Defaults to -1 with the second constructor and stays 0 with the first.
        /// </summary>
        public int VarcharCount { get; }
        /// <summary>
        /// Defaults are Update true, Precision 18 and Scale 0 unless set in the attribute
        /// declaration.
        /// </summary>
        public bool Update { get; set; } = true;
        public int Precision { get; set; } = 18;
        public int Scale { get; set; }

        public ViewCalculatedColumnAttribute(string name , SqlDbType type , string source , string action)
        {
            _Action = action;
            Name = name;
            Type = type;
            ActionName = source;
        }

        public ViewCalculatedColumnAttribute(string name , SqlDbType type , string source , int varcharCount = -1)
        {
            Name = name;
            Type = type;
            ActionName = source;
            VarcharCount = varcharCount;
        }

        /// <summary>
        /// Carries over name, type, varchar count, scale, precision and update. The action and the
        /// cached artifact are not carried over.
        /// </summary>
        public ColumnAttribute AsColumnAttribute()
        {
            return new ColumnAttribute(Name , Type , VarcharCount)
                   {
                       Scale = Scale ,
                       Precision = Precision ,
                       Update = Update
                   };
        }

        public bool Equals(ViewCalculatedColumnAttribute other)
        {
            if (ReferenceEquals(null , other))
            {
                return false;
            }

            if (ReferenceEquals(this , other))
            {
                return true;
            }

            // Besides base attribute equality, compares name, type, varchar count, update,
            // precision and scale; ActionName is not compared here.
            return base.Equals(other) && string.Equals(Name , other.Name) && Type == other.Type && VarcharCount == other.VarcharCount && Update == other.Update && Precision == other.Precision && Scale == other.Scale;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null , obj))
            {
                return false;
            }

            if (ReferenceEquals(this , obj))
            {
                return true;
            }

            return obj is ViewCalculatedColumnAttribute && Equals((ViewCalculatedColumnAttribute) obj);
        }

        /// <summary>
        /// Folds each compared field in by multiplying by 397 and XOR-ing; unchecked lets the
        /// multiplication wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();

                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int) Type;
                hashCode = (hashCode * 397) ^ VarcharCount;
                hashCode = (hashCode * 397) ^ Update.GetHashCode();
                hashCode = (hashCode * 397) ^ Precision;
                hashCode = (hashCode * 397) ^ Scale;
                return hashCode;
            }
        }

        /// <summary>
        /// Goes through the static object.Equals, so two nulls are equal and one null is unequal
        /// before the overridden Equals runs.
        /// </summary>
        public static bool operator ==(ViewCalculatedColumnAttribute left , ViewCalculatedColumnAttribute right)
        {
            return Equals(left , right);
        }

        public static bool operator !=(ViewCalculatedColumnAttribute left , ViewCalculatedColumnAttribute right)
        {
            return !Equals(left , right);
        }

        /// <summary>
        /// Holds the SQL fragments and metadata that the action method returns for one column.
        /// </summary>
        public class ViewCalculatedColumnArtifact
        {
            public ViewCalculatedColumnArtifact(string query , string innerJoin , string selectColumn , ColumnAttribute columnAttribute, TableAttribute tableAccess, string checkExists, string leftOuterJoin)
            {
                CreateSQL = query;
                InnerJoinSQL = innerJoin;
                SelectColumnSQL = selectColumn;
                ColumnAttribute = columnAttribute;
                TableAccess = tableAccess;
                CheckExists = checkExists;
                LeftOuterJoinSQL = leftOuterJoin;
            }

            public string CreateSQL { get; }
            public string InnerJoinSQL { get; }
            public string SelectColumnSQL { get; }
            public ColumnAttribute ColumnAttribute { get; }
            public TableAttribute TableAccess { get; }
            public string CheckExists { get; }
            public string LeftOuterJoinSQL { get; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRINOR.Common.DB.PCL;

namespace DALRINOR.Entity.Storage
{
    /// <summary>
    /// A stored type row (relationship type, custom field type, validation type) whose behaviour
    /// is a strategy object. Rows and strategies are paired by Guid: the model classes register
    /// their built-in types in the ToolBox, and ToolBox.Initialize mirrors those into the table.
    /// </summary>
    public abstract class StrategyModel<TModel, TStrategy> : DatabaseEntity
        where TModel : StrategyModel<TModel, TStrategy>, new()
        where TStrategy : class
    {
        private string _DisplayName = "";

        protected StrategyModel()
        {
        }

        protected StrategyModel(string guid, string displayName)
        {
            Guid = guid;
            _DisplayName = displayName;
        }

        /// <summary>
        /// Runs the model class's own static constructor too, which registers its built-in types.
        /// </summary>
        static StrategyModel()
        {
            ToolBox = new StrategyToolBox();
            RuntimeHelpers.RunClassConstructor(typeof(TModel).TypeHandle);
        }

        /// <summary>
        /// The known types and their strategies.
        /// </summary>
        public static StrategyToolBox ToolBox { get; }

        public static IReadOnlyDictionary<TModel, TStrategy> Strategies => ToolBox.Strategies;

        [DisplayName("Name")]
        [Column("DisplayName", SqlDbType.VarChar, 25)]
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The strategy registered under this row's Guid; null for a type without one.
        /// </summary>
        [Browsable(false)]
        public TStrategy Strategy => ToolBox.StrategyFor(Guid);

        [Browsable(false)]
        public override string DisplayValue => DisplayName;

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Rows and registered types are the same type when their Guids match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TModel other && (ReferenceEquals(this, other) || (!string.IsNullOrEmpty(Guid) && Guid == other.Guid));
        }

        public override int GetHashCode()
        {
            return Guid == null ? 0 : Guid.GetHashCode();
        }

        public sealed class StrategyToolBox
        {
            private readonly Dictionary<TModel, TStrategy> _Strategies = new Dictionary<TModel, TStrategy>();

            internal StrategyToolBox()
            {
            }

            public IReadOnlyDictionary<TModel, TStrategy> Strategies => _Strategies;

            public IEnumerable<TModel> Models => _Strategies.Keys;

            /// <summary>
            /// Registers a type; a second type with the same Guid replaces the first.
            /// </summary>
            public TModel Register(TModel model, TStrategy strategy)
            {
                _Strategies.Remove(model);
                _Strategies.Add(model, strategy);
                return model;
            }

            public TStrategy StrategyFor(string guid)
            {
                return _Strategies.FirstOrDefault(kvp => kvp.Key.Guid == guid).Value;
            }

            /// <summary>
            /// Gives each registered type the ID of its row, creating the rows that are missing.
            /// </summary>
            public void Initialize(DBSet<TModel> dbSet)
            {
                var rows = dbSet.Retrieve();
                foreach (var model in _Strategies.Keys)
                {
                    var row = rows.FirstOrDefault(r => r.Guid == model.Guid) ?? rows.FirstOrDefault(r => model.ID > 0 && r.ID == model.ID);
                    if (row != null)
                    {
                        model.ID = row.ID;
                    }
                    else
                    {
                        // A type with a fixed ID keeps it.
                        dbSet.Create(model, model.ID > 0);
                    }

                    model.InitializeStorageContext(dbSet.DBContext, dbSet);
                }
            }
        }
    }
}

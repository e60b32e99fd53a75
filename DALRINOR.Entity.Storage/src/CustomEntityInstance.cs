/*
 * Holds a custom entity's loaded relationships and foreign-key IDs in memory. Collection
 * relationships live in observable collections that are created on first access and then reused,
 * so a collection handed out earlier keeps showing later sets. Values for other resolvers are
 * stored as plain objects. A placeholder for one of them is created on first read when the DB
 * set's initializer knows the relationship. Foreign IDs are kept per key name, and the last value
 * wins.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.Extensions.PCL;
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL.CustomFields;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

namespace DALRINOR.Entity.Storage
{
    public sealed class CustomEntityInstance : CustomDataEntity, ICustomEntityInstance
    {
        /// <summary>
        /// Keyed by the resolver interface. A value is either a single entity or an observable
        /// collection, depending on the resolver's IsCollection flag.
        /// </summary>
        private readonly Dictionary<IRelationshipResolver, object> _EntityRelationship = new Dictionary<IRelationshipResolver, object>();
        private readonly Dictionary<RelationshipResolver, ObservableCollection<ICustomEntityInstance>> _EnumerableEntityRelationship = new Dictionary<RelationshipResolver, ObservableCollection<ICustomEntityInstance>>();

        public CustomEntityInstance()
        {
        }

        public CustomEntityInstance(IStorageContext storageContext, IDBSet dbSet) : base(storageContext, dbSet)
        {
        }

        public void SetRelationshipValues(RelationshipResolver rel, IEnumerable<ICustomEntityInstance> entities)
        {
            // Uses the same get-or-create step as GetRelationshipValues, so whichever of the two
            // runs first creates the one collection both use.
            if (!(_EnumerableEntityRelationship.TryGetValue(rel, out ObservableCollection<ICustomEntityInstance> entityEnumerable)))
            {
                entityEnumerable = new ObservableCollection<ICustomEntityInstance>();
                _EnumerableEntityRelationship.Add(rel, entityEnumerable);
            }

            // The contents are replaced in place rather than swapping in a new collection.
            // Observers and earlier callers holding this instance see a reset, then one add per
            // entity.
            entityEnumerable.Clear();
            foreach (var ent in entities)
            {
                entityEnumerable.Add(ent);
            }
        }

        public IEnumerable<ICustomEntityInstance> GetRelationshipValues(RelationshipResolver rel)
        {
            if (!(_EnumerableEntityRelationship.TryGetValue(rel, out ObservableCollection<ICustomEntityInstance> entityEnumerable)))
            {
                entityEnumerable = new ObservableCollection<ICustomEntityInstance>();
                _EnumerableEntityRelationship.Add(rel, entityEnumerable);
            }

            return entityEnumerable;
        }

        public void SetRelationshipValue(IRelationshipResolver rel, object entity)
        {
            // Removing first makes the later Add act as a replace; without it, a second set for
            // the same resolver would throw on the duplicate key.
            if (_EntityRelationship.ContainsKey(rel))
            {
                _EntityRelationship.Remove(rel);
            }

            // The value's shape must match the resolver: a collection relationship takes no single
            // entity, and a single relationship takes no collection.
            if (rel.InputData.IsCollection && entity is CustomEntityInstance)
            {
                Trace.WriteLine("This is wrong.");
                throw new NotImplementedException();
            }

            if (!rel.InputData.IsCollection && entity is ObservableCollection<CustomEntityInstance>)
            {
                Trace.WriteLine("This is wrong.");
                throw new NotImplementedException();
            }

            
            _EntityRelationship.Add(rel, entity);
        }

        public object GetRelationshipValue(IRelationshipResolver rel)
        {
            if (!(_EntityRelationship.TryGetValue(rel, out object entity)))
            {
                // The resolver is matched by query name, not by reference, so an equivalent
                // resolver instance still counts as known.
                if (DBSet.EntityInitializer.RelationshipResolvers.Any(rr => rr.RelData.Queries.Name == rel.RelData.Queries.Name))
                {
                    if (rel.InputData.IsCollection)
                    {
                        // The placeholder is an empty collection or a blank entity, stored so that
                        // later reads return the same object.
                        entity = new ObservableCollection<CustomEntityInstance>();
                    }
                    else
                    {
                        entity = new CustomEntityInstance();
                    }

                    _EntityRelationship.Add(rel, entity);
                }
                else
                {
                    var msg = "Relationship not found: " + rel.RelData.Queries.Name;
                    throw new NotImplementedException(msg);
                }
                
            }
            return entity;
        }

        private Dictionary<string, int> _ForeignIDValues = new Dictionary<string, int>();
        public void AddForeignIDValue(string foreignKeyName, int itemID)
        {
            // Remove-then-add gives last-write-wins; for example, adding "OwnerID" 3 and then 7
            // leaves 7.
            if (_ForeignIDValues.ContainsKey(foreignKeyName))
            {
                _ForeignIDValues.Remove(foreignKeyName);
            }

            _ForeignIDValues.Add(foreignKeyName, itemID);
        }

        public IEnumerable<KeyValuePair<string, int>> ForeignIDBag => _ForeignIDValues;
    }
}

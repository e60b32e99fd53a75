/*
 * Creates the criteria set for one bound entity from that entity's runtime type. The private
 * constructor makes Initialize the only way to build one.
 */
using System.Collections.Generic;

namespace DALRINOR.Entity.Storage
{
    public class EntityCriteriaBuilder<TProperty>
    {
        private EntityCriteriaBuilder(IEnumerable<EntityCriteriaBuilderItem<TProperty>> items, object boundEntity)
        {
            CriteriaItems = items;
            BoundEntity = boundEntity;
        }

        public object BoundEntity { get; }

        public IEnumerable<EntityCriteriaBuilderItem<TProperty>> CriteriaItems { get; }

        public static EntityCriteriaBuilder<TProperty> Initialize(object boundEntity)
        {
            var items = EntityCriteriaBuilderItemExtensions.BuildEntityCriteriaModel<TProperty>(boundEntity.GetType(), boundEntity);
            var builder = new EntityCriteriaBuilder<TProperty>(items, boundEntity);
            return builder;
        }
    }
}

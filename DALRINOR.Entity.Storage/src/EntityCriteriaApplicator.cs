/*
 * Filters entities in memory against the criteria items of an EntityCriteriaBuilder and a
 * free-text search string. ApplyCriteria stores the builder and raises CriteriaChanged so that
 * listeners can filter again. The filter is a deferred Where, so it reads the current builder and
 * search string each time the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALRINOR.Common.Extensions.PCL;

namespace DALRINOR.Entity.Storage {
   public class EntityCriteriaApplicator<TProperty> : IEntityCriteriaApplicator<TProperty> {
      private EntityCriteriaBuilder<TProperty> _Builder;

      public void ApplyCriteria(EntityCriteriaBuilder<TProperty> builder) {
         _Builder = builder;
         OnCriteriaChanged();
      }

      public IEnumerable<T> FilterItems<T>(IEnumerable<T> entities) {
         // An entity is kept only if it matches the search text, and also passes every enabled
         // criterion that is not a search field.
         return entities.Where<T>(ent => {
            bool ret = false;

            // The search text matches when any search-field value contains it, ignoring case. An
            // empty search lets every entity pass this part.
            if (!SearchString.IsNullOrEmpty()) {
               var searchFields = _Builder.CriteriaItems.Where(cbi => cbi.DisplayType == EntityCriteriaDisplayType.SearchField);

               foreach (var searchField in searchFields) {
                  var val = (string)searchField.PropertyDefinition.GetValue(ent);
                  if (val != null && val.ToLower().Contains(SearchString.ToLower())) {
                     ret = true;
                  }
               }
            }
            else {
               ret = true;
            }

            bool include = true;

            if (_Builder?.CriteriaItems != null) {
               var enabledCriteriaValues = _Builder.CriteriaItems.Where(cbi => cbi.IsEnabled && cbi.DisplayType != EntityCriteriaDisplayType.SearchField);

               foreach (var bi in enabledCriteriaValues) {
                  switch (bi.DisplayType) {
                  case EntityCriteriaDisplayType.Range:
                     // Range bounds are inclusive. For example, with min 1 and max 10, the values
                     // 1, 5 and 10 pass while 11 fails.
                     var newPropertyValue = (IComparable)bi.PropertyDefinition.GetValue(ent);
                     var maximumFilterValue = (IComparable)bi.MaxValue;

                     var minimumFilterValue = (IComparable)bi.MinValue;
                     var minValueType = minimumFilterValue.GetType();

                     // The value is converted to the type of the minimum bound before comparing.
                     // For example, an int 5 becomes a decimal when the bounds are decimals.
                     if (newPropertyValue.GetType() != minValueType) {
                        newPropertyValue = (IComparable)Convert.ChangeType(newPropertyValue, minValueType);
                     }

                     int maxCompare = newPropertyValue.CompareTo(maximumFilterValue);
                     int minCompare = newPropertyValue.CompareTo(minimumFilterValue);

                     if (maxCompare > 0 || minCompare < 0) {
                        include = false;
                     }
                     break;
                  case EntityCriteriaDisplayType.Value:
                     var newObjectValue = bi.PropertyDefinition.GetValue(ent);
                     var filterValue = bi.Value;

                     // Value criteria compare with object Equals, so boxed values must match in
                     // both type and value.
                     if (!Equals(newObjectValue, filterValue)) {
                        include = false;
                     }
                     break;

                  default:
                     throw new ArgumentOutOfRangeException();
                  }
               }
            }

            return include && ret;
         });
      }

      protected virtual void OnCriteriaChanged() {
         CriteriaChanged?.Invoke(this, EventArgs.Empty);
      }

      public event EventHandler CriteriaChanged;

      public string SearchString { get; set; }
   }
}

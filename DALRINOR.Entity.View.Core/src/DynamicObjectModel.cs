/*
 * Exposes a list of PropertyInstance objects as members of a dynamic object. A member read or
 * write through dynamic is matched by name against PropertyDefinition.Property and goes to that
 * instance's Value. Each successful write raises PropertyChanged with the member name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using DALRINOR.Common.PCL;

namespace DALRINOR.Entity.View.Core
{
    public class DynamicObjectModel : DynamicObject, INotifyPropertyChanged
    {
        public DynamicObjectModel(IEnumerable<PropertyInstance> instances)
        {
            Properties = instances;
        }

        public IEnumerable<PropertyInstance> Properties { get; set; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // The match uses ordinal ==, so it is case-sensitive, and when several instances share
            // a name, First picks the earliest. An unknown name returns false, which makes the
            // dynamic read fail.
            if (Properties.Any(pi => pi.PropertyDefinition.Property == binder.Name))
            {
                var p = Properties.First(pi => pi.PropertyDefinition.Property == binder.Name);
                result = p.Value;
                return true;
            }
            var result1 = base.TryGetMember(binder, out result);
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Writes follow the same name rule as reads, and only a matched write raises
            // PropertyChanged.
            if (Properties.Any(pi => pi.PropertyDefinition.Property == binder.Name))
            {
                var p = Properties.First(pi => pi.PropertyDefinition.Property == binder.Name);
                p.Value = value;
                OnPropertyChanged(binder.Name);
                return true;
            }
            return false;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class ExpandoObjectModel
    {
        
    }
}

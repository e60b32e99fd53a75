/*
 * Holds one estimate category: an ID, two description parts and a section, serialized through data
 * contracts, with PropertyChanged raised whenever a setter changes a value. Equality compares the
 * ID and both descriptions but not the section, and the hash uses only the ID, which equal
 * categories share. Deserialization presets the section to the default before members are read.
 */
#region Usings

using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.ComponentModel;

using DALRINOR.Common.Extensions.PCL;

#endregion

namespace VELVATEC.ZENMEDOR.Core
{
    [DataContract]
    public class EstimateCategory : INotifyPropertyChanged, IEquatable<EstimateCategory>
    {
        /// <summary>
        /// Returns a new instance on each call, which equals any category with ID 0, the same label
        /// and an empty second part.
        /// </summary>
        public static EstimateCategory EmptyCategory()
        {
            return new EstimateCategory(0, "[Uncategorized]", string.Empty);
        }


        [DataMember]
        private int _ID;
        public int ID
        {
            [DebuggerStepThrough]
            get
            {
                return _ID;
            }
            set
            {
                if (_ID != value)
                {
                    _ID = value;
                    OnPropertyChanged("ID");
                }
            }
        }


        /// <summary>
        /// Joins the parts with a space and trims, so 'Roof' and null give 'Roof' and two empty
        /// parts give an empty string.
        /// </summary>
        public String Description
        {
            [DebuggerStepThrough]
            get
            {
                return (_Description + " " + _Description2).Trim();
            }
        }


        [DataMember]
        private String _Description;
        public String Description1
        {
            [DebuggerStepThrough]
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    OnPropertyChanged("Description1");
                }
            }
        }


        [DataMember]
        string _Description2;
        public String Description2
        {
            [DebuggerStepThrough]
            get
            {
                return _Description2;
            }
            set
            {
                if (_Description2 != value)
                {
                    _Description2 = value;
                    OnPropertyChanged("Description2");
                }
            }
        }

        /// <summary>
        /// Public and not readonly, so assigning it changes the section used by the three-argument
        /// constructor and by deserialization.
        /// </summary>
        public static CategorySection DEFAULT_SECTION = CategorySection.Miscellaneous;

        [DataMember]
        CategorySection _Section;
        public CategorySection Section
        {
            [DebuggerStepThrough]
            get
            {
                return _Section;
            }
            set
            {
                if (_Section != value)
                {
                    _Section = value;
                    OnPropertyChanged("Section");
                }
            }
        }

        public String SectionAbbreviation
        {
            get
            {
                return CoreUtils.GetCategorySectionAbbreviation(_Section);
            }
        }


        /// <summary>
        /// DataContractSerializer skips constructors, so without this the section would start at
        /// the enum's zero value; a payload lacking the member now keeps DEFAULT_SECTION.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            _Section = DEFAULT_SECTION;
        }


        public EstimateCategory(int id, String description1, String description2)
            : this(id, description1, description2, DEFAULT_SECTION)
        {
        }

        public EstimateCategory(int id, String description1, String description2, CategorySection section)
        {
            _ID = id;
            _Description = description1;
            _Description2 = description2;
            _Section = section;
        }

        /// <summary>
        /// Copies the four values; PropertyChanged subscribers are not carried over.
        /// </summary>
        public EstimateCategory Clone()
        {
            return new EstimateCategory(ID, Description1, Description2, Section);
        }

        #region INotifyPropertyChanged members

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local means a subscriber removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }

        #endregion

        #region Equality functions
        public override bool Equals(object obj)
        {
            return Equals(obj as EstimateCategory);
        }
        public bool Equals(EstimateCategory other)
        {
            // Casting to object keeps the null test from calling the overloaded == operator, which
            // would call back into Equals.
            return ((object)other) != null
                   && ID == other.ID
                   && Description1 == other.Description1
                   && Description2 == other.Description2;
        }
        public static bool operator ==(EstimateCategory lhs, EstimateCategory rhs)
        {
            // Two nulls are equal, a null left with a non-null right is not, and otherwise Equals
            // handles a null right side.
            if (((object)lhs) == null)
            {
                return (((object)rhs) == null);
            }
            return lhs.Equals(rhs);
        }
        public static bool operator !=(EstimateCategory lhs, EstimateCategory rhs)
        {
            return !(lhs == rhs);
        }
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }
        #endregion Equality functions

        public override string ToString()
        {
            // Shows only the ID and first part, for example '12: Roof'.
            return string.Format("{0}: {1}", ID, Description1);
        }
    }
}

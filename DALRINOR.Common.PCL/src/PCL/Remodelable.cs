/*
 * Wraps any IRemodelable so its order and visibility can be edited, and saves or restores those
 * settings as text. ToSettingString writes each item as name, index and visibility joined by '!',
 * with items joined by ','. ParseSettingsString reads that text back into private Hidden holders
 * that carry only those three values. A Remodelable forwards Index and Visible to the wrapped
 * object and raises its own change after each set, while IsSelected lives on the wrapper itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DALRINOR.Common.PCL
{
    public class Remodelable : IRemodelable, INotifyPropertyChanged
    {
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged(); }
        }


        /// <summary>
        /// Set once by a constructor, either to a caller's object or to a Hidden built from parsed
        /// values.
        /// </summary>
        public IRemodelable RemodelableObject { get; private set; }

        public Remodelable(IRemodelable remodelable)
        {
            RemodelableObject = remodelable;
        }

        public void ApplySetting(IRemodelable toUse)
        {
            Index = toUse.Index;
            Visible = toUse.Visible;
        }

        /// <summary>
        /// Plain holder for parsed settings; unlike Visible and Index, its IsSelected raises a
        /// change only when the value differs.
        /// </summary>
        private sealed class Hidden : IRemodelable, INotifyPropertyChanged
        {
            private bool _Visible;
            private int _Index;

            public Hidden(int index, bool visible, string name)
            {
                Index = index;
                Visible = visible;
                Name = name;
            }

            public bool Visible
            {
                get { return _Visible; }
                set
                {
                    _Visible = value;
                    OnPropertyChanged();
                }
            }

            public int Index
            {
                get { return _Index; }
                set
                {
                    _Index = value;
                    OnPropertyChanged();
                }
            }

            public string Name { get; private set; }


            public void ApplySetting(IRemodelable toUse)
            {
                Index = toUse.Index;
                Visible = toUse.Visible;
            }


            private bool _IsSelected1;

            public bool IsSelected
            {
                get { return _IsSelected1; }
                set
                {
                    if (_IsSelected1 != value)
                    {
                        _IsSelected1 = value;
                        OnPropertyChanged();
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public IRemodelable Clone()
            {
                return new Hidden(Index, Visible, Name);
            }
        }

        /// <summary>
        /// Splits on ',' and parses each group, so "Age!2!True,City!0!False" returns two items. An
        /// empty string still yields one empty group, which fails to parse.
        /// </summary>
        public static IEnumerable<IRemodelable> ParseSettingsString(string s)
        {
            List<IRemodelable> toReturn = new List<IRemodelable>();
            string[] groups = s.Split(',');
            foreach (var item in groups)
            {
                toReturn.Add(ParseSettingString(item));
            }
            return toReturn;
        }
        /// <summary>
        /// Expects name!index!visible. Fewer than three parts throws IndexOutOfRangeException, and
        /// int.Parse and bool.Parse throw FormatException on bad text. bool.Parse ignores case, so
        /// the "True" written by ToSettingString reads back.
        /// </summary>
        private static IRemodelable ParseSettingString(string s)
        {
            var grouping = s.Split('!');
            string name = grouping[0];
            int index = int.Parse(grouping[1]);
            bool visible = bool.Parse(grouping[2]);
            return new Hidden(index, visible, name);
        }


        /// <summary>
        /// Inverse of ParseSettingsString; a name containing ',' or '!' would split differently
        /// when read back, so names must avoid both characters.
        /// </summary>
        public static string ToSettingString(IEnumerable<IRemodelable> items)
        {
            return string.Join(",", items.Select(ToSettingString));
        }

        private static string ToSettingString(IRemodelable item)
        {
            // The index and flag use their default ToString, giving for example "City!0!False".
            return item.Name + "!" + item.Index + "!" + item.Visible;
        }
        /// <summary>
        /// Used by Clone to build a detached wrapper.
        /// </summary>
        private Remodelable(int index, bool visible, string name)
        {
            RemodelableObject = new Hidden(index, visible, name);
        }



        /// <summary>
        /// The copy wraps a new Hidden holding the current name, index and visibility, so later
        /// changes to either object do not reach the other.
        /// </summary>
        public IRemodelable Clone()
        {
            return new Remodelable(Index, Visible, Name);
        }
        public bool Visible
        {
            get { return RemodelableObject.Visible; }
            // Writes through to the wrapped object, then raises on the wrapper; the wrapped object
            // may raise its own change as well.
            set { RemodelableObject.Visible = value; OnPropertyChanged(); }
        }

        public int Index
        {
            get { return RemodelableObject.Index; }
            set { RemodelableObject.Index = value; OnPropertyChanged(); }
        }

        public string Name
        {
            get { return RemodelableObject.Name; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}

/*
 * A minimal view model holding one notifying string, S, together with an ObservableCollection of
 * such items. The collection's constructors start it empty or with the items of a given list or
 * sequence.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using API;

namespace TaoWP.ViewModel
{
    public class StringShowViewModel : ViewModelBase
    {
        private string s;
        public string S
        {
            get
            {
                return s;
            }
            set
            {
                if (s == value)
                {
                    return;
                }
                s = value;
                RaisePropertyChanged("S");
            }
        }
        
        public StringShowViewModel()
        {
            // Assigns the field rather than the property, so no PropertyChanged is raised while
            // the object is being constructed.
            s = "测试1";
        }
    }

    public class StringShows : ObservableCollection<StringShowViewModel>
    {
        public StringShows()
        {
        }

        public StringShows(List<StringShowViewModel> ViewModel)
            : base(ViewModel)
        { }

        public StringShows(IEnumerable<StringShowViewModel> collection)
            : base(collection)
        { }
    }
}

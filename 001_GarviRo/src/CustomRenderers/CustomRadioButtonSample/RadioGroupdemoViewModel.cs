/*
 * A demo view model that exposes two fixed option dictionaries keyed from 0 upward, plus a
 * selected index. It raises PropertyChanged on every setter call, even when the value is
 * unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace GarviRo.CustomRenderers.CustomRadioButtonSample
{
    class RadioGroupDemoViewModel : INotifyPropertyChanged
    {
        int selectedIndex;
        Dictionary<int, string> myList;
        Dictionary<int, string> myradio;
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so LoadData and RadioData fill the maps exactly
        /// once, here. MyList is set through its field and MyRadio through its setter, and no
        /// handler can be attached yet, so neither notification reaches anyone.
        /// </summary>
        public RadioGroupDemoViewModel()
        {
            myList = new Dictionary<int, string>();
            MyRadio = new Dictionary<int, string>();
            selectedIndex = -1;
            LoadData();
            RadioData();
        }

        void LoadData()
        {
            MyList.Add(0, "Organisation");
            MyList.Add(1, "Name");
        }

        void RadioData()
        {
            MyRadio.Add(0, "No");
            MyRadio.Add(1, "Yes");
            MyRadio.Add(2, "I don't Know");
        }

        public Dictionary<int, string> MyList
        {
            set
            {
                myList = value;
                NotifyPropertyChanged("MyList");
            }
            get => myList;
        }

        public Dictionary<int, string> MyRadio
        {
            set
            {
                myradio = value;
                NotifyPropertyChanged("MyRadio");
            }
            get => myradio;
        }

        public int SelectedIndex
        {
            set
            {
                // A value of -1 means no selection and is stored as 0: setting -1 leaves
                // SelectedIndex at 0, while setting 2 stores 2. The field's initial -1 is only
                // seen until the first set.
                if (value == -1)
                {
                    selectedIndex = 0;
                    NotifyPropertyChanged("SelectedIndex");
                    return;
                }

                selectedIndex = value;
                NotifyPropertyChanged("SelectedIndex");
            }
            get => selectedIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

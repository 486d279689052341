/*
 * Keeps a list of print items in step with a select-all flag, a checked count and a single-item
 * flag. It subscribes to each added item's change events and unsubscribes removed ones,
 * recomputing the three values on every add or remove. An item's own check change updates the
 * select-all flag without pushing back to the items, while setting AllChecked from outside pushes
 * the new state to every item.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace PDFConverter.Controls.Print
{
    public class XBulkPrintList : ObservableCollection<XBulkPrintListItem>
    {
        private bool _allChecked;

        private int _checkedCount;

        private bool _onlyYou;


        /// <summary>
        /// Only items whose state differs are changed; each such change re-enters
        /// Item_PropertyChanged, which recounts the checked items.
        /// </summary>
        public bool AllChecked
        {
            get
            {
                return _allChecked;
            }
            set
            {
                _allChecked = value;
                this.OnPropertyChanged(nameof(AllChecked));
                foreach (var item in this.Where(p=> p.IsChecked !=_allChecked))
                {
                    item.IsChecked = _allChecked;
                }
            }
        }

        /// <summary>
        /// Writes the same backing field and raises AllChecked's notification but leaves the items
        /// untouched, so item-driven updates do not loop back into the items.
        /// </summary>
        protected bool AllCheckedNotUpdateItems
        {
            get
            {
                return _allChecked;
            }
            set
            {
                _allChecked = value;
                this.OnPropertyChanged(nameof(AllChecked));
            }
        }

        public int CheckedCount
        {
            get
            {
                return this._checkedCount;
            }
            protected set
            {
                this._checkedCount = value;
                this.OnPropertyChanged(nameof(CheckedCount));
            }
        }
        public bool OnlyYou
        {
            get
            {
                return _onlyYou;
            }
            protected set
            {
                _onlyYou = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raises the collection's own PropertyChanged, so bindings on the list itself see these
        /// values.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The values are recomputed before the base call, so CollectionChanged listeners already
        /// see the updated flags.
        /// </summary>
        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems?.Count > 0)
            {
                foreach (XBulkPrintListItem item in e.NewItems)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }
                AllCheckedNotUpdateItems = this.All(p => p.IsChecked == true);
                CheckedCount = this.Count(p => p.IsChecked == true);
                OnlyYou = Count <= 1;
            }
            if (e.OldItems?.Count > 0)
            {
                foreach (XBulkPrintListItem item in e.OldItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }

                AllCheckedNotUpdateItems = this.All(p => p.IsChecked == true);
                CheckedCount = this.Count(p => p.IsChecked == true);
                // After a removal the list can be empty: All then returns true, so AllChecked
                // becomes true and OnlyYou is true.
                OnlyYou = Count <= 1;
            }
            base.OnCollectionChanged(e);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as XBulkPrintListItem;
            if (e.PropertyName == nameof(XBulkPrintListItem.IsChecked))
            {
                // An uncheck always clears the flag; a check sets it only once every item is
                // checked, e.g. when the third of three items is checked.
                if (!model.IsChecked)
                {
                    AllCheckedNotUpdateItems = false;
                }
                else
                {
                    if (this.All(p => p.IsChecked == true))
                    {
                        AllCheckedNotUpdateItems = true;
                    }
                }
                CheckedCount = this.Count(p => p.IsChecked == true);
            }
        }
    }
}

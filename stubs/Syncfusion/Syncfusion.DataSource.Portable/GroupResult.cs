// Stand-in for Syncfusion.DataSource.Extensions (assembly Syncfusion.DataSource.Portable, not served here):
// GroupResult and ToObservableCollection, the members FenraLix uses. See README.md.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Syncfusion.DataSource.Extensions
{
    /// <summary>
    /// One group of a DataSource: its Key (the grouped property's value), its records (Items, in sorted order)
    /// and, below the last GroupDescriptor level, its SubGroups. IsExpand shows or hides its content in the
    /// DataSource's DisplayItems.
    /// </summary>
    public class GroupResult : INotifyPropertyChanged
    {
        private static readonly IReadOnlyList<GroupResult> NoGroups = new ReadOnlyCollection<GroupResult>(new GroupResult[0]);

        private readonly DataSource owner;
        private readonly List<object> records = new List<object>();
        private bool isExpand;

        internal GroupResult(DataSource owner, object key, bool isExpand)
        {
            this.owner = owner;
            Key = key;
            this.isExpand = isExpand;
            Items = records.AsReadOnly();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Key { get; }

        /// <summary>The records in this group (all levels below it).</summary>
        public IReadOnlyList<object> Items { get; }

        public IReadOnlyList<GroupResult> SubGroups { get; private set; } = NoGroups;

        public bool IsExpand
        {
            get => isExpand;
            set
            {
                if (isExpand == value)
                {
                    return;
                }
                isExpand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpand)));
                owner.OnGroupExpandChanged();
            }
        }

        internal List<object> Records => records;

        internal void AddRecord(object record)
        {
            records.Add(record);
        }

        internal void SetSubGroups(IReadOnlyList<GroupResult> subGroups)
        {
            SubGroups = subGroups;
        }
    }

    public static class FunctionalExtensions
    {
        /// <summary>A new ObservableCollection holding the items of <paramref name="source"/>.</summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}

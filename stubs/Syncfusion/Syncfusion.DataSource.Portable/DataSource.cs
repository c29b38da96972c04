// Stand-in for Syncfusion.DataSource (assembly Syncfusion.DataSource.Portable, not served here): sorts and
// groups a source collection for SfListView, the members FenraLix uses. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Syncfusion.DataSource.Extensions;

namespace Syncfusion.DataSource
{
    public enum ListSortDirection
    {
        Ascending,
        Descending
    }

    /// <summary>Sorts the records by the value of a property.</summary>
    public class SortDescriptor
    {
        public string PropertyName { get; set; }

        public ListSortDirection Direction { get; set; }
    }

    /// <summary>Groups the records by the value of a property; Comparer orders the groups.</summary>
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }

        public IComparer<GroupResult> Comparer { get; set; }
    }

    /// <summary>
    /// The records of Source, sorted by SortDescriptors (in order) and grouped by GroupDescriptors (one level
    /// per descriptor). DisplayItems is what a list shows: each group followed, when it is expanded, by its
    /// subgroups or records. Re-computed when Source (or its collection), the descriptors or a group's
    /// IsExpand change; PropertyChanged("DisplayItems") tells the list.
    /// </summary>
    public class DataSource : INotifyPropertyChanged
    {
        private static readonly IReadOnlyList<object> NoItems = new ReadOnlyCollection<object>(new object[0]);
        private static readonly IReadOnlyList<GroupResult> NoGroups = new ReadOnlyCollection<GroupResult>(new GroupResult[0]);

        private IEnumerable source;
        private IReadOnlyList<object> displayItems = NoItems;
        private IReadOnlyList<GroupResult> groups = NoGroups;

        public DataSource()
        {
            GroupDescriptors = new ObservableCollection<GroupDescriptor>();
            SortDescriptors = new ObservableCollection<SortDescriptor>();
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
            SortDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable Source
        {
            get => source;
            set
            {
                if (ReferenceEquals(source, value))
                {
                    return;
                }
                if (source is INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= OnSourceCollectionChanged;
                }
                source = value;
                if (source is INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += OnSourceCollectionChanged;
                }
                OnPropertyChanged(nameof(Source));
                Refresh();
            }
        }

        /// <summary>Whether new groups start expanded (true by default).</summary>
        public bool AutoExpandGroups { get; set; } = true;

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; }

        public ObservableCollection<SortDescriptor> SortDescriptors { get; }

        public IReadOnlyList<object> DisplayItems => displayItems;

        /// <summary>The top-level groups (empty when there is no GroupDescriptor).</summary>
        public IReadOnlyList<GroupResult> Groups => groups;

        /// <summary>Sorts and groups Source again.</summary>
        public void Refresh()
        {
            var records = source == null ? new List<object>() : source.Cast<object>().ToList();
            records = Sort(records);
            var descriptors = GroupDescriptors.Where(d => !string.IsNullOrEmpty(d.PropertyName)).ToList();
            groups = descriptors.Count == 0
                ? NoGroups
                : MakeGroups(records, descriptors, 0, groups).AsReadOnly();
            RebuildDisplayItems(records);
        }

        internal void OnGroupExpandChanged()
        {
            RebuildDisplayItems(null);
        }

        internal static object ValueOf(object item, string path)
        {
            object value = item;
            foreach (var name in path.Split('.'))
            {
                if (value == null)
                {
                    return null;
                }
                // A missing property gives null, as a binding would.
                var property = value.GetType().GetRuntimeProperty(name);
                value = property?.GetValue(value);
            }
            return value;
        }

        private List<object> Sort(List<object> records)
        {
            IOrderedEnumerable<object> ordered = null;
            foreach (var descriptor in SortDescriptors)
            {
                if (string.IsNullOrEmpty(descriptor.PropertyName))
                {
                    continue;
                }
                var path = descriptor.PropertyName;
                Func<object, object> key = item => ValueOf(item, path);
                var descending = descriptor.Direction == ListSortDirection.Descending;
                if (ordered == null)
                {
                    ordered = descending ? records.OrderByDescending(key, Comparer<object>.Default) : records.OrderBy(key, Comparer<object>.Default);
                }
                else
                {
                    ordered = descending ? ordered.ThenByDescending(key, Comparer<object>.Default) : ordered.ThenBy(key, Comparer<object>.Default);
                }
            }
            return ordered == null ? records : ordered.ToList();
        }

        /// <summary>
        /// Groups the (sorted) records by descriptors[level], keeping record order inside each group. Groups are
        /// ordered by the descriptor's Comparer, else by key in the direction of a SortDescriptor on the same
        /// property, else by key ascending. A group keeps IsExpand from the previous grouping with the same key.
        /// </summary>
        private List<GroupResult> MakeGroups(List<object> records, List<GroupDescriptor> descriptors, int level, IReadOnlyList<GroupResult> previous)
        {
            var descriptor = descriptors[level];
            var result = new List<GroupResult>();
            foreach (var record in records)
            {
                var key = ValueOf(record, descriptor.PropertyName);
                var group = result.FirstOrDefault(g => Equals(g.Key, key));
                if (group == null)
                {
                    var old = previous?.FirstOrDefault(g => Equals(g.Key, key));
                    group = new GroupResult(this, key, old?.IsExpand ?? AutoExpandGroups);
                    result.Add(group);
                }
                group.AddRecord(record);
            }

            IEnumerable<GroupResult> ordered;
            if (descriptor.Comparer != null)
            {
                ordered = result.OrderBy(g => g, descriptor.Comparer);
            }
            else
            {
                var sort = SortDescriptors.FirstOrDefault(s => s.PropertyName == descriptor.PropertyName);
                ordered = sort != null && sort.Direction == ListSortDirection.Descending
                    ? result.OrderByDescending(g => g.Key, Comparer<object>.Default)
                    : result.OrderBy(g => g.Key, Comparer<object>.Default);
            }
            result = ordered.ToList();

            if (level + 1 < descriptors.Count)
            {
                foreach (var group in result)
                {
                    var old = previous?.FirstOrDefault(g => Equals(g.Key, group.Key));
                    group.SetSubGroups(MakeGroups(group.Records, descriptors, level + 1, old?.SubGroups).AsReadOnly());
                }
            }
            return result;
        }

        private void RebuildDisplayItems(List<object> records)
        {
            var items = new List<object>();
            if (groups.Count == 0)
            {
                items.AddRange(records ?? displayItems);
            }
            else
            {
                AddGroups(items, groups);
            }
            displayItems = items.AsReadOnly();
            OnPropertyChanged(nameof(DisplayItems));
        }

        private static void AddGroups(List<object> items, IReadOnlyList<GroupResult> list)
        {
            foreach (var group in list)
            {
                items.Add(group);
                if (!group.IsExpand)
                {
                    continue;
                }
                if (group.SubGroups.Count > 0)
                {
                    AddGroups(items, group.SubGroups);
                }
                else
                {
                    items.AddRange(group.Records);
                }
            }
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

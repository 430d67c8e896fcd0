// Stand-in for Syncfusion.DataSource.DataSource (Syncfusion.DataSource.Portable, kept here): the items a list shows after its Filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Syncfusion.DataSource
{
    public class DataSource
    {
        readonly IEnumerable source;

        internal DataSource(IEnumerable source)
        {
            this.source = source;
            if (source is INotifyCollectionChanged changing)
                changing.CollectionChanged += (s, e) => RefreshFilter();
            RefreshFilter();
        }

        public Predicate<object> Filter { get; set; }

        public IReadOnlyList<object> DisplayItems { get; private set; }

        public void RefreshFilter()
        {
            DisplayItems = source.Cast<object>().Where(item => Filter == null || Filter(item)).ToList();
        }
    }
}

// SendNotificationTC_Page imports this namespace; nothing in it is called.
namespace Syncfusion.DataSource.Extensions
{
    public static class DataSourceExtensions
    {
    }
}

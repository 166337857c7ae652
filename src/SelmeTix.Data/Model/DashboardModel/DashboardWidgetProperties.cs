/*
 * Holds a dashboard widget's settings: a list of column definitions, which starts empty, and an
 * optional filter whose value is exposed as an array of strings. The filters property recomputes
 * that array from the filter's value on each read and returns an empty array when there is no
 * filter.
 */
using SelmeTix.Data.Model.Common;
using System;
using System.Collections.Generic;

namespace SelmeTix.Data.Model.DashboardModel
{
    public class DashboardWidgetProperties
    {
        public List<DashboardWidgetPropertyColumn> columns { get; set; } = new List<DashboardWidgetPropertyColumn>();

        public DashboardWidgetPropertyFilter filter { get; set; }

        public string[] filters { 
            get
            {
                return _getFilters();
            }
        }

        private string[] _getFilters()
        { 
            if(filter != null)
            {
                // A value starting with a bracket is treated as a list: "[a,b]" becomes {"a","b"},
                // but items are not trimmed, so "[a, b]" gives "a" and " b".
                if (filter.value.StartsWith('['))
                    return filter.value.Replace("[", "").Replace("]", "").Split(",");
                else
                    return new string[] { filter.value };
            }

            return new string[0];
        }
    }

    public class DashboardWidgetPropertyColumn
    {
        public string name { get; set; }
        public DashboardWidgetPropertyColumnType type { get; set; }
        public string format { get; set; }
        public string title { get; set; }
        public string formula { get; set; }
    }

    public class DashboardWidgetPropertyFilter
    {
        public string value { get; set; }
        public string title { get; set; }
    }

   
}

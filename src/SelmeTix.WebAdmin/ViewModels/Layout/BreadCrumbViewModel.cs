/*
 * Builds the ordered list of title and URL pairs for a breadcrumb trail, either from a list, from
 * one starting item, or by chaining Add.
 */
using System.Collections.Generic;

namespace SelmeTix.WebAdmin.ViewModels.Layout
{
      public class BreadCrumbViewModel
      {
            public List<BreadCrumbItem> Items { get; set; } = new List<BreadCrumbItem>();

            public BreadCrumbViewModel()
            {
            }

            /// <summary>
            /// The passed list becomes Items itself, so later Add calls also append to the caller's
            /// list.
            /// </summary>
            public BreadCrumbViewModel(List<BreadCrumbItem> list)
            {
                  this.Items = list;
            }

            public BreadCrumbViewModel(string Title, string Url)
            {
                  Items.Add(new BreadCrumbItem()
                  {
                        Title = Title,
                        Url = Url
                  });
            }

            /// <summary>
            /// Returns the same instance for chaining: new BreadCrumbViewModel("Home",
            /// "/").Add("Users", "/users") yields two items in that order.
            /// </summary>
            public BreadCrumbViewModel Add(string Title, string Url)
            {
                  Items.Add(new BreadCrumbItem()
                  {
                        Title = Title,
                        Url = Url
                  });
                  return this;
            }

      }

      public class BreadCrumbItem
      {
            public string Title { get; set; }

            public string Url { get; set; }

            public BreadCrumbItem()
            {
            }

            public BreadCrumbItem(string Title, string Url)
            {
                  this.Title = Title;
                  this.Url = Url;
            }
      }
}

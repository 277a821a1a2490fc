// Stand-in for Xamarin.Forms.Extended: a collection that loads more on demand, and the list behavior that asks for it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        Task LoadMoreAsync();
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }
        public Func<bool> OnCanLoadMore { get; set; }

        public bool CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

        public async Task LoadMoreAsync()
        {
            if (OnLoadMore == null)
                return;
            foreach (var item in await OnLoadMore() ?? new T[0])
                Add(item);
        }
    }

    public class InfiniteScrollBehavior : Behavior
    {
        bool loading;

        /// <summary>
        /// The ItemAppearing handler is never removed, because OnDetachingFrom is not overridden,
        /// whereas the library's behavior unhooks its handler when detached.
        /// </summary>
        protected internal override void OnAttachedTo(BindableObject bindable)
        {
            var list = (ListView)bindable;
            list.ItemAppearing += async (sender, e) =>
            {
                if (loading || !(list.ItemsSource is IList items) || items.Count == 0 || !Equals(e.Item, items[items.Count - 1]))
                    return;
                if (!(list.ItemsSource is IInfiniteScrollLoader loader) || !loader.CanLoadMore)
                    return;
                loading = true;
                try
                {
                    await loader.LoadMoreAsync();
                }
                finally
                {
                    loading = false;
                }
            };
        }
    }
}

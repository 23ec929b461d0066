using System;
using System.Linq;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins
{
    internal static partial class ObservableExtensions
    {
        /// <summary>
        /// Subscribes to the list <see cref="CollectionChanged"/> event.
        /// Invokes <see cref="subscribeItem"/> with every element of the list and subscribes an <see cref="IDisposable"/> that is returned by this function to the list --
        /// invokes dispose on removal.
        /// Returns an <see cref="IDisposable"/> that when being disposed removes all subscriptions from the list.
        /// </summary>
        /// <typeparam name="TI"></typeparam>
        /// <param name="list"></param>
        /// <param name="subscribeItem"></param>
        /// <returns></returns>
        public static IDisposable ObserveList<TI>(this IObservableList<TI> list, Func<TI, int, IDisposable> subscribeItem)
        {
            // Same as the overload below without a removal callback.
            return list.ObserveList(subscribeItem, null);
        }

        /// <summary>
        /// Subscribes to the list <see cref="CollectionChanged"/> event.
        /// Invokes <see cref="subscribeItem"/> with every element of the list and subscribes an <see cref="IDisposable"/> that is returned by this function to the list --
        /// invokes dispose on removal. Invokes <see cref="removedAction"/> on removal with the removed element, if it is not null.
        /// Returns an <see cref="IDisposable"/> that when being disposed removes all subscriptions from the list.
        /// </summary>
        /// <typeparam name="TI"></typeparam>
        /// <param name="list"></param>
        /// <param name="subscribeItem"></param>
        /// <param name="removedAction"></param>
        /// <returns></returns>
        public static IDisposable ObserveList<TI>(this IObservableList<TI> list, Func<TI, int, IDisposable> subscribeItem, Action<TI>? removedAction)
        {
            // One subscription per current item, kept index-aligned with the list.
            var subscribed = list.Select(subscribeItem).ToList();
            CollectionChangedHandler handler = (_, evt) =>
            {
                // Add, Remove and Replace all use NewStartingIndex; they rely on the event setting
                // it to the affected position, and a single item per event is assumed.
                int index = evt.NewStartingIndex;
                switch (evt.Action)
                {
                    // Reset drops every item subscription and does not resubscribe to items still
                    // in the list.
                    case NotifyCollectionChangedAction.Reset:
                        subscribed.ForEach(item => item.Dispose());
                        subscribed.Clear();
                        if (removedAction != null && evt.OldItems != null)
                        {
                            foreach (var removed in evt.OldItems)
                                removedAction((TI) removed);
                        }
                        break;
                    case NotifyCollectionChangedAction.Add:
                        // Inserting at the same index keeps subscriptions aligned with list
                        // positions.
                        subscribed.Insert(index, subscribeItem(list[index], index));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Only the subscription at the index is disposed; removedAction receives
                        // only the first old item.
                        subscribed[index].Dispose();
                        subscribed.RemoveAt(index);
                        if (removedAction != null && evt.OldItems != null && evt.OldItems.Count > 0)
                        {
                            var removed = (TI)evt.OldItems[0];
                            removedAction(removed);
                        }

                        break;
                    case NotifyCollectionChangedAction.Replace:
                        // The old item's subscription is disposed before the new item at that
                        // index is subscribed.
                        subscribed[index].Dispose();
                        subscribed[index] = subscribeItem(list[index], index);
                        break;
                }
            };
            list.CollectionChanged += handler;
            // Disposal detaches the list handler first, then disposes every remaining item
            // subscription.
            return DisposableCollection.From(() => list.CollectionChanged -= handler, () => subscribed.ForEach(s => s.Dispose()));
        }
    }
}

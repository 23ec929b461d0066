/*
 * Extension methods that turn INotifyPropertyChanged and INotifyCollectionChanged events into
 * subscription objects that can be disposed. The base Listen passes every changed property name to
 * a callback, and the other Listen overloads keep only the events for one name, taken from a
 * member-access lambda. The chained overloads follow a path of nested models through ListenImpl.
 * When the outer property changes, ListenImpl disposes the subscription on the old inner model,
 * subscribes to the new one and then fires the callback. ListenCollection works the same way for
 * collection-valued properties and reports a swapped collection as a Reset. Observe and
 * ObserveList keep one subscription for each current value or list item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common.Model
{
    public static class ActiveModelListenExtensions
    {
        /// <summary>
        /// The handler is kept in a local so that the same delegate instance can be removed later.
        /// </summary>
        public static IDisposable Listen<TModel>(this TModel model, Action<string> action) where TModel : INotifyPropertyChanged
        {
            PropertyChangedEventHandler handler = (sender, args) =>
            {
                action(args.PropertyName);
            };
            model.PropertyChanged += handler;
            return new ActionDisposable<TModel>(m => m.PropertyChanged -= handler, model);
        }
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action action) where TModel : INotifyPropertyChanged
        {
            // The name is read once, and events are then matched by exact string equality, so
            // events with a null or empty property name do not match.
            var memberName = model.GetPropertyName(getter1);
            return model.Listen(propertyName => { if (propertyName == memberName) action(); });
        }
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action<TModel> action) where TModel : INotifyPropertyChanged
        {
            var memberName = model.GetPropertyName(getter1);
            return model.Listen(propertyName => { if (propertyName == memberName) action(model); });
        }

        /// <summary>
        /// For example, with getters a =&gt; a.B and b =&gt; b.C, the action fires when B is
        /// replaced and when C changes on the current B.
        /// </summary>
        public static IDisposable Listen<TModel1, TModel2, TValue>(
            this TModel1 model,
            Expression<Func<TModel1, TModel2>> getter1,
            Expression<Func<TModel2, TValue>> getter2,
            Action action
        ) where TModel1 : class, INotifyPropertyChanged where TModel2 : class, INotifyPropertyChanged
        {
            return ListenImpl(model, getter1, action, model2 => model2.Listen(getter2, action));
        }
        
        public static IDisposable Listen<TModel1, TModel2, TModel3, TValue>(
            this TModel1 model,
            Expression<Func<TModel1, TModel2>> getter1,
            Expression<Func<TModel2, TModel3>> getter2,
            Expression<Func<TModel3, TValue>> getter3,
            Action action
        ) where TModel1 : class, INotifyPropertyChanged where TModel2 : class, INotifyPropertyChanged where TModel3 : class, INotifyPropertyChanged
        {
            return ListenImpl(model, getter1, action, model2 => model2.Listen(getter2, getter3, action));
        }

        /// <summary>
        /// Watches one property of model that holds another notifying model and keeps an inner
        /// subscription, created by innerModelAction, on whichever object the property currently
        /// holds.
        /// </summary>
        static IDisposable ListenImpl<TModel1, TModel2>(TModel1 model, Expression<Func<TModel1, TModel2>> getter1, Action action, Func<TModel2, IDisposable> innerModelAction)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            // This local is shared by the subscribe closure and the final disposable, so it always
            // refers to the subscription on the current inner model.
            IDisposable innerDisposable = null;
            var subscribe = new Action(() =>
            {
                if (innerDisposable != null)
                {
                    innerDisposable.Dispose();
                    innerDisposable = null;
                }
                // When the inner model is null, no inner subscription exists until the property
                // changes to a non-null value.
                var innerModel = getter1.Compile()(model);
                if (innerModel != null)
                    innerDisposable = innerModelAction(innerModel);
            });
            // The inner subscription moves to the new model before the action runs.
            var modelDisposable = model.Listen(getter1, () =>
            {
                subscribe();
                action();
            });
            // The initial subscribe attaches to an inner model that is already present; the action
            // is not called at this point.
            subscribe();
            // Disposing releases the inner subscription first and then the outer one; the lambda
            // ignores its bool argument.
            return new ActionDisposable<bool>(b =>
            {
                innerDisposable?.Dispose();
                modelDisposable?.Dispose();
            }, true);
        }

        public static IDisposable ListenCollection<TModel, TValue>(this TModel model,
            Expression<Func<TModel, TValue>> getter1,
            Action<NotifyCollectionChangedEventArgs> action
        ) where TModel : INotifyPropertyChanged where TValue : class, INotifyCollectionChanged
        {
            // Each subscribed collection gets its own handler, which forwards the collection's
            // change arguments to the action unchanged.
            Func<TValue, IDisposable> collectionAction = collection =>
            {
                NotifyCollectionChangedEventHandler handler = (sender, args) => action(args);
                collection.CollectionChanged += handler;
                return new ActionDisposable<TValue>(m => m.CollectionChanged -= handler, collection);
            };
            IDisposable innerDisposable = null;
            var subscribe = new Action(() =>
            {
                if (innerDisposable != null)
                {
                    innerDisposable.Dispose();
                    innerDisposable = null;
                }
                var collection = getter1.Compile()(model);
                if (collection != null)
                    innerDisposable = collectionAction(collection);
            });
            // Replacing the whole collection is reported as a Reset because the new contents bear
            // no relation to the old ones.
            var cb = model.Listen(getter1, () =>
                {
                    subscribe();
                    action(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                });
            subscribe();
            // Disposing detaches both the handler on the current collection and the property
            // listener.
            return DisposablesCollection.From(new ActionDisposable<bool>(b => innerDisposable?.Dispose(), true), cb);
        }
        public static IDisposable ListenCollection<TModel1, TModel2, TValue>(
            this TModel1 model,
            Expression<Func<TModel1, TModel2>> getter1,
            Expression<Func<TModel2, TValue>> getter2,
            Action<NotifyCollectionChangedEventArgs> action
        ) where TModel1 : class, INotifyPropertyChanged where TModel2 : class, INotifyPropertyChanged where TValue : class, INotifyCollectionChanged
        {
            // A change of the intermediate model is also reported as a Reset, while changes inside
            // the current collection pass through with their own arguments.
            Action resetListener = () => action(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            return ListenImpl(model, getter1, resetListener, model2 => model2.ListenCollection(getter2, action));
        }
        /// <summary>
        /// The instance only supplies the type for inference; the lambda body must be a member
        /// access, or the cast throws.
        /// </summary>
        public static string GetPropertyName<TI, TR>(this TI instance, Expression<Func<TI, TR>> propertyGetter)
        {
            return ((MemberExpression)propertyGetter.Body).Member.Name;
        }

        /// <summary>
        /// Calls enter with the current value at once. On each change it calls leave with the old
        /// value and enter with the new one, and disposing calls leave on the last value. For
        /// example, a value that goes from A to B gives enter(A), leave(A), enter(B), and disposing
        /// then gives leave(B). Null callbacks are replaced by NoAction.
        /// </summary>
        public static IDisposable Observe<T, TI>(this T obj, Expression<Func<T, TI>> getterExpr, Action<TI> leave, Action<TI> enter) where T : INotifyPropertyChanged
        {
            var getter = getterExpr.Compile();
            leave = leave ?? NoAction;
            enter = enter ?? NoAction;
            var lastValue = getter(obj);
            enter(lastValue);
            return DisposablesCollection.From(
                obj.Listen(getterExpr, () =>
                {
                    leave(lastValue);
                    lastValue = getter(obj);
                    enter(lastValue);
                }),
                new ActionDisposable<bool>(b => leave(lastValue), true)
            );
        }
        /// <summary>
        /// Holds one subscription for the current value: leaving disposes the last one, and
        /// entering stores the result of subscribe for the new value. A null result is skipped when
        /// disposed.
        /// </summary>
        public static IDisposable Observe<T, TI>(this T obj, Expression<Func<T, TI>> getterExpr, Func<TI, IDisposable> subscribe) where T : INotifyPropertyChanged
        {
            IDisposable last = null;
            return obj.Observe(getterExpr, oldObj => { last?.Dispose(); }, newObj => { last = subscribe(newObj); });
        }

        static void NoAction<TI>(TI arg)
        {
        }
        
        /// <summary>
        /// Keeps one subscription for each list index inside the observed range, keyed by index. At
        /// the start, indexes run from Start to End inclusive and stop at list.Count, so Start 2,
        /// End 5 and Count 4 subscribe indexes 2 and 3.
        /// </summary>
        public static IDisposable ObserveRangeOnStaticCollection<T>(this IItemCollection<T> list, Observable<Range> observedRange, Func<T, int, IDisposable> subscribeItem)
        {
            var subscribed = new Dictionary<int, IDisposable>();
            for(var i = observedRange.Value.Start; (i < list.Count && i <= observedRange.Value.End); ++i)
            {
                subscribed.Add(i, subscribeItem(list[i], i));
            }
            // On a range change, the range is clipped to the list's bounds, subscriptions outside
            // it are disposed and missing indexes are subscribed. An empty list skips the update.
            PropertyChangedEventHandler rangeChanged = (sender, args) =>
            {
                if (list.Count == 0) return;
                var range = observedRange.Value.Intersect(new Range(0, list.Count));
                // ToArray takes a snapshot, because removing from the dictionary during
                // enumeration would throw InvalidOperationException.
                foreach(var i in subscribed.Where(p => !range.Contains(p.Key)).ToArray())
                {
                    i.Value.Dispose();
                    subscribed.Remove(i.Key);
                }
                foreach(var p in range.Points().Where(p => !subscribed.ContainsKey(p)))
                {
                    subscribed.Add(p, subscribeItem(list[p], p));
                }
            };
            // Only range changes trigger updates; changes to the list's item count are not watched
            // here.
            observedRange.PropertyChanged += rangeChanged;
            return DisposablesCollection.From(
                () => observedRange.PropertyChanged -= rangeChanged,
                () =>
                {
                    subscribed.Values.ForEach(d => d.Dispose());
                    subscribed.Clear();
                }
            );
        }

        /// <summary>
        /// The subscribed list runs parallel to the collection, so subscribed[i] belongs to
        /// list[i]. The initial Select uses the overload that passes each item with its index.
        /// </summary>
        public static IDisposable ObserveList<TI>(this ObservableCollection<TI> list, Func<TI, int, IDisposable> subscribeItem, Action<TI> removedAction)
        {
            var subscribed = list.Select(subscribeItem).ToList();
            NotifyCollectionChangedEventHandler handler = (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        {
                            // Reset disposes and clears every item subscription.
                            subscribed.ForEach(d => d.Dispose());
                            subscribed.Clear();
                            if (removedAction != null)
                                args.OldItems?.Cast<TI>().ForEach(removedAction);
                            break;
                        }
                    case NotifyCollectionChangedAction.Add:
                        {
                            // With a known index, the new item at that position is subscribed and
                            // inserted into the parallel list. Later entries shift up by one, as
                            // they do in the collection.
                            var insertPos = args.NewStartingIndex;
                            if (insertPos >= 0)
                            {
                                subscribed.Insert(insertPos, subscribeItem(list[insertPos], insertPos));
                            }
                            else
                            {
                                // Without an index, new items are appended and each one gets the
                                // current subscription count as its index.
                                args.NewItems?.Cast<TI>().ForEach(item => subscribed.Add(subscribeItem(item, subscribed.Count)));
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        {
                            // Remove and Replace share the removal step, and Replace then
                            // subscribes the new item in the same place.
                            var removePos = args.OldStartingIndex;
                            if (removePos >= 0) 
                            {
                                subscribed[removePos].Dispose();
                                subscribed.RemoveAt(removePos);
                            }
                            else
                            {
                                args.OldItems.Cast<TI>().ForEach(item =>
                                {
                                    // Without an index, the position of each old item is looked up
                                    // in the list, and items that are not found are skipped.
                                    var index = list.IndexOf(item);
                                    if (index < 0) return;
                                    subscribed[index].Dispose();
                                    subscribed.RemoveAt(index);
                                });
                            }
                            if (removedAction != null)
                                args.OldItems?.Cast<TI>().ForEach(removedAction);
                            if (args.Action == NotifyCollectionChangedAction.Replace)
                            {
                                if (removePos >= 0)
                                    subscribed.Insert(removePos, subscribeItem(list[removePos], removePos));
                                else
                                    args.NewItems?.Cast<TI>().ForEach(item => subscribed.Add(subscribeItem(item, subscribed.Count)));
                            }
                            break;
                        }

                }
            };
            list.CollectionChanged += handler;
            // Disposing detaches the handler and disposes the item subscriptions that are current
            // at that time.
            return DisposablesCollection.From(() => list.CollectionChanged -= handler, () => subscribed.ForEach(d => d.Dispose()));
        }
        
        /// <summary>
        /// Enumerates the sequence once, right away, and subscribes each item; the returned object
        /// disposes all of those subscriptions together.
        /// </summary>
        public static IDisposable ObserveList<TI>(this IEnumerable<TI> list, Func<TI, IDisposable> subscribeItem)
        {
            var subscribed = list.Select(subscribeItem).ToList();
            return DisposablesCollection.From(() => subscribed.ForEach(d => d.Dispose()));
        }
    }
}

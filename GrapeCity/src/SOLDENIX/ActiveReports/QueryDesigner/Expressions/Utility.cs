/*
 * Wires callbacks to property-change and collection-change notifications and returns an
 * IDisposable that undoes each subscription. Property paths are given as expression trees: the
 * last member name filters PropertyChanged events, and the compiled getter reads the current
 * value. Multi-level paths re-subscribe to the inner model whenever the outer property changes, so
 * listeners follow object replacement. Observe and ObserveList keep per-value or per-item
 * subscriptions in step with their source. AliasValidator rejects aliases that contain bracket or
 * quote characters.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    static class ObservableHelper
    {
        /// <summary>
        /// Each call creates its own handler instance, and the returned disposable removes exactly
        /// that handler from the same model.
        /// </summary>
        public static IDisposable Listen<TModel>(this TModel model, Action<string> action)
            where TModel : INotifyPropertyChanged
        {
            var handler = new PropertyChangedEventHandler((sender, args) => action(args.PropertyName));
            model.PropertyChanged += handler;
            return new ActionDisposable<TModel>(m => m.PropertyChanged -= handler, model);
        }

        /// <summary>
        /// Fires only when the raised name equals the getter's member name; a notification with a
        /// null or empty property name does not match.
        /// </summary>
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action action)
            where TModel : INotifyPropertyChanged
        {
            var memberName = model.GetPropertyName(getter1);
            Action<string> action1 = propertyName =>
            {
                if (propertyName == memberName)
                {
                    action();
                }
            };

            return model.Listen(action1);
        }

        private static void NoAction<TI>(TI arg)
        {
        }

        /// <summary>
        /// Same filter as the overload above, but passes the model itself to the callback.
        /// </summary>
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action<TModel> action)
            where TModel : INotifyPropertyChanged
        {
            var memberName = model.GetPropertyName(getter1);
            Action<string> action1 = propertyName =>
            {
                if (propertyName == memberName)
                {
                    action(model);
                }
            };

            return model.Listen(action1);
        }

        /// <summary>
        /// Listens to getter2 on whatever object getter1 currently returns and calls action on a
        /// change at either level.
        /// </summary>
        public static IDisposable Listen<TModel1, TModel2, TValue>(this TModel1 model, Expression<Func<TModel1, TModel2>> getter1, Expression<Func<TModel2, TValue>> getter2, Action action)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
        {
            Func<TModel2, IDisposable> innerModelAction = model2 => model2.Listen(getter2, action);

            var result = ListenImpl(model, getter1, action, innerModelAction);
            return result;
        }

        public static IDisposable Listen<TModel1, TModel2, TModel3, TValue>(this TModel1 model, Expression<Func<TModel1, TModel2>> getter1, Expression<Func<TModel2, TModel3>> getter2, Expression<Func<TModel3, TValue>> getter3, Action action)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
            where TModel3 : class, INotifyPropertyChanged
        {
            Func<TModel2, IDisposable> innerModelAction = model2 => model2.Listen(getter2, getter3, action);

            var result = ListenImpl(model, getter1, action, innerModelAction);
            return result;
        }

        /// <summary>
        /// Shared core of the nested listeners: it keeps at most one live inner subscription, held
        /// in innerDisposable, and swaps it whenever the outer property changes.
        /// </summary>
        private static IDisposable ListenImpl<TModel1, TModel2>(TModel1 model, Expression<Func<TModel1, TModel2>> getter1, Action action, Func<TModel2, IDisposable> innerModelAction)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            IDisposable innerDisposable =  null;
            // Old inner subscription is dropped before the getter is read again, so a replaced
            // inner model stops raising callbacks; a null inner model leaves no inner
            // subscription.
            Action subscribe = () =>
            {
                innerDisposable?.Dispose();
                innerDisposable = null;
                
                var model2 = getter1.Compile()(model);
                if (model2 != null)
                {
                    innerDisposable = innerModelAction(model2);
                }
            };

            // On an outer change, it re-subscribes first and then calls action, so the callback
            // sees the inner listener already attached to the new object.
            var modelDisposable = model.Listen(getter1, () =>
            {
                subscribe();
                action();
            });

            // The initial subscribe attaches to the current inner model without calling action.
            subscribe();

            // Disposes the inner subscription before the outer one.
            return new ActionDisposable<bool>(b =>
            {
                innerDisposable?.Dispose();
                modelDisposable?.Dispose();
            }, true);
        }

        /// <summary>
        /// Forwards CollectionChanged events from the collection at getter1 and follows replacement
        /// of that collection through the same dispose-then-resubscribe pattern as ListenImpl.
        /// </summary>
        public static IDisposable ListenCollection<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action<CollectionChangedArgs> action)
            where TModel : class, INotifyPropertyChanged
            where TValue : class, ICollectionNotifier
        {
            Func<TValue, IDisposable> collectionAction = collection =>
            {
                CollectionChangedHandler handler =
                    (sender, args) => action(args);

                collection.CollectionChanged += handler;

                return new ActionDisposable<TValue>(m =>
                {
                    m.CollectionChanged -= handler;
                }, collection);
            };

            IDisposable innerDisposable = null;
            Action subscribe = () =>
            {
                innerDisposable?.Dispose();
                innerDisposable = null;
                
                var collection = getter1.Compile()(model);
                if (collection != null)
                {
                    innerDisposable = collectionAction(collection);
                }
            };

            // Replacing the whole collection is reported to the callback as a Reset, after the
            // handler has moved to the new collection.
            var modelDisposable = model.Listen(getter1, () =>
            {
                subscribe();
                action(new CollectionChangedArgs(NotifyCollectionChangedAction.Reset));
            });

            subscribe();

            // Disposables2 runs these in order: the collection handler is removed first, then the
            // property listener.
            return Disposables2.From(() => innerDisposable?.Dispose(), () => modelDisposable?.Dispose());
        }

        public static IDisposable ListenCollection<TModel1, TModel2, TValue>(this TModel1 model, Expression<Func<TModel1, TModel2>> getter1, Expression<Func<TModel2, TValue>> getter2, Action<CollectionChangedArgs> action)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
            where TValue : class, ICollectionNotifier
        {
            Func<TModel2, IDisposable> innerModelAction = model2 => model2.ListenCollection(getter2, action);

            // A change anywhere along the outer path is reported as a Reset; changes inside the
            // collection are forwarded unchanged by the inner ListenCollection.
            return ListenImpl(model, getter1, () => action(new CollectionChangedArgs(NotifyCollectionChangedAction.Reset)), innerModelAction);
        }

        /// <summary>
        /// Reads the member name from the lambda body; m =&gt; m.Name gives "Name" and m =&gt;
        /// m.A.B gives "B". A body that is not a member access fails the cast.
        /// </summary>
        public static string GetPropertyName<TI, TR>(this TI instance, Expression<Func<TI, TR>> propertyGetter)
        {
            var unaryExpression = (MemberExpression)propertyGetter.Body;
            return unaryExpression.Member.Name;
        }

        /// <summary>
        /// Tracks one value through enter and leave callbacks: enter runs now with the current
        /// value, each change calls leave on the old value and then enter on the new one, and
        /// disposal calls leave on the last value. A null leave or enter callback becomes a no-op.
        /// </summary>
        public static IDisposable Observe<T, TI>(this T obj, Expression<Func<T, TI>> getterExpr, Action<TI> leave, Action<TI> enter)
            where T : INotifyPropertyChanged
        {
            var getter = getterExpr.Compile();
            leave = leave ?? ((arg) => NoAction(arg));
            enter = enter ?? ((arg) => NoAction(arg));
            var lastValue = getter(obj);
            enter(lastValue);

            // Disposal order matters here: the property listener is removed before the final
            // leave, so no enter can follow it.
            return Disposables2.From(
                obj.Listen(getterExpr, () =>
                {
                    var lastValueL = lastValue;
                    leave(lastValueL);
                    lastValue = getter(obj);
                    enter(lastValue);
                }),
                new ActionDisposable<bool>((b) => leave(lastValue), true)
            );
        }

        /// <summary>
        /// Keeps one subscription for the current value: leave disposes the previous one and enter
        /// stores the result of subscribe for the new value. Because the final leave runs on
        /// disposal, the last subscription is disposed too.
        /// </summary>
        public static IDisposable Observe<T, TI>(this T obj, Expression<Func<T, TI>> getterExpr, Func<TI, IDisposable> subscribe)
            where T : INotifyPropertyChanged
        {
            IDisposable last = null;

            return obj.Observe(getterExpr, (oldObj) =>
            {
                if (last != null)
                {
                    last.Dispose();
                }
            }, newObj =>
            {
                last = subscribe(newObj);
            });
        }

        /// <summary>
        /// Same as the overload below without a removal callback.
        /// </summary>
        public static IDisposable ObserveList<TI>(this IObservableList<TI> list, Func<TI, int, IDisposable> subscribeItem)
        {
            return list.ObserveList(subscribeItem, null);
        }

        /// <summary>
        /// Keeps one subscription per list item in a parallel list, so subscribed[i] belongs to
        /// list[i]; subscribeItem receives each item and its index.
        /// </summary>
        public static IDisposable ObserveList<TI>(this IObservableList<TI> list, Func<TI, int, IDisposable> subscribeItem, Action<TI> removedAction)
        {
            // The Select overload with an index supplies the position, so initial subscriptions
            // are made in list order.
            var subscribed = list.Select(subscribeItem).ToList();
            var handler = new CollectionChangedHandler((sender, args) =>
            {
                // Every case below uses NewStartingIndex as the position of the affected item.
                var i = args.NewStartingIndex;
                switch (args.Action)
                {
                    // Reset disposes and clears all item subscriptions and calls removedAction for
                    // each old item when both are present.
                    case NotifyCollectionChangedAction.Reset:
                        subscribed.ForEach(d => d.Dispose());
                        subscribed.Clear();
                        if (removedAction != null && args.OldItems != null)
                        {
                            foreach (TI item in args.OldItems)
                            {
                                removedAction(item);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Add:
                        // Subscribes to the item now at the index and inserts it there, which
                        // shifts later subscriptions to keep the parallel order.
                        subscribed.Insert(i, subscribeItem(list[i], i));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        subscribed[i].Dispose();
                        subscribed.RemoveAt(i);
                        // Only the first old item is passed to removedAction.
                        if (removedAction != null && args.OldItems != null && args.OldItems.Count > 0)
                        {
                            var val = (TI)args.OldItems[0];
                            removedAction(val);
                        }
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        subscribed[i].Dispose();
                        subscribed[i] = subscribeItem(list[i], i);
                        break;
                    // Other actions change nothing here.
                    default:
                        break;
                }
            });
            list.CollectionChanged += handler;

            // The handler is detached before the remaining item subscriptions are disposed, so no
            // event can add to the list while it is being torn down.
            return Disposables2.From(
                () => list.CollectionChanged -= handler,
                () => subscribed.ForEach(d => d.Dispose()));
        }
    }

    static class AliasValidator
    {
        private const string InvalidChars = "[]\"";

        /// <summary>
        /// Null or empty values pass; any value that contains '[', ']' or '"' throws
        /// ArgumentException with the resource message formatted around the value.
        /// </summary>
        public static void Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (value.IndexOfAny(InvalidChars.ToCharArray()) >= 0)
            {
                var message = string.Format(GrapeCity.ActiveReports.QueryDesigner.Resources.VQDResources.AliasIsInvalid, value);
                throw new ArgumentException(message);
            }
        }
    }
}

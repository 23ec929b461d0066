using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
    /// <summary>
    /// A helper class for observing model changes.
    /// </summary>
    internal static partial class ObservableExtensions
    {
        /// <summary>
        /// Subscribes to the model <see cref="INotifyPropertyChanged.PropertyChanged"/> event. 
        /// Invokes <see cref="action"/> with the propertyName the <see cref="PropertyChangedEventArgs"/> contains as a parameter.
        /// Returns an <see cref="IDisposable"/> that disposes this subscription.
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="model"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IDisposable Listen<TModel>(this TModel model, Action<string?> action) where TModel : INotifyPropertyChanged
        {
            // The name is passed through as given, including null or empty, which by convention
            // mean all properties changed; callers filtering by name will not match those.
            var handler = new PropertyChangedEventHandler((_, evt) => action(evt.PropertyName));
            model.PropertyChanged += handler;
            // The model is held by the disposable so the handler can be detached from the same
            // instance later.
            return new DelegateDisposable<TModel>((m) => m.PropertyChanged -= handler, model);
        }

        /// <summary>
        /// Subscribes to the property <see cref="propertyGetter"/> <see cref="INotifyPropertyChanged.PropertyChanged"/> event. 
        /// Invokes <see cref="action"/> once after each change to <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="propertyGetter"/> property.
        /// Returns an <see cref="IDisposable"/> that disposes this subscription.
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="model"></param>
        /// <param name="propertyGetter"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> propertyGetter,
            Action action) where TModel : INotifyPropertyChanged
        {
            // The name is resolved once; a null or empty property name in the event does not
            // trigger the action.
            string memberName = model.GetPropertyName(propertyGetter);
            return model.Listen(propName =>
            {
                if (propName == memberName)
                {
                    action();
                }
            });
        }

        /// <summary>
        /// Subscribes to the property <see cref="propertyGetter"/> <see cref="INotifyPropertyChanged.PropertyChanged"/> event. 
        /// Invokes <see cref="action"/> once after each change to <see cref="INotifyPropertyChanged.PropertyChanged"/> event for the <see cref="propertyGetter"/> property.
        /// Returns an <see cref="IDisposable"/> that disposes this subscription.
        /// </summary>
        /// <typeparam name="TModel"></typeparam>
        /// <param name="model"></param>
        /// <param name="propertyGetter"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> propertyGetter,
            Action<TModel> action) where TModel : INotifyPropertyChanged
        {
            string memberName = model.GetPropertyName(propertyGetter);
            return model.Listen(propName =>
            {
                if (propName == memberName)
                {
                    action(model);
                }
            });
        }

        /// <summary>
        /// Iterates the property chain <see cref="getter1"/>, <see cref="getter2"/>, verifies whether it is not null
        /// and subscribes to every INotifyPropertyChanged model in the chain with the invocation of <see cref="action"/> on PropertyChanged event.
        /// Every time one of the intermediary properties has been changed the observation repeats from this property.
        /// <param name="model"></param>
        /// <param name="getter1"></param>
        /// <param name="getter2"></param>
        /// <param name="action"></param>
        /// <typeparam name="TModel1"></typeparam>
        /// <typeparam name="TModel2"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        public static IDisposable Listen<TModel1, TModel2, TValue>(this TModel1 model, Expression<Func<TModel1, TModel2>> getter1,
            Expression<Func<TModel2, TValue>> getter2, Action action)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
        {
            // Rebinds the inner subscription whenever getter1's value changes; the action fires
            // for changes at either level.
            return model.Listen(getter1, action, mod2 => mod2.Listen(getter2, action));
        }

        /// <summary>
        /// Iterates the property chain <see cref="getter1"/>, <see cref="getter2"/>, <see cref="getter3"/>, verifies whether it is not null
        /// and subscribes to every INotifyPropertyChanged model in the chain with the invocation of <see cref="action"/> on PropertyChanged event.
        /// Each time any of the intermediary properties has been changed the observation repeats from the beginning of property chain.
        /// <param name="model"></param>
        /// <param name="getter1"></param>
        /// <param name="getter2"></param>
        /// <param name="getter3"></param>
        /// <param name="action"></param>
        /// <typeparam name="TModel1"></typeparam>
        /// <typeparam name="TModel2"></typeparam>
        /// <typeparam name="TModel3"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        public static IDisposable Listen<TModel1, TModel2, TModel3, TValue>(this TModel1 model, Expression<Func<TModel1, TModel2>> getter1,
            Expression<Func<TModel2, TModel3>> getter2, Expression<Func<TModel3, TValue>> getter3, Action action)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged where TModel3 : class, INotifyPropertyChanged
        {
            // Recursion builds one nested subscription per chain level, each rebound when its
            // parent property changes.
            return model.Listen(getter1, action, mod2 => mod2.Listen(getter2, getter3, action));
        }

        /// <summary>
        /// Subscribes to all the PropertyChanged events of INotifyPropertyChanged sequentially from model to each property returned
        /// by <see cref="getter1"/> in property chain returned by <see cref="innerModelAction"/>.
        /// On each PropertyChanged event the chain is added one element. When property value is null and can't be added to chain
        /// the chain is not expanded further and will be repeated from the beginning on the next PropertyChanged event, until the value returned
        /// by the property chain is not null again.
        /// </summary>
        /// <returns>An IDisposable object that unsubscribes to all actions when being disposed.</returns>
        private static IDisposable Listen<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action action, Func<TValue, IDisposable> innerModelAction)
            where TModel : class, INotifyPropertyChanged where TValue : class, INotifyPropertyChanged
        {
            // Holds the subscription to the current inner model; it is replaced on every change of
            // getter1.
            IDisposable? innerDisposable = null;
            if (model == null) throw new ArgumentNullException(nameof(model));
            // Old inner subscription is disposed before getter1 is read again, so at most one
            // inner model is observed at a time.
            Action subscribe = () =>
            {
                if (innerDisposable != null)
                {
                    innerDisposable.Dispose();
                    innerDisposable = null;
                }

                // The expression is compiled again on every call, which costs a compilation per
                // change.
                var innerModel = getter1.Compile().Invoke(model);
                // ReSharper disable once ConstantConditionalAccessQualifier
                if (innerModel != null)
                {
                    innerDisposable = innerModelAction(innerModel);
                }
            };
            // Rebinding happens before the action, so the action sees the new chain already
            // subscribed.
            var modelDisposable = model.Listen(getter1, () =>
            {
                subscribe();
                action();
            });
            // Initial binding; no action fires for it.
            subscribe();
            // The disposable tears down both the current inner subscription and the outer one.
            return new DelegateDisposable<bool>(_ =>
            {
                innerDisposable?.Dispose();
                modelDisposable?.Dispose();
            }, true);
        }

        /// <summary>
        /// Iterates the property chain <see cref="getter1"/>, verifies whether it is not null.
        /// Each time any of the intermediary properties has been changed the observation repeats from the beginning of property chain.
        /// Subscribes to the end of the chain model <see cref="CollectionChanged"/> event, and to every INotifyPropertyChanged model in the chain with the invocation of <see cref="action"/>
        /// on PropertyChange or CollectionChanged events.
        /// <param name="model"></param>
        /// <param name="getter1"></param>
        /// <param name="action"></param>
        /// <typeparam name="TModel"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        public static IDisposable ListenCollection<TModel, TValue>(this TModel model, Expression<Func<TModel, TValue>> getter1, Action<CollectionChangedArgs> action)
            where TModel : class, INotifyPropertyChanged
            where TValue : class, ICollectionNotifier
        {
            // Wraps a CollectionChanged subscription on the collection instance, detached on
            // dispose.
            Func<TValue, IDisposable> collectionAction = (innerModel2 =>
            {
                CollectionChangedHandler handler = (_, evt) => action(evt);
                innerModel2.CollectionChanged += handler;
                return new DelegateDisposable<TValue>(mdl => mdl.CollectionChanged -= handler, innerModel2);
            });

            IDisposable? innerDisposable = null;
            Action subscribe = () =>
            {
                if (innerDisposable != null)
                {
                    innerDisposable.Dispose();
                    innerDisposable = null;
                }

                var innerModel = getter1.Compile().Invoke(model);
                if (innerModel != null)
                {
                    innerDisposable = collectionAction(innerModel);
                }
            };
            // When the collection property itself is swapped, subscribers receive a synthetic
            // Reset, since individual item changes are unknown.
            var modelDisposable = model.Listen(getter1, () =>
            {
                subscribe();
                action(new CollectionChangedArgs(NotifyCollectionChangedAction.Reset));
            });
            // Initial binding to the current collection; no Reset is sent for it.
            subscribe();

            return new DelegateDisposable<bool>(_ =>
            {
                innerDisposable?.Dispose();
                modelDisposable?.Dispose();
            }, true);
        }

        /// <summary>
        /// Iterates the property chain <see cref="getter1"/>, <see cref="getter2"/>, verifies whether they are not null.
        /// Each time any of the intermediary properties has been changed the observation repeats from the beginning of property chain.
        /// Subscribes to the end of the chain model <see cref="CollectionChanged"/> event, and to every INotifyPropertyChanged model in the chain with the invocation of <see cref="action"/>
        /// on PropertyChange or CollectionChanged events.
        /// <param name="model"></param>
        /// <param name="getter1"></param>
        /// <param name="getter2"></param>
        /// <param name="action"></param>
        /// <typeparam name="TModel1"></typeparam>
        /// <typeparam name="TModel2"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <returns></returns>
        public static IDisposable ListenCollection<TModel1, TModel2, TValue>(this TModel1 model,
            Expression<Func<TModel1, TModel2>> getter1, Expression<Func<TModel2, TValue>> getter2, Action<CollectionChangedArgs> action)
            where TModel1 : class, INotifyPropertyChanged
            where TModel2 : class, INotifyPropertyChanged
            where TValue : class, ICollectionNotifier
        {
            // A change of getter1 also reports Reset, because the whole collection behind it may
            // differ.
            return model.Listen(getter1, () => action(new CollectionChangedArgs(NotifyCollectionChangedAction.Reset)),
                innerModel1 => innerModel1.ListenCollection(getter2, action));
        }

        /// <summary>
        /// Returns <see cref="MemberInfo.Name"/> of the member the expression <see cref="propertyGetter"/> accesses.
        /// </summary>
        /// <typeparam name="TI"></typeparam>
        /// <typeparam name="TR"></typeparam>
        /// <param name="model"></param>
        /// <param name="propertyGetter"></param>
        /// <returns></returns>
        public static string GetPropertyName<TI, TR>(this TI model, Expression<Func<TI, TR>> propertyGetter)
        {
            // Only plain member access expressions are accepted; any other shape throws
            // InvalidCastException.
            string? propertyName = ((MemberExpression)propertyGetter.Body).Member.Name;
            return propertyName;
        }

        /// <summary>
        /// Observes the value returned by <see cref="getter"/> of <see cref="obj"/> listening to the PropertyChanged event on <see cref="obj"/>.
        /// <br />
        /// <br />
        /// Invokes <see cref="enter"/> with initial value returned by the <see cref="getter"/>, then invokes <see cref="leave"/> and <see cref="enter"/> with new values on each PropertyChanged event.
        /// Invokes <see cref="leave"/> on subscription termination.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TI"></typeparam>
        /// <param name="obj"></param>
        /// <param name="getter"></param>
        /// <param name="leave"></param>
        /// <param name="enter"></param>
        /// <returns></returns>
        public static IDisposable Observe<T, TI>(this T obj, Expression<Func<T, TI>> getter, Action<TI?>? leave, Action<TI?>? enter)
            where T : INotifyPropertyChanged
        {
            // Missing callbacks are replaced by no-ops, so either may be null.
            leave = leave ?? new Action<TI?>(NoOp<TI?>);
            enter = enter ?? new Action<TI?>(NoOp<TI?>);
            var getterFunc = getter.Compile();
            var lastValue = getterFunc(obj);
            // enter runs immediately with the current value, before any subscription exists.
            enter(lastValue);
            return DisposableCollection.From(obj.Listen(getter, () =>
            {
                // leave always receives the previous value, then enter receives the new one, in
                // that order.
                leave(lastValue);
                lastValue = getterFunc(obj);
                enter(lastValue);
            }), new DelegateDisposable<bool>(_ => leave(lastValue), true));
        }

        /// <summary>
        /// Observes the value returned by <see cref="getter"/> of <see cref="obj"/> listening to the PropertyChanged event on <see cref="obj"/>.
        /// Invokes <see cref="subscribe"/> with every value returned by the <see cref="getter"/>. The last <see cref="IDisposable"/> returned by <see cref="subscribe"/> is disposed
        /// on every value change.
        /// <br />
        /// <br />
        /// Returns an IDisposable that when being disposed, removes all the listeners and disposes last returned value if it is not null.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TI"></typeparam>
        /// <param name="obj"></param>
        /// <param name="getter"></param>
        /// <param name="subscribe"></param>
        /// <returns></returns>
        public static IDisposable Observe<T, TI>(this T obj, Expression<Func<T, TI>> getter, Func<TI?, IDisposable> subscribe) where T : INotifyPropertyChanged
        {
            // The disposable returned for the current value; disposed on the next change and on
            // final dispose.
            IDisposable? last = null;
            return obj.Observe(getter, value =>
            {
                if (last != null)
                {
                    last.Dispose();
                }
            }, value => last = subscribe(value));
        }

        private static void NoOp<T>(T t)
        {
        }
    }
}

/*
 * Provides chart support types: a segment between two point views, a pool that tracks async
 * resources until they finish, an abstract binding that reads and writes values along a list of
 * path segments, and an element-by-element list comparer. The pool and the binding carry state
 * across calls. The pool's pending list and its waiter list decide when completion callbacks run.
 * The binding's _paths list, filled once by the subclass's _splitPath, drives every later read and
 * write.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ShapeSegment : IShapeSegment, IEquatable<IShapeSegment>
	{
		public ICartesianPointView _prev
		{
			get
			{
				return this.prevView;
			}
			private set
			{
				this.prevView = value;
			}
		}

		public ICartesianPointView _next
		{
			get
			{
				return this.nextView;
			}
			private set
			{
				this.nextView = value;
			}
		}

		public _ShapeSegment(ICartesianPointView prev, ICartesianPointView next)
		{
			this._prev = prev;
			this._next = next;
		}

		/// <summary>
		/// Both endpoints are compared with interface ==, which is reference identity, and order
		/// counts: a segment (a, b) does not equal (b, a).
		/// </summary>
		public bool equalsWith(IShapeSegment other)
		{
			if (other == null)
			{
				return false;
			}
			if (this._prev != other._prev)
			{
				return false;
			}
			return this._next == other._next;
		}

		private ICartesianPointView prevView;

		private ICartesianPointView nextView;
	}

	public class _BuildInAsyncResourcePool : IAsyncResourcePool
	{
		public _BuildInAsyncResourcePool()
		{
			this.pendingResources = new System.Collections.Generic.List<IAsyncResource>();
		}

		/// <summary>
		/// True whenever nothing is pending, including before any load call.
		/// </summary>
		public bool completed
		{
			get
			{
				return this.pendingResources.Count <= 0;
			}
		}

		/// <summary>
		/// Resources already complete are never tracked, so they cannot hold up waiters.
		/// </summary>
		public void load(IAsyncResource resource)
		{
			if (resource._isCompleted())
			{
				return;
			}
			ArrayExtension.push<IAsyncResource>(this.pendingResources, new IAsyncResource[]
			{
				resource
			});
			// The resource is added to the pending list before _load starts, so a resource that
			// calls back at once inside _load is still found and removed.
			resource._load(new AsyncResourceCompleteCallBack(this.onResourceCompleted));
		}

		private void onResourceCompleted(IAsyncResource resource)
		{
			// The index lookup guards against callbacks for resources that are no longer pending;
			// such a call only re-checks whether waiters can fire.
			int index = ArrayExtension.indexOf<IAsyncResource>(this.pendingResources, resource);
			if (index >= 0)
			{
				ArrayExtension.splice<IAsyncResource>(this.pendingResources, index, 1, new IAsyncResource[0]);
			}
			if (this.pendingResources.Count > 0)
			{
				return;
			}
			// The list is replaced before the callbacks run, so each waiter fires at most once.
			System.Collections.Generic.List<AsyncResourcePoolCompleteCallBack> readyCallbacks = this.callbacks;
			this.callbacks = new System.Collections.Generic.List<AsyncResourcePoolCompleteCallBack>();
			foreach (AsyncResourcePoolCompleteCallBack callback in readyCallbacks)
			{
				callback(this);
			}
		}

		/// <summary>
		/// With nothing pending the callback runs at once, synchronously; otherwise it is queued
		/// until the last pending resource completes.
		/// </summary>
		public void wait(AsyncResourcePoolCompleteCallBack callback)
		{
			if (this.pendingResources.Count <= 0)
			{
				callback(this);
				return;
			}
			ArrayExtension.push<AsyncResourcePoolCompleteCallBack>(this.callbacks, new AsyncResourcePoolCompleteCallBack[]
			{
				callback
			});
		}

		private System.Collections.Generic.List<AsyncResourcePoolCompleteCallBack> callbacks = new System.Collections.Generic.List<AsyncResourcePoolCompleteCallBack>();

		private readonly System.Collections.Generic.List<IAsyncResource> pendingResources;
	}

	public abstract class _BaseBinding<T> : IBinding<T>
	{
		public _BaseBinding(string path)
		{
			this._paths = this._splitPath(path);
		}

		protected virtual object _getValueFromPath(object obj, string path)
		{
			if (obj == null)
			{
				return this._getValueFromUnsupportedPath(obj, path);
			}
			if (TypeScript.Functions.TypeOf(obj) != "object")
			{
				return this._getValueFromUnsupportedPath(obj, path);
			}
			if (TypeScript.Array.isArray(obj))
			{
				if (path == "length")
				{
					return _NativeExtension.getPropertyValue(obj, path);
				}
				// The length check needs at least one character between the brackets, so "[12]"
				// becomes "12" while "[]" is passed on unchanged.
				if (path.Length > 2 && StringExtension.charAt(path, 0.0) == "[" && StringExtension.charAt(path, path.Length - 1) == "]")
				{
					path = StringExtension.substring(path, 1.0, (double)(path.Length - 1));
				}
				double num = TypeScript.Functions.parseInt(path, 10);
				if (TypeScript.Functions.isNaN(num))
				{
					return this._getValueFromUnsupportedPath(obj, path);
				}
				System.Collections.Generic.List<object> list = TypeScript.Extensions.asArray<object>(obj);
				// Indexes outside the list return null rather than deferring to the subclass; for
				// example, index 3 on a three-item list gives null.
				if (0.0 <= num && num < (double)list.Count)
				{
					return ArrayExtension.get<object>(list, num);
				}
				return null;
			}
			if (_NativeExtension.hasProperty(obj, path, true))
			{
				return _NativeExtension.getPropertyValue(obj, path);
			}
			return this._getValueFromUnsupportedPath(obj, path);
		}

		protected object _createUnknownPropertyObject(object obj, string path)
		{
			return null;
		}

		protected void _setUnknownPropertyValue(object obj, string path, T value)
		{
			_NativeExtension.setPropertyValue(obj, path, value);
		}

		/// <summary>
		/// Each segment is resolved against the previous result; for segments ["items", "[1]"],
		/// "items" yields the array and "[1]" is stripped to "1", giving the second element, which
		/// _convert then turns into T.
		/// </summary>
		public T _getValue(object obj)
		{
			if (this._paths.Count > 0)
			{
				int count = this._paths.Count;
				for (int i = 0; i < count; i++)
				{
					string text = ArrayExtension.get<string>(this._paths, i);
					obj = this._getValueFromPath(obj, text);
				}
			}
			return this._convert(obj);
		}

		/// <summary>
		/// Walks every segment except the last to reach the owning object, then assigns the last
		/// segment on it.
		/// </summary>
		public void _setValue(object obj, T value)
		{
			if (this._paths.Count > 0)
			{
				int count = this._paths.Count - 1;
				for (int i = 0; i < count; i++)
				{
					string text = ArrayExtension.get<string>(this._paths, i);
					// Non-object intermediates go to _createUnknownPropertyObject, which returns
					// null here, so the null check below ends the write.
					if (TypeScript.Functions.TypeOf(obj) != "object")
					{
						obj = this._createUnknownPropertyObject(obj, text);
					}
					else if (TypeScript.Array.isArray(obj))
					{
						if (text.Length > 2 && StringExtension.charAt(text, 0.0) == "[" && StringExtension.charAt(text, text.Length - 1) == "]")
						{
							text = StringExtension.substring(text, 1.0, (double)(text.Length - 1));
						}
						double num = TypeScript.Functions.parseInt(text, 10);
						if (!TypeScript.Functions.isNaN(num))
						{
							// Array elements are taken by index and the loop continues, without
							// the null check used by the other branches.
							obj = ArrayExtension.get<object>(TypeScript.Extensions.asArray<object>(obj), num);
							continue;
						}
						obj = this._createUnknownPropertyObject(obj, text);
					}
					else if (_NativeExtension.hasProperty(obj, text, true))
					{
						obj = this._getValueFromPath(obj, text);
						continue;
					}
					else
					{
						obj = this._createUnknownPropertyObject(obj, text);
					}
					if (obj == null)
					{
						return;
					}
				}
			}
			// Assignment happens only when the owner is an object, so a walk ending on a primitive
			// or null leaves everything unchanged.
			if (TypeScript.Functions.TypeOf(obj) != "object")
			{
				return;
			}
			string lastPath = ArrayExtension.get<string>(this._paths, this._paths.Count - 1);
			// An existing property and an unknown one are both written through setPropertyValue;
			// the split lets subclasses override the unknown case.
			if (_NativeExtension.hasProperty(obj, lastPath, true))
			{
				_NativeExtension.setPropertyValue(obj, lastPath, value);
				return;
			}
			this._setUnknownPropertyValue(obj, lastPath, value);
		}

		protected abstract System.Collections.Generic.List<string> _splitPath(string path);

		protected abstract T _convert(object value);

		protected abstract object _getValueFromUnsupportedPath(object obj, string path);

		protected System.Collections.Generic.List<string> _paths;
	}

	public class _ArrayEqualityComparer<T> : IEqualityComparer<System.Collections.Generic.List<T>>
	{
		public _ArrayEqualityComparer(IEqualityComparer<T> comparer)
		{
			this.itemComparer = comparer;
		}

		/// <summary>
		/// Two null lists are equal, while exactly one null is not.
		/// </summary>
		public bool _equalsWith(System.Collections.Generic.List<T> a, System.Collections.Generic.List<T> b)
		{
			if (a == null && b == null)
			{
				return true;
			}
			if (a == null || b == null)
			{
				return false;
			}
			// A length mismatch ends the check before any items are compared; otherwise items are
			// compared by position, so [1, 2] and [1, 3] differ at index 1.
			if (a.Count != b.Count)
			{
				return false;
			}
			int count = a.Count;
			for (int i = 0; i < count; i++)
			{
				if (!this.itemComparer._equalsWith(ArrayExtension.get<T>(a, i), ArrayExtension.get<T>(b, i)))
				{
					return false;
				}
			}
			return true;
		}

		private readonly IEqualityComparer<T> itemComparer;
	}
}

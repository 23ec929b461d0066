/*
 * Groups the changes recorded in one designer transaction into a single undo unit. UndoCore swaps
 * every change through UndoUnitEnumerator, whose direction depends on _swapped. Changes are
 * swapped last-to-first on undo and first-to-last on the following redo, and _swapped flips after
 * each pass. DisplayName uses the supplied change text or, if there is none, a name built from the
 * changes by GetTransactionName and then cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CompositeUndoUnit : UndoService.UndoUnit
	{
		private const string DefaultActionName = "Edit Components";

		private readonly ArrayList _transactedChanges;

		private string _transactionName;

		private bool _swapped;

		public CompositeUndoUnit(UndoService UndoService, string transactionName, ICollection transactedChanges, string changeText)
			: base(UndoService, transactionName)
		{
			if (transactedChanges == null)
			{
				throw new ArgumentNullException("transactedChanges");
			}
			// The changes are copied into a new list, so later edits to the caller's collection do
			// not affect this unit.
			_transactedChanges = new ArrayList(transactedChanges);
			_transactionName = changeText;
		}

		public CompositeUndoUnit(UndoService undoService, string transactionName, ICollection transactedChanges)
			: this(undoService, transactionName, transactedChanges, null)
		{
		}

		protected override void UndoCore()
		{
			UndoUnitEnumerator undoUnitEnumerator = new UndoUnitEnumerator(this).GetEnumerator();
			while (undoUnitEnumerator.MoveNext())
			{
				IUndoableChange change = undoUnitEnumerator.Current;
				// Entries that are not IUndoableChange come back as null from Current and are
				// skipped.
				if (change != null)
				{
					change.Swap();
				}
			}
			_swapped = !_swapped;
		}

		public override string DisplayName
		{
			get
			{
				if (string.IsNullOrEmpty(_transactionName))
				{
					_transactionName = GetTransactionName();
				}
				return _transactionName;
			}
		}

		private string GetTransactionName()
		{
			if (_transactedChanges == null || _transactedChanges.Count == 0)
			{
				return "Edit Components";
			}
			if (_transactedChanges.Count == 1)
			{
				if (!(_transactedChanges[0] is TransactedChange transactedChange))
				{
					return "Edit Components";
				}
				return transactedChange.ActionName;
			}
			List<IComponent> list = new List<IComponent>();
			bool flag = true;
			for (int i = 0; i < _transactedChanges.Count; i++)
			{
				// The action verb is specific only when every change has the same type and, for
				// property changes, the same property name; the distinct components are collected
				// in the same pass.
				if (i > 0 && (_transactedChanges[i].GetType() != _transactedChanges[i - 1].GetType() || (_transactedChanges[i] is PropertyChange && ((PropertyChange)_transactedChanges[i]).PropertyDescriptor.Name != ((PropertyChange)_transactedChanges[i - 1]).PropertyDescriptor.Name)))
				{
					flag = false;
				}
				if (_transactedChanges[i] is TransactedChange change && change.Component != null && !list.Contains(change.Component))
				{
					list.Add(change.Component);
				}
			}
			string text = null;
			if (flag)
			{
				if (_transactedChanges[0] is PropertyChange propertyChange)
				{
					PropertyDescriptor propertyDescriptor = propertyChange.PropertyDescriptor;
					if (propertyDescriptor != null)
					{
						switch (propertyDescriptor.Name)
						{
						case "ComponentBounds":
						case "ComponentSize":
							text = ActionsName.Size.ToString();
							break;
						case "ComponentLocation":
							text = ActionsName.Move.ToString();
							break;
						case "ComponentName":
							text = ActionsName.Rename.ToString();
							break;
						default:
							text = $"{ActionsName.Set} '{propertyDescriptor.Name}' for";
							break;
						}
					}
				}
				else if (_transactedChanges[0] is ComponentUndoUnit)
				{
					text = (((ComponentUndoUnit)_transactedChanges[0]).WasComponentCreated ? ActionsName.Create.ToString() : ActionsName.Delete.ToString());
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				text = ActionsName.Edit.ToString();
			}
			// For example, three location changes spread over two components give the Move verb
			// and the form '<verb> 2 Components'; a single component gives its type name instead,
			// and with no TransactedChange entries the count is 0.
			if (list.Count == 1)
			{
				return string.Format("{0} {1}", text, list[0].GetType().Name);
			}
			return string.Format("{0} {1} {2}", text, list.Count, "Components");
		}

		private sealed class UndoUnitEnumerator
		{
			private readonly CompositeUndoUnit _undoUnit;

			private readonly int _firstItem;

			private readonly int _lastItem;

			private int _currentItem;

			public UndoUnitEnumerator(CompositeUndoUnit undoUnit)
			{
				if (undoUnit == null)
				{
					return;
				}
				_undoUnit = undoUnit;
				_firstItem = 0;
				_lastItem = undoUnit._transactedChanges.Count - 1;
				// Starting one past the end (or one before the start) lets the first MoveNext land
				// on the last (or first) change; with three changes, undo visits 2, 1, 0 and redo
				// visits 0, 1, 2.
				_currentItem = undoUnit._swapped ? _firstItem - 1 : _lastItem + 1;
			}

			/// <summary>
			/// Returns itself so the object can serve directly as its own enumerator.
			/// </summary>
			public UndoUnitEnumerator GetEnumerator()
			{
				return this;
			}

			public IUndoableChange Current => _undoUnit._transactedChanges[_currentItem] as IUndoableChange;

			public bool MoveNext()
			{
				if (_undoUnit._swapped)
				{
					_currentItem++;
					return _currentItem <= _lastItem;
				}
				_currentItem--;
				return _currentItem >= _firstItem;
			}
		}
	}
}

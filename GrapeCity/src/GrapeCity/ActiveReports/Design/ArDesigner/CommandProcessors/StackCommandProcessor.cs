/*
 * Chains command processors so that the most recently added one is asked first. Key, menu and
 * state requests walk the list from front to back. Each stops at the first processor that handles
 * the key or command, or that returns a non-null state. The default processor given to the
 * constructor stays at the end and is put back by Clear.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel.Design;
	using System.Windows.Forms;

	sealed class StackCommandProcessor : Collection<ICommandProcessor>, ICommandProcessor
	{
		private readonly ICommandProcessor _defaultProcessor;

		public StackCommandProcessor(ICommandProcessor defaultProcessor)
		{
			this._defaultProcessor = defaultProcessor;
			this.Add(_defaultProcessor);
		}

		public IEnumerable<ICommandProcessor> Items
		{
			get
			{
				return new ReadOnlyCollection<ICommandProcessor>(this);
			}
		}

		public bool ProcessCmdKey(Keys c)
		{
			foreach (ICommandProcessor processor in Items)
			{
				if (processor.ProcessCmdKey(c))
				{
					return true;
				}
			}

			return false;
		}

		public bool ProcessMenuCommand(CommandID c, params object[] args)
		{
			foreach (ICommandProcessor processor in Items)
			{
				if (processor.ProcessMenuCommand(c, args))
				{
					return true;
				}
			}

			return false;
		}

		public CommandState GetCommandState(CommandID c)
		{
			foreach (ICommandProcessor processor in Items)
			{
				CommandState state = processor.GetCommandState(c);
				if (state != null)
				{
					return state;
				}
			}

			return null;
		}

		/// <summary>
		/// Hides Collection.Add to push at the front: with default D, adding A then B gives the
		/// order B, A, D. Calls through a Collection&lt;ICommandProcessor&gt; reference still
		/// append.
		/// </summary>
		public new void Add(ICommandProcessor processor)
		{
			this.Insert(0, processor);
		}

		/// <summary>
		/// Matches the exact runtime type, not subclasses, and never counts the default processor.
		/// </summary>
		public bool Contains(Type type)
		{
			foreach (ICommandProcessor processor in this)
			{
				if (!ReferenceEquals(processor, _defaultProcessor) && processor.GetType().Equals(type))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Leaves the default processor as the only entry.
		/// </summary>
		public new void Clear()
		{
			base.Clear();
			this.Add(_defaultProcessor);
		}
	}
}

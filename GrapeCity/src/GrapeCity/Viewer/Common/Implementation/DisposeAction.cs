using System;

namespace GrapeCity.Viewer.Common.Implementation
{
	/// <summary>
	/// Дополнительный сервис, позволяюший выполнить действие при освобождении объекта
	/// </summary>
	/// <typeparam name="T">Тип параметра действия</typeparam>
	internal sealed class DisposeAction<T> : IDisposable
	{
		/// <summary>
		/// Runs the action with the stored value when the object is disposed, typically to restore
		/// state at the end of a using block.
		/// </summary>
		private readonly Action<T> _action;

		private readonly T _value;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="action">Действие</param>
		/// <param name="parameter">Параметр по умолчанию</param>
		public DisposeAction(Action<T> action, T parameter)
		{
			// A null action is rejected here, so Dispose never has to check for it.
			if (action == null)
				throw new ArgumentNullException("action");

			_action = action;
			_value = parameter;
		}

		/// <summary>
		/// Освобождение т.е выполнение действия с параметром
		/// </summary>
		public void Dispose()
		{
			// Every call to Dispose runs the action again, because nothing marks it as already
			// done.
			_action(_value);
		}
	}
}

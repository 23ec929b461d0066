/*
 * Base for option validators: subclasses implement validate and call _processError, which throws
 * or returns depending on the strict flag fixed at construction.
 */
using System.Collections.Generic;
using static GrapeCity.DataVisualization.TypeScript.Functions;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BaseValidator<T> 
	{
		protected readonly bool _strictMode;

		public abstract T validate(T value, string propName, object instance);

		public _BaseValidator(bool strictMode = true)
		{
			this._strictMode = strictMode;
		}

		protected TValue _processError<TValue>(TValue value, ErrorCode errorCode, params object[] args)
		{
			// Strict mode throws an OptionError holding the bad value followed by the args, so 5
			// with args 10 gives [5, 10]; otherwise the value is just returned.
			switch (this._strictMode)
			{
				case true:
					{
						var arr = new List<object>();
						arr.push(value);
						var args_ = args;
						for (var i = 0; i < args_.Length; i++)
						{
							var o = args_[i];
							arr.push(o);
						}
						throw new OptionError(errorCode, arr.toArray());
					}
			}
			return value;
		}
    }
}

/*
 * Supplies chart values computed by a formula over several inner data collections. The expression
 * must be set before BindEvaluator, which registers it with a FormulaEngine and keeps the returned
 * slot. Each indexed read passes the inner collections and the row index to that engine. Point
 * data set on this provider is passed on to the inner providers that accept it.
 */
namespace GrapeCity.ActiveReports.Chart.Internal {
  using System.Collections;

  internal sealed class FormulaDataProvider : PointDataProvider {
      private string expression;
			private System.Collections.ArrayList internalDataProviders = new System.Collections.ArrayList();

			public int AddInternalDataProvider(IDataCollection dataProvider) {
				return internalDataProviders.Add(dataProvider);
			}

			public string Expression {
				get { return expression; }
				set { expression = value; }
			}

			public System.Collections.ArrayList InternalDataProviders {
				get { return internalDataProviders; }
			}

			/// <summary>
			/// Only inner providers that are PointDataProvider receive the point data; other
			/// collections are skipped.
			/// </summary>
			internal override void SetPointData(PointData a) {
				base.SetPointData(a);
				foreach (IDataCollection i in internalDataProviders) {
					PointDataProvider dataProvider = i as PointDataProvider;
					if (dataProvider != null) dataProvider.SetPointData(a);
				}
			}

      private int formulaIndex;
			private FormulaEngine formulaEngine;

      /// <summary>
      /// The expression is copied into the engine here, so setting Expression afterwards does not
      /// reach the engine. Passing null leaves the provider unbound, and every read then returns
      /// null.
      /// </summary>
      internal void BindEvaluator(FormulaEngine formulaHolder) {
  				this.formulaEngine = formulaHolder;
				if (formulaHolder == null) return;
				formulaIndex = formulaHolder.AddFormula();
				formulaHolder.SetFormulaExpression(formulaIndex, expression);
			}

			/// <summary>
			/// The count is the largest inner count and never less than 1: inner counts 3 and 5
			/// give 5, and no inner providers give 1.
			/// </summary>
			public override int Count {
				get {
					int count = 1;
					foreach (object i in internalDataProviders) {
						int r = ((IDataCollection)i).Count;
						if (r > count) count = r;
					}
					return count;
				}
			}

			public override object this[int index] {
				get {
  				// The engine receives the whole list of inner providers and the index, not values
  				// already read at that index.
  				object[] formulaValues = {internalDataProviders, index};

  				object val = null;
  				if (formulaEngine != null) formulaEngine.Evaluate(formulaIndex, formulaValues, out val);
  				return val;
			}
		}
	}
}

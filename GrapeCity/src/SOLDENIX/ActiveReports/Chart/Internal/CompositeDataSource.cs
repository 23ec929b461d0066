/*
 * Data source whose values come from a formula: Register takes a key from a CalcEngine and sets
 * its expression to Name, and each index is evaluated with the child collections and the index as
 * arguments.
 */
namespace GrapeCity.ActiveReports.Chart.Internal;

using System.Collections;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart;

internal sealed class CompositeDataSource : PointDataSource {
public int AddChild(IItemCollection2 child) {
	return this.children.Add(child);
}

public string Name {
	get {
		return this.name;
	}

	set {
		this.name = value;
	}
}

public ArrayList Children => this.children;

internal override void SetPointData(PointData data) {
	base.SetPointData(data);
	foreach (object item in this.children) {
		PointDataSource curr = item as PointDataSource;
		if (null != curr) {
			curr.SetPointData(data);
		}
	}
}

/// <summary>
/// Name must be set first; it is read once here, so later renames never reach the engine.
/// </summary>
internal void Register(CalcEngine engine) {
	this.engine = engine;
	if (null == engine) return;
	this.functionKey = engine.GetCount();
	this.engine.SetExpression(this.functionKey, this.name);
}

/// <summary>
/// Children of 3 and 5 items give 5; with no children the result stays 1.
/// </summary>
public override int Count {
	get {
		int max = 1; // a scalar sequence.
		foreach (IItemCollection2 provider in this.children) {
			int count = provider.Count;
			if (count > max) {
				max = count;
			}
		}
		return max;
	}
}

public override object this[int index] {
	get {
		object[] list = new object[] { this.children, index };
		object value = null;
		this.engine?.Evaluate(this.functionKey, list, out value);
		return value;
	}
}

private ArrayList children = new ArrayList();
private string name;
private int functionKey;
private CalcEngine engine;
}

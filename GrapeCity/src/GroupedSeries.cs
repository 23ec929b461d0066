/*
 * Holds one group's numeric value together with its Group and the LabelLayoutData entries that
 * belong to it. It is a plain mutable container: the constructor fills all three properties, and
 * each can be reassigned later.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

/** @ignore */
internal class GroupedSeries
{
    private double _value;

    private Group _group;

    private List<LabelLayoutData> _members;

    public GroupedSeries(double value, Group group, List<LabelLayoutData> members)
    {
        this.Value = value;
        this.Group = group;
        // The list is kept by reference, so later changes the caller makes to it show through
        // Members.
        this.Members = members;
    }

    public double Value
    {
        get
        {
            return this._value;
        }
        set
        {
            this._value = value;
        }
    }

    public Group Group
    {
        get
        {
            return this._group;
        }
        set
        {
            this._group = value;
        }
    }

    public List<LabelLayoutData> Members
    {
        get
        {
            return this._members;
        }
        set
        {
            this._members = value;
        }
    }
}

/*
 * Builds, for each section of a section report, a table of data-bound controls and their field
 * positions. That table is then used during processing to push current values into controls and
 * subreports, detect group breaks, and feed summary totals. SetupBindings must run first. For each
 * section it stores three parallel arrays, Bindings, FieldIndex and DistinctIndex, which later
 * methods read by the same position. Group detection is a cycle: UpdateGroupValue records the new
 * value, HasGroupValueChanged compares it with the cached one, and CacheGroupValue makes it the
 * new baseline. RSUpdateTotals adds a record's contribution to summary totals, and
 * RSUndoUpdateTotals withdraws it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Binds the controls of a section report to the report's data fields.
	/// </summary>
	internal sealed class BindingManager
	{
		/// <summary>
		/// Contains information about the control bindings in a section.
		/// </summary>
		sealed private class BindingInfo
		{
            /// <summary>
            /// Gets or sets the control bindings.
            /// </summary>
            public ARControl[] Bindings;

			/// <summary>
			/// Gets or sets the field indices.
			/// </summary>
			public int[] FieldIndex;

			/// <summary>
			/// Gets or sets the distinct indices.
			/// </summary>
			public int[] DistinctIndex;

			/// <summary>
			/// Gets the cached group value.
			/// </summary>
			public object CachedGroupVal;

			/// <summary>
			/// Gets the group value to process.
			/// </summary>
			public object ProcessGroupValue;

            /// <summary>
            /// Gets or sets the section group field index.
            /// </summary>
            public int SectionGroupFieldIndex = -1;
        }

		/// <summary>
		/// Supplies the sections, field collection and data layer that every method reads. Dispose
		/// sets it to null.
		/// </summary>
		private SectionReport _report;
		/// <summary>
		/// Data fields beginning with this prefix name report parameters. Free-form value binding
		/// and free-form grouping do not read them.
		/// </summary>
		private const string PARAMETER_PREFIX = "param:";
		/// <summary>
		/// Keyed by section object. Methods that receive a Section, and HasGroupValueChanged, find
		/// their BindingInfo here.
		/// </summary>
		private Dictionary<SectionReportModel.Section, BindingInfo> _bindingMap = new Dictionary<SectionReportModel.Section, BindingInfo>();
		/// <summary>
		/// Holds the same BindingInfo objects as _bindingMap, in the order SetupBindings walks
		/// _report.Sections. A section index therefore reaches its info directly.
		/// </summary>
		private IList<BindingInfo> _indexToInfoMap = new List<BindingInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingManager"/> class.
        /// </summary>
        /// <param name="report">SectionReport instance.</param>
        public BindingManager(SectionReport report)
		{
			_report = report;
		}

		/// <summary>
		/// Performs additional custom processes before releasing unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Clear();
			_report = null;
		}

		/// <summary>
		/// Clears the collections.
		/// </summary>
		private void Clear()
		{
			_bindingMap = null;
			_indexToInfoMap = null;
		}

		/// <summary>
		/// Sets the control bindings.
		/// </summary>
		public void SetupBindings()
		{
			// Dropping the old tables means a rerun rebuilds every entry instead of merging with
			// earlier results.
			Clear();

			_bindingMap = new Dictionary<SectionReportModel.Section, BindingInfo>();
			_indexToInfoMap = new List<BindingInfo>();

			// FieldIndex and DistinctIndex store positions in this collection. The update and
			// totals methods read those positions back through AllFieldsInternal.
			Data.FieldCollection fieldCollection = _report.AllFieldsInternal();

			foreach (Section section in _report.Sections)
			{
				BindingInfo arb = new BindingInfo();
				// Both values start from the section's saved group value. HasGroupValueChanged
				// therefore reports no change until UpdateGroupValue stores a different value.
				arb.CachedGroupVal = section.m_savedGroupValue;
				arb.ProcessGroupValue = section.m_savedGroupValue;

				if (!string.IsNullOrEmpty(section.m_dataField))
				{
					// Stays -1 when the section's data field matches no field. UpdateGroupValue
					// then uses the script or free-form lookups instead.
					arb.SectionGroupFieldIndex = fieldCollection.IndexOf(section.m_dataField);
				}

				// The three lists stay in step. Every control added to bindings gets exactly one
				// fieldIndices entry and one distinctIndices entry, so position bc means the same
				// control in all three arrays.
				ArrayList bindings = new ArrayList();
				ArrayList fieldIndices = new ArrayList();
				ArrayList distinctIndices = new ArrayList();

                foreach (ARControl ctl in section.Controls)
				{
					string dataField = ctl.DataField;

					if (!string.IsNullOrEmpty(dataField))
					{
						// The data field is tried verbatim first. Only on failure is a leading "="
						// stripped and the rest trimmed, so "=Price " is retried as "Price".
						int fieldIndex = fieldCollection.IndexOf(dataField);
						if (fieldIndex == -1)
						{
							if (dataField.StartsWith("="))
							{
								dataField = dataField.Substring(1).Trim();
							}
							fieldIndex = fieldCollection.IndexOf(dataField);
						}
						if (fieldIndex != -1)
						{
							Data.Field field = fieldCollection[fieldIndex];
							// An unbound field whose formula is a plain name, with no leading "=",
							// is redirected. For an unbound "Total" with formula "Amount", the
							// index the data layer's Fields give for "Amount" is stored instead,
							// or -1 if none.
							if (field.type == Data.Field.Type.Unbound && field.Formula != null && !field.Formula.StartsWith("="))
							{//Unbound field
								fieldIndex = _report.DataLayer().Fields.IndexOf(field.Formula);
							}
						}
						// Free-form reports keep the control even with no matching field.
						// FieldIndex then stays -1, and the update methods fetch the value by
						// name.
						if (fieldIndex != -1 || _report.m_dataLayer.IsFreeForm)
						{
							bindings.Add(ctl);
							fieldIndices.Add(fieldIndex);
                            if(ctl is TextBox)
                            {
                                SectionReportModel.TextBox sTextBox = (SectionReportModel.TextBox)ctl;
                                if(!string.IsNullOrEmpty(sTextBox.DistinctField))
                                    distinctIndices.Add(fieldCollection.IndexOf(sTextBox.DistinctField));
                                else
                                    distinctIndices.Add(-1);
                            }
                            else if (ctl is Barcode)
                            {
                                // For a barcode, the distinct slot holds the index of its
                                // supplement data field instead.
                                StoreBarcodeSupplementDataField((Barcode)ctl, fieldCollection, distinctIndices);
                            }
                            else
                                distinctIndices.Add(-1);
						}
						else if (fieldIndex == -1 && !_report.m_dataLayer.IsFreeForm && (_report.m_dataLayer.DataSource is System.Collections.IList || _report.m_dataLayer.DataSource is IListDataSource) && !_report.m_dataLayer.IsListDataSourceNull)
						{//We could have a field of a dataset that doesn't contain a match for the fields we bound
                            // Reached only for list-type data sources that are not free-form and
                            // not null. The unmatched name is not dropped: a new Field is created,
                            // added to the collection and to CalculatedFields, and its new index
                            // is bound.
                            bindings.Add(ctl);
                            Data.Field field = new Data.Field(_report.m_dataLayer, dataField);
                            // Add returns the position that FieldIndex must record for this new
                            // field.
                            fieldIndex = fieldCollection.Add(field);
                            _report.CalculatedFields.Add(field);
							fieldIndices.Add(fieldIndex);
                            if (ctl is TextBox)
                            {
                                SectionReportModel.TextBox sTextBox = (SectionReportModel.TextBox)ctl;
                                if (!string.IsNullOrEmpty(sTextBox.DistinctField))
                                    distinctIndices.Add(fieldCollection.IndexOf(sTextBox.DistinctField));
                                else
                                    distinctIndices.Add(-1);
                            }
                            else if (ctl is Barcode)
                            {
                                StoreBarcodeSupplementDataField((Barcode)ctl, fieldCollection, distinctIndices);
                            }
							else
								distinctIndices.Add(-1);
						}
					}
                    else if (ctl is ChartControl)
                    {
                        bindings.Add(ctl);
                        // Charts are bound even without a data field. The 0 only serves to differ
                        // from -1, so UpdateBoundFields(Section) refreshes their parameter values
                        // on each call.
                        fieldIndices.Add(0);
                        distinctIndices.Add(-1);
                    }
                    else if (ctl is RichTextBox)
                    {
                        SectionReportModel.RichTextBox rtf = (SectionReportModel.RichTextBox)ctl;
                        bindings.Add(ctl);
                        fieldIndices.Add(0);
                        distinctIndices.Add(-1);
                        // Init is called here only for rich text boxes that have no data field.
                        rtf.Init();
                    }
                    else if(ctl is Barcode)
                    {
                        Barcode barcodeControl = (Barcode)ctl;
                        // A barcode without a data field is bound only when it has a supplement
                        // data field.
                        if (!string.IsNullOrEmpty(barcodeControl.SupplementDataField))
                        {
                            bindings.Add(ctl);
                            fieldIndices.Add(0);
                            StoreBarcodeSupplementDataField(barcodeControl, fieldCollection, distinctIndices);
                        }
                    }
				}

				// The typed arrays are read by position in the update and totals methods, so their
				// order must match the loop above.
				arb.Bindings = (ARControl[])bindings.ToArray(typeof(ARControl));
				arb.FieldIndex = (int[])fieldIndices.ToArray(typeof(int));
				arb.DistinctIndex = (int[])distinctIndices.ToArray(typeof(int));

				_bindingMap[section] = arb;
				// Entries are appended in Sections order. Positions in _indexToInfoMap equal
				// section indices as long as Sections is unchanged after setup.
				_indexToInfoMap.Add(arb);
			}
		}

        /// <summary>
        /// Appends exactly one entry to distinctIndexList. That entry is the supplement field's
        /// index, found verbatim or without a leading "=" and trimmed, or -1 when the field is
        /// empty or unmatched.
        /// </summary>
        private static void StoreBarcodeSupplementDataField(Barcode barcode, Data.FieldCollection reportFields, IList distinctIndexList)
        {
            string dataField = barcode.SupplementDataField;
            if (!string.IsNullOrEmpty(dataField))
            {
                int id = reportFields.IndexOf(dataField);
                if (id == -1 && dataField.StartsWith("="))
                {
                    dataField = dataField.Substring(1).Trim();
                    id = reportFields.IndexOf(dataField);
                }
                distinctIndexList.Add(id);
            }
            else
                distinctIndexList.Add(-1);
        }

		/// <summary>
		/// Updates the bound subreport.
		/// </summary>
		/// <param name="section">Section instance.</param>
		public void UpdateBoundSubReports(Section section)
		{
			// Among the bound controls, only subreports are updated here. Every other control is
			// skipped.
			BindingInfo barb = _bindingMap[section];

			if (barb == null)
				return;

			if (barb.Bindings.Length == 0)
				return;

			int boundBoundsCount = barb.Bindings.Length;

			for (int bc = 0; bc < boundBoundsCount; bc++)
			{
                ARControl control = barb.Bindings[bc];
				if (control is SubReport)
				{
					SubReport ctl = (SubReport)control;
					// With an XML data source, the child report receives the node list selected by
					// the subreport's data field. A child report that is not loaded yet has the
					// list kept in DelayedBindingObject.
					if (_report.DataSource is XMLDataSource)
					{
						XmlNodeList nl = (XmlNodeList)((XMLDataSource)_report.DataSource).Field(ctl.DataField, true);
						if (ctl.Report != null)
						{
							if (ctl.Report.DataSource == null)
							{
								// A child without a data source gets a new XMLDataSource. An
								// existing child data source is cast to XMLDataSource, so it must
								// already be one or the cast throws.
								ctl.Report.DataSource = new XMLDataSource();
							}
							((XMLDataSource)ctl.Report.DataSource).NodeList = nl;
						}
						else
						{
							ctl.DelayedBindingObject = nl;
						}
					}
					else if (ctl.Report != null)
					{
						// For other sources, the child's data source becomes the data layer's
						// value for the subreport's data field.
						ctl.Report.DataSource = _report.m_dataLayer.GetFieldValue(ctl.DataField, true);
					}
				}
			}
		}

		/// <summary>
		/// Updates the bound fields.
		/// </summary>
		/// <param name="section">Section instance.</param>
		/// <param name="cache">Cache of the field values.</param>
		public void UpdateBoundFields(Section section, FieldValueCache cache)
		{
			// Values come from the FieldValueCache rather than the live data layer. Charts and
			// rich text boxes are left untouched in this overload.
			if (section == null)
				return;

			BindingInfo barb = _bindingMap[section];

			if (barb == null)
				return;

			if (barb.Bindings.Length == 0)
				return;

			int boundBoundsCount = barb.Bindings.Length;

			for (int bc = 0; bc < boundBoundsCount; bc++)
			{
                ARControl control = barb.Bindings[bc];
				if (control is SubReport)
				{
					SubReport ctl = (SubReport)control;
					if (_report.DataSource is XMLDataSource)
					{
						if (ctl.Report != null)
						{
							// The node list is read from the cache by data field name. A child
							// data source that is not XML is replaced by a new XMLDataSource.
							XmlNodeList nl = (XmlNodeList)cache.GetFieldValue(ctl.DataField);
							if (ctl.Report.DataSource is XMLDataSource)
							{
								((XMLDataSource)ctl.Report.DataSource).NodeList = nl;
							}
							else
							{
								ctl.Report.DataSource = new XMLDataSource();
								((XMLDataSource)ctl.Report.DataSource).NodeList = nl;
							}
						}
					}
					else if (ctl.Report != null)
					{
						ctl.Report.DataSource = cache.GetFieldValue(ctl.DataField);
					}
				}
				else if (!(control is ChartControl) && !(control is RichTextBox))
				{
					string controlDataField = control.DataField;
					// FieldIndex and DistinctIndex serve only as -1 flags here. Both the default
					// and the secondary value are read from the cache by the control's own
					// DataField.
					if (barb.FieldIndex[bc] != -1)
					{
						((IRenderableItem)control).SetDefaultBoundValue(cache.GetFieldValue(controlDataField));
					}
					if (barb.DistinctIndex[bc] != -1)
					{
						((IRenderableItem)control).SetSecondaryBoundValue(cache.GetFieldValue(controlDataField));
					}
				}
			}
		}

		/// <summary>
		/// Updates the bound fields.
		/// </summary>
		/// <param name="section">Section instance.</param>
		public void UpdateBoundFields(Section section) 
		{
			BindingInfo barb = _bindingMap[section];

			if (barb == null)
				return;

			if (barb.Bindings.Length == 0)
				return;

			// CSV and JSON sources bypass the index-based branches below and are read by name from
			// the data layer.
			bool csv = _report.m_dataLayer.DataSource is GrapeCity.ActiveReports.Data.CsvDataSource;
			bool json = _report.m_dataLayer.DataSource is GrapeCity.ActiveReports.Data.JsonDataSource;
			Data.FieldCollection fieldCollection = _report.AllFieldsInternal();

			int boundBoundsCount = barb.Bindings.Length;

			for (int bc = 0; bc < boundBoundsCount; bc++)
			{
                ARControl control = barb.Bindings[bc];
                if (control is SubReport)
                {
                    SubReport ctl = (SubReport)control;
                    if (_report.DataSource is XMLDataSource)
                    {
                        if (ctl.Report != null)
                        {
                            // Unlike the cached overload, the node list here is read directly from
                            // the report's XMLDataSource.
                            XmlNodeList nl = (XmlNodeList)((XMLDataSource)_report.DataSource).Field(ctl.DataField, true);
                            if (ctl.Report.DataSource is XMLDataSource)
                            {
                                ((XMLDataSource)ctl.Report.DataSource).NodeList = nl;
                            }
                            else
                            {
                                ctl.Report.DataSource = new XMLDataSource();
                                ((XMLDataSource)ctl.Report.DataSource).NodeList = nl;
                            }
                        }
                    }
                    else if (ctl.Report != null)
                    {
                        ctl.Report.DataSource = _report.m_dataLayer.GetFieldValue(ctl.DataField, true);
                    }
                }
                else if (control is ChartControl)
                {
                    // Charts bound without a data field carry FieldIndex 0, so they pass this
                    // check too.
                    if (barb.FieldIndex[bc] != -1)
                    {
                        (control as SectionReportModel.ChartControl).UpdateParameterValues();
                    }
                }
                else
                {
                    if (barb.FieldIndex[bc] != -1 && control is RichTextBox && !csv && !json)
                    {
                        RichTextBox rtf = control as RichTextBox;
                        try
                        {
                            // The bound value is set only when DataField equals the bound field's
                            // name, ignoring case. Any exception from this lookup is swallowed, so
                            // UpdateFieldsValues below still runs.
                            if (control.DataField != null && System.String.Compare(control.DataField, fieldCollection[barb.FieldIndex[bc]].Name, System.StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                ((IRenderableItem)control).SetDefaultBoundValue(fieldCollection[barb.FieldIndex[bc]].Value);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // Receives the whole field collection, even when the name check above
                        // failed or threw.
                        rtf.UpdateFieldsValues(fieldCollection);
                    }
                    else if (barb.FieldIndex[bc] != -1 && !csv && !json)
                    {
                        // For list data sources, a List-type field's ordinal is resolved once and
                        // stored on the field for later calls.
                        if (!_report.m_dataLayer.IsListDataSourceNull)
                        {
                            int ind = barb.FieldIndex[bc];
                            Field field = fieldCollection[ind];
                            if (field != null && field.type == Field.Type.List)
                            {
                                if (field.ordinal < 0)
                                {
                                    field.ordinal = _report.m_dataLayer.GetListOrdinal(field.Name);
                                }
                                int j = -1;
                                string s = field.Name;
                                if (s != null)
                                {
                                    j = s.IndexOf("."); // an unbound field name may have no '.'
                                }

                                // Only dotted names are re-read from the list source. A name
                                // without "." keeps the field's current Value.
                                if (j >= 0)
                                {
                                    field.Value = _report.m_dataLayer.GetListFieldValue(field.Name, field.ordinal);
                                }
                                ((IRenderableItem)control).SetDefaultBoundValue(field.Value);
                            }
                            else
                                ((IRenderableItem)control).SetDefaultBoundValue(field.Value);
                        }
                        else
                        {
                            // Without a list source, the value comes from the stored index, while
                            // the control's own DataField is also looked up by name.
                            object val = fieldCollection[barb.FieldIndex[bc]].Value;
                            Field currentField = fieldCollection[control.DataField];
                            // An unbound field that aliases another by formula is first assigned
                            // the value. The control then receives currentField.Value as read back
                            // after that assignment.
                            if (currentField != null && currentField.type == Field.Type.Unbound &&
                                currentField.Formula != null && !currentField.Formula.StartsWith("="))
                            {
                                //Unbound field
                                currentField.Value = val;
                                val = currentField.Value;
                            }
                            ((IRenderableItem)control).SetDefaultBoundValue(val);
                        }
                    }
                    else if (_report.m_dataLayer.IsFreeForm || csv || json)
                    {
                        // format is true for non-TextBox controls and for TextBoxes without an
                        // OutputFormat. It is passed through to GetFieldValue.
                        TextBox txtCtl = control as TextBox;
                        bool format = true;
                        if (txtCtl != null) format = string.IsNullOrEmpty(txtCtl.OutputFormat);
                        // Parameter-prefixed data fields are not read here. CSV reads use the
                        // bound field's name rather than the control's DataField.
                        if (!string.IsNullOrEmpty(control.DataField) && !control.DataField.StartsWith(PARAMETER_PREFIX))
                            ((IRenderableItem)control).SetDefaultBoundValue(_report.m_dataLayer.GetFieldValue(csv ? fieldCollection[barb.FieldIndex[bc]].Name : control.DataField, format));
                    }

                    // The secondary value comes from the stored distinct index. Free-form reports
                    // without one look up the TextBox's DistinctField by name.
                    if (barb.DistinctIndex[bc] != -1)
                    {
                        ((IRenderableItem)control).SetSecondaryBoundValue(fieldCollection[barb.DistinctIndex[bc]].Value);
                    }
                    else if (_report.m_dataLayer.IsFreeForm)
                    {
                        TextBox txtCtl = control as TextBox;
                        if (txtCtl != null && !string.IsNullOrEmpty(txtCtl.DistinctField))
                        {
                            bool format = string.IsNullOrEmpty(txtCtl.OutputFormat);
                            ((IRenderableItem)control).SetSecondaryBoundValue(_report.m_dataLayer.GetFieldValue(txtCtl.DistinctField, format));
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Updates the group value.
		/// </summary>
		/// <param name="sectionIndex">Section index.</param>
		public void UpdateGroupValue(int sectionIndex)
		{
			// sectionIndex indexes both Sections and _indexToInfoMap. This relies on SetupBindings
			// having added infos in Sections order.
			Section section = _report.Sections[sectionIndex];
			BindingInfo barb = _indexToInfoMap[sectionIndex];
			object newGroupValue = null;

			// The group value is chosen in this order. First comes the matched field, read via
			// script if unbound, via the JSON source, or as its value with a list fallback. Next
			// is a "=" expression run as a script, then a free-form lookup by name. A section with
			// none of these returns with nothing changed.
			if (barb.SectionGroupFieldIndex != -1)
			{
				Data.Field field = _report.AllFieldsInternal()[barb.SectionGroupFieldIndex];
				if (field.type == GrapeCity.ActiveReports.Data.Field.Type.Unbound)
				{
					newGroupValue = section.RunGroupValueScript();
				}
                else if (_report.m_dataLayer.DataSource is JsonDataSource)
                {
                    newGroupValue = ((JsonDataSource)_report.m_dataLayer.DataSource).Field(field.Name);
                }
				else
				{
					newGroupValue = field.Value;

                    // A null List-type value triggers a direct read by name and ordinal. The
                    // result is also written back to the field.
                    if (newGroupValue == null && field.type == GrapeCity.ActiveReports.Data.Field.Type.List
                        && !_report.m_dataLayer.IsListDataSourceNull)
                    {
                        if (field.ordinal < 0)
                        {
                            field.ordinal = _report.m_dataLayer.GetListOrdinal(field.Name);
                        }
                        newGroupValue = _report.m_dataLayer.GetListFieldValue(field.Name, field.ordinal);
                        field.Value = newGroupValue;
                    }
				}
			}
			else if (section.m_dataField != null && section.m_dataField.StartsWith("="))
			{
				newGroupValue = section.RunGroupValueScript();
			}
			else if (_report.m_dataLayer.IsFreeForm && !string.IsNullOrEmpty(section.m_dataField))
			{
				// free form reports have just one field defined - for ex., a group by field, so its name can be arbitrary
                // if it's a parameter or a field with group header, the group value is not supported
                if (!section.m_dataField.StartsWith(PARAMETER_PREFIX))
                    newGroupValue = _report.m_dataLayer.GetFieldValue(section.m_dataField, true);
			}
			else
			{
				return;
			}

			// The comparison uses string forms with null treated as "". So null and "" count as
			// the same group, and int 1 matches string "1".
			string oldGroupVal = (newGroupValue == null ? "" : newGroupValue.ToString());
            string newGroupVal = (section.m_savedGroupValue == null ? "" : section.m_savedGroupValue.ToString());

            if (oldGroupVal != newGroupVal)
            {
                // Only a change updates the saved value and ProcessGroupValue. CachedGroupVal
                // waits for CacheGroupValue, so HasGroupValueChanged can still see the difference.
                section.m_savedGroupValue = newGroupValue;
                barb.ProcessGroupValue = section.m_savedGroupValue;
            }
		}

		/// <summary>
		/// Caches the group value.
		/// </summary>
		/// <param name="sectionIndex">Section index.</param>
		public void CacheGroupValue(int sectionIndex)
		{
			BindingInfo barb = _indexToInfoMap[sectionIndex];
			// Makes the processed value the baseline. Until this runs, HasGroupValueChanged keeps
			// reporting the same change.
			barb.CachedGroupVal = barb.ProcessGroupValue;
		}

		/// <summary>
		/// Determines whether the group value has changed.
		/// </summary>
		/// <param name="sectionIndex">Section index.</param>
		/// <returns>
		/// True if the group value changed; otherwise, false.
		/// </returns>
		public bool HasGroupValueChanged(int sectionIndex)
		{
			Section section = _report.Sections[sectionIndex];
			// Reaches the info through the section object, whereas the other two group methods use
			// _indexToInfoMap.
			BindingInfo barb = _bindingMap[section];
			// Two nulls count as equal, and null against non-null as changed. Otherwise string
			// forms are compared, so a cached 5 and a processed "5" report no change.
			if(barb.ProcessGroupValue == null) 
				return (barb.CachedGroupVal != null);

			if(barb.CachedGroupVal == null)
				return true;
			else 
				return (barb.CachedGroupVal.ToString() != barb.ProcessGroupValue.ToString());
		}

		/// <summary>
		/// Updates totals.
		/// </summary>
		/// <param name="section">Section instance.</param>
		/// <param name="totals">Collection of <see cref="SectionTotals.SummaryTotal"/>.</param>
		public void RSUpdateTotals(Section section, List<SectionTotals.SummaryTotal> totals)
		{
			if (totals == null)
				return;

			Data.FieldCollection fieldCollection = _report.AllFieldsInternal();
			int totalCount = totals.Count;

			for (int td = 0; td < totalCount; td++)
			{
				SectionTotals.SummaryTotal totalPackage = totals[td];

                ARControl control = totalPackage.Control;

				// Each total names its own section through sectionIndex. The section argument is
				// used only for running control scripts on unbound fields.
				BindingInfo barb = _bindingMap[_report.Sections[totalPackage.sectionIndex]];

				if (barb == null || barb.Bindings.Length == 0)
					continue;

				// index is the control's position in that section's Bindings. It stays -1 when the
				// control is not bound there, which forces the non-distinct path below.
				int index = -1;
				for (int bindIdx = 0; bindIdx < barb.Bindings.Length; bindIdx++)
				{
					if (control == barb.Bindings[bindIdx])
					{
						index = bindIdx;
						break;
					}
				}

				if (!(control is SubReport) && !(control is ReportInfo)) 
				{
					object total = null;
                    // A bound field gives its Value. An unbound field first runs control scripts
                    // on this section and, if different, on the control's parent section. It then
                    // reads the field named by its formula, or Value falling back to DefaultValue.
                    // Free-form reports read the value by name.
                    if (totalPackage.m_pField.DataField != null) 
                    {
                        if (fieldCollection.Contains(totalPackage.m_pField.DataField))
                        {
                            string dataField = totalPackage.m_pField.DataField;
                            Data.Field field = fieldCollection[dataField];
                            if (field != null)
                            {
                                if (field.type != GrapeCity.ActiveReports.Data.Field.Type.Unbound)
                                {
                                    total = field.Value;
                                }
                                else
                                {//Unbound field
                                    section.RunControlScripts(_report);
                                    SectionReportModel.Section containingSection = control.Parent as SectionReportModel.Section;
                                    if (containingSection != null && 
                                        (object)containingSection != (object)section)
                                    {
                                        containingSection.RunControlScripts(_report);
                                    }

                                    if (field.Formula != null)
                                    {//get value from related bound field
                                        dataField = field.Formula;
                                        // If the formula names no field in the collection, total
                                        // keeps the unbound field's own Value.
                                        total = field.Value;
                                        field = fieldCollection[dataField];
                                        if (field != null)
                                        {
                                            total = field.Value;
                                        }
                                    }
                                    else
                                    {
                                        total = field.Value != null ? field.Value : field.DefaultValue;
                                    }
                                }
                            }
                        }
                        else if (_report.m_dataLayer.IsFreeForm)
                        {
                            total = _report.m_dataLayer.GetFieldValue(totalPackage.m_pField.DataField, false);
                        }
                    }

                    // Null and DBNull values are skipped unless the total counts null values or is
                    // a count without a data field.
                    if ((total != null && total != System.DBNull.Value) || 
                        (totalPackage.GetCountNullValuesCR11787() || 
                         totalPackage.IsCountWithoutDataField()))
                    {
                        object total2;
                        try
                        {
                            // A TextBox Count or DCount contributes 1 per record instead of the
                            // field value.
                            if (control is SectionReportModel.TextBox && (totalPackage.m_pField.SummaryFunc == SummaryFunc.Count || totalPackage.m_pField.SummaryFunc == SummaryFunc.DCount))
                            {
                                total2 = 1d;
                            }
                            else
                            {
                                total2 = total;
                            }
                        }
                        catch (Exception)
                        {
                            total2 = 0d;
                        }

                        // Distinct totals pass the distinct field's string as the key, with null
                        // as "", so records sharing a key can be told apart by DAddNew and
                        // DQueueVal.
                        if (index != -1 &&
                            (barb.DistinctIndex[index] != -1 || _report.m_dataLayer.IsFreeForm))
                        {
                            object distinctTotal = null;
                            if (fieldCollection.Contains(totalPackage.m_pField.DataField) &&
                                totalPackage.m_pField.DistinctField != null)
                            {
                                distinctTotal = fieldCollection[totalPackage.m_pField.DistinctField].Value;
                            }
                            else if (_report.m_dataLayer.IsFreeForm &&
                                totalPackage.m_pField.DistinctField != null)
                            {
                                distinctTotal = _report.m_dataLayer.GetFieldValue(totalPackage.m_pField.DistinctField, false);
                            }
                            string distinctKey = distinctTotal == null ? "" : distinctTotal.ToString();
                            if (totalPackage.m_smType == SummaryType.PageTotal)
                                totalPackage.DQueueVal(TotalValue(totalPackage, total2), distinctKey);
                            else
                                totalPackage.DAddNew(TotalValue(totalPackage, total2), distinctKey);
                        }
                        else
                        {
                            // Page totals (a running grand total in a page footer is made one) wait in the
                            // queue until their page is finished.
                            if (totalPackage.m_smType == SummaryType.PageTotal)
                                totalPackage.QueueVal(TotalValue(totalPackage, total2));
                            else
                                totalPackage.AddNew(TotalValue(totalPackage, total2));
                        }
					}
				}
			}
		}

		/// <summary>
		/// A total's value as the aggregate adds it: a date as an OLE automation date (the total then
		/// reads as a date), any other value that does not convert as 0.
		/// </summary>
		private static double TotalValue(SectionTotals.SummaryTotal total, object value)
		{
			// For example, 2000-01-01 becomes 36526 and sets isDate, which this method never
			// clears. Null converts to 0, and "abc" returns 0.0 through the catch.
			if (value is DateTime date)
			{
				total.isDate = true;
				return date.ToOADate();
			}
			try
			{
				return Convert.ToDouble(value);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				return 0.0;
			}
		}

		/// <summary>
		/// Rolls back the updated totals.
		/// </summary>
		/// <param name="section">Section instance.</param>
		/// <param name="totals">Collection of <see cref="SectionTotals.SummaryTotal"/>.</param>
		public void RSUndoUpdateTotals(Section section, List<SectionTotals.SummaryTotal> totals)
		{
			// The undo runs against the given section's bindings, not the section each total
			// names.
			BindingInfo barb = _bindingMap[section];

			if (barb == null || barb.Bindings.Length == 0)
				return;

			if (totals == null)
				return;

			Data.FieldCollection fieldCollection = _report.AllFieldsInternal();
			int totalCount = totals.Count;

			for (int td = 0; td < totalCount; td++)
			{
				SectionTotals.SummaryTotal totalPackage = totals[td];

				if (totalPackage.m_pField != null) 
				{
					object total = null;
					// Reads the field's current Value directly, without running scripts as
					// RSUpdateTotals does for unbound fields.
					if (fieldCollection.Contains(totalPackage.m_pField.DataField)) 
					{
						total = fieldCollection[totalPackage.m_pField.DataField].Value;
					}
					else if (_report.m_dataLayer.IsFreeForm) 
					{
						total = _report.m_dataLayer.GetFieldValue(totalPackage.m_pField.DataField, false);
					}
					
					if (total != System.DBNull.Value) 
					{
						object total2;
						try 
						{
							// Doubles and decimals pass through unchanged, other values are
							// converted, and failures become 0. Every result is converted again to
							// double for the Undo calls.
							total2 = (total is double) ? (object)(double)total : (total is decimal) ? (object)(decimal)total : Convert.ToDouble(total);
						}
						catch (Exception) 
						{
							total2 = 0d;
						}

						if (barb.DistinctIndex[td] != -1) 
                        { 
							object distinctTotal = null;
							if (fieldCollection.Contains(totalPackage.m_pField.DataField)) 
							{
								distinctTotal = fieldCollection[totalPackage.m_pField.DistinctField].Value;
							}
							else if (_report.m_dataLayer.IsFreeForm) 
							{
								distinctTotal = _report.m_dataLayer.GetFieldValue(totalPackage.m_pField.DistinctField, false);							
							}
							// A null distinct value returns from the whole method, so totals later
							// in the list are not undone.
							if (distinctTotal == null) 
							{
								return;
							}

                            // Because && binds tighter than ||, a page total always uses the
                            // queue. A grand total uses it only when running and processed in a
                            // Detail section, and all others use UndoDAddNew.
                            if (totalPackage.m_smType == SummaryType.PageTotal ||
                                totalPackage.m_smType == SummaryType.GrandTotal && 
                                totalPackage.m_smRunning != SummaryRunning.None && 
                                section.Type == Document.Section.SectionType.Detail)
                            {
                                totalPackage.UndoDQueueVal(Convert.ToDouble(total2), distinctTotal.ToString());
                            }
							else
							{
								totalPackage.UndoDAddNew(Convert.ToDouble(total2), distinctTotal.ToString());
							}
						}
						else 
						{
                            if (totalPackage.m_smType == SummaryType.PageTotal ||
                                totalPackage.m_smType == SummaryType.GrandTotal &&
                                totalPackage.m_smRunning != SummaryRunning.None && 
                                section.Type == Document.Section.SectionType.Detail)
							{
								totalPackage.UndoQueueVal(Convert.ToDouble(total2));
							}
							else
							{
								totalPackage.UndoAddNew(Convert.ToDouble(total2));
							}
						}
					}
				}
			}
		}
	}
}

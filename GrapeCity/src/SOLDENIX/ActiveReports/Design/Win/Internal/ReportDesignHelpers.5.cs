namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class ReportDesignHelpers
	{
		/// <summary>
		/// Returns a value indicating whether to include a toolbox item for the
		/// specified type based on the current report or master report surface.
		/// </summary>
		/// <param name="rsReport">The active report designer surface.</param>
		/// <param name="tRdlElementType">The RDL element type of the item in
		/// question.</param>
		/// <returns>
		/// True if the toolbox item should be included on the current designer
		/// surface.
		/// </returns>
		public static bool GetToolSupported(GrapeCity.ActiveReports.PageReport rsReport, System.Type tRdlElementType)
		{
			if (rsReport == null || tRdlElementType == null)
			{
				return false;
			}
			ReportItemToolboxProvider2 qs = GrapeCity.ActiveReports.Design.GlobalServices.Instance.GetService(typeof(ReportItemToolboxProvider2)) as ReportItemToolboxProvider2;
			if (qs == null)
			{
				return false;
			}
			if (!qs.IsToolboxItem(tRdlElementType))
			{
				return false;
			}
			// Content placeholders appear only on master reports, and overflow placeholders only
			// on FPL reports. Every other toolbox item is allowed once the provider accepts it.
			if (tRdlElementType == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner))
			{
				return IsMasterReport(rsReport);
			}
			return !(tRdlElementType == typeof(GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder)) || IsFplReport(rsReport);
		}

		/// <summary>
		/// Returns whether the designer's item or its children are or contain
		/// a ContentPlaceHolder item.
		/// </summary>
		/// <param name="rcdDesigner">The designer whose items will be searched.</param>
		/// <returns>True, if the designer or its children are or contain a ContentPlaceHolder.</returns>
		public static bool ContainsChildContentPlaceHolder(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner rcdDesigner)
		{
			if (rcdDesigner == null || rcdDesigner.MasterContentService == null)
			{
				return false;
			}
			// A placeholder counts only when the master content service reports its owner as
			// Child. The search still goes down into every control, whoever owns it.
			if (rcdDesigner.MasterContentService.GetOwner(rcdDesigner.Component) == GrapeCity.ActiveReports.PageReportModel.ItemOwners.Child)
			{
				if (rcdDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner)
				{
					return true;
				}
			}

			foreach (object o in rcdDesigner.Controls)
			{
				if (ContainsChildContentPlaceHolder(o as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns a value whether the caller is in a MasterReport.
		/// </summary>
		/// <param name="serviceProvider">An object of IMasterContentService type.</param>
		/// <returns>true if the page report is contained in a master.</returns>
		public static bool IsInMasterReport(GrapeCity.ActiveReports.PageReportModel.IMasterContentService serviceProvider)
		{
			return serviceProvider != null && !string.IsNullOrEmpty(serviceProvider.MasterReport);
		}

		/// <summary>
		/// Gets a value indicating whether the specified type can host other
		/// designers that are intended for inclusion in a FixedPage.
		/// </summary>
		/// <param name="type">The type of the report item with a designer in question.</param>
		/// <returns>True, if the report item can host other designers; otherwise, false.</returns>
		internal static bool CanAcceptRequiresDesigner(System.Type type)
		{
			return type == typeof(GrapeCity.ActiveReports.PageReportModel.CustomReportItem);
		}

		/// <summary>
		/// Gets a value indicating whether the report item or Content Placeholder
		/// type is appropriate for placement in the page header or page footer.
		/// </summary>
		/// <param name="rit">The type of report item.</param>
		/// <returns>
		/// True if the report item type is appropriate for placement in the
		/// page header or page footer, or the specified type is a Content
		/// Placeholder, otherwise false.
		/// </returns>
		public static bool IsItemAllowedInHeaderFooter(System.Type rit)
		{
			if (rit == null)
			{
				return false;
			}
			// The designer types listed here are allowed before the intrinsic check runs.
			if (rit == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner))
			{
				return true;					// ContentPlaceHolderDesigner
			}
			if (rit == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText.FormattedTextDesigner))
			{
				return true;		// FormattedTextDesigner
			}
			if (rit == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.BarcodeDesigner))
			{
				return true;			// BarcodeDesigner
			}
			if (rit == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.TextInputDesigner) ||
				 rit == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField.CheckboxInputDesigner))
			{
				return true;			// TextInput / CheckboxInput
			}
			// Non-intrinsic types, custom items, direct DataRegion subclasses, subreports and
			// tables of contents are kept out of page header and footer. Only the immediate base
			// type is checked against DataRegion.
			if (!IsIntrinsicReportItem(rit) ||
				rit == typeof(GrapeCity.ActiveReports.PageReportModel.CustomReportItem) ||
				rit.BaseType == typeof(GrapeCity.ActiveReports.PageReportModel.DataRegion) ||
				rit == typeof(GrapeCity.ActiveReports.PageReportModel.Subreport) ||
				rit == typeof(GrapeCity.ActiveReports.PageReportModel.TableOfContents))
			{
				return false;				// Excepted or not intrinsic types
			}
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether the specified object is or contains a
		/// ContentPlaceHolderDesigner.
		/// </summary>
		/// <param name="dhHost">An IDesignerHost object.</param>
		/// <param name="o">The object to test.</param>
		/// <returns>
		/// True, if the object is or contains a
		/// ContentPlaceHolderDesigner. Otherwise, false.
		/// </returns>
		public static bool DataContainsContentPlaceHolder(System.ComponentModel.Design.IDesignerHost dhHost, object o)
		{
			if (o == null)
			{
				return false;
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator don = null;
			// Matches three shapes of input: the designer type itself, a report item whose
			// designer is a placeholder, or a navigator that describes a placeholder report item.
			// In the third shape, don is set as a side effect of the test.
			if (o == (object)typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner) ||
				(o is GrapeCity.ActiveReports.PageReportModel.ReportItem &&
				dhHost.GetDesigner((System.ComponentModel.IComponent)o) is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner) ||
				((don = o as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator) != null &&
				don.ObjectCategory == GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportItem &&
				don.ObjectType == typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner)))
			{
				return true;
			}

			GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.GlyphCollection gclRis;
			// don stays null unless o was a navigator, so only navigators that wrap glyph
			// collections are searched further.
			if (don != null && (gclRis = don.GetObject() as GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.GlyphCollection) != null)
			{
				foreach (GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph gRi in gclRis)
				{
					if (DataContainsContentPlaceHolder(dhHost, gRi.Component) || DesignerContainsContentPlaceHolder(gRi.ComponentDesigner))
					{
						return true;
					}
				}
			}

			return false;
		}

		private static bool DesignerContainsContentPlaceHolder(System.Windows.Forms.Control c)
		{
			if (c == null)
			{
				return false;
			}
			if (c is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ContentPlaceHolderDesigner)
			{
				return true;
			}

			foreach (System.Windows.Forms.Control child in c.Controls)
			{
				if (DesignerContainsContentPlaceHolder(child))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets a value indicating whether the specified
		/// ReportComponentDesigner can accept content placeholders.
		/// </summary>
		/// <param name="dhDesignerHost">An IDesignerHost object.</param>
		/// <param name="rcdReportComponentDesigner">
		/// A ReportComponentDesigner object.
		/// </param>
		/// <returns>
		/// True, if the report item is a type that can accept content
		/// placeholders. Otherwise, false.
		/// </returns>
		internal static bool CanAcceptContentPlaceHolders(System.ComponentModel.Design.IDesignerHost dhDesignerHost, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner rcdReportComponentDesigner)
		{
			if (dhDesignerHost == null || rcdReportComponentDesigner == null)
			{
				return false;
			}

			// Sections always accept placeholders, whatever contains them.
			if (rcdReportComponentDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SectionDesigner)
			{
				return true;
			}

			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner rIRP;
			if ((rIRP = rcdReportComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner) == null)
			{
				return false;
			}
			GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer rcRoot;
			if ((rcRoot = rIRP.ReportItem as GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer) == null)
			{
				return false;
			}

			GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer rc = rcRoot;
			// Walks from the item up through its parents. Any data region, or any item whose
			// designer is a banded list, anywhere in the chain forbids placeholders. Reaching the
			// root without one allows them.
			do
			{
				GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner rIRP2 =
					dhDesignerHost.GetDesigner((System.ComponentModel.IComponent)rc) as
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner;
				if (rc is GrapeCity.ActiveReports.PageReportModel.DataRegion || rIRP2 is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner)
				{
					return false;
				}
				rc = rc.Parent;
			}
			while (rc != null);

			return true;
		}

		/// <summary>
		/// Shorten expanded parts inside brackets.
		/// </summary>
		/// <param name="sData">Data string.</param>
		/// <returns>Shortened data by removing expanded parts.</returns>
		internal static string ShortenDisplayText(string sData)
		{
			if (string.IsNullOrEmpty(sData))
			{
				return sData;
			}

			string sDataReturn = sData;

			if (sDataReturn.StartsWith("="))
			{
				// The patterns run in the order set by RegularExpressions. Each one matches
				// against the text already shortened by the patterns before it, so changing that
				// order can change the result.
				foreach (System.Text.RegularExpressions.Regex regex in ReportDesignHelpers.RegularExpressions)
				{
					System.Text.RegularExpressions.Match mData;
					if ((mData = regex.Match(sDataReturn)).Success)
					{
						sDataReturn = ReportDesignHelpers.ShortenDisplayText(sDataReturn, mData);
					}
				}
			}

			return sDataReturn;
		}

		/// <summary>
		/// Shorten expanded parts inside brackets. Field and parameter
		/// elements are re-escaped in their short form; globals and user
		/// collection elements are marked with an ampersand.
		/// </summary>
		/// <param name="sData">Data string.</param>
		/// <param name="mData">Regular expression match.</param>
		/// <returns>Shortened data by removing expanded parts.</returns>
		static string ShortenDisplayText(string sData, System.Text.RegularExpressions.Match mData)
		{
			string sShortened = sData;
			while (mData.Success)
			{
				string sContainerType		= mData.Groups["ExpressionType"].Value;
				string sOldDisplayValue		= mData.Groups["Expression"].Value;
				string sElement				= mData.Groups["Field"].Value;
				string sElementContainerType = string.Empty;

				// Container names compare case-insensitively. A container type that matches none
				// of the four names leaves sElement unchanged with an empty prefix, so it is
				// shortened like a field but not re-escaped.
				if (string.Equals(_fieldsCollectionName, sContainerType, System.StringComparison.InvariantCultureIgnoreCase))
				{
					sElementContainerType = string.Empty;
					// Fields get no prefix, so a field name comes out as [Name]. Parameters get
					// "@" and globals and user items get "&", so the bracket form alone tells
					// ExpandShortenedText which collection to rebuild.
					sElement = EscapeShortName(UnescapeFieldOrParameterName(sElement));
				}
				else if (string.Equals(_parametersCollectionName, sContainerType, System.StringComparison.InvariantCultureIgnoreCase))
				{
					sElementContainerType = "@";
					sElement = EscapeShortName(UnescapeFieldOrParameterName(sElement));
				}
				else if (string.Equals(_globalsCollectionName, sContainerType, System.StringComparison.InvariantCultureIgnoreCase))
				{
					sElementContainerType = "&";
				}
				else if (string.Equals(_userCollectionName, sContainerType, System.StringComparison.InvariantCultureIgnoreCase))
				{
					sElementContainerType = "&";
				}

				// Replace substitutes every occurrence of the matched expanded text, not only the
				// one at this match. Later matches that repeat the same text find nothing left to
				// replace, which does no harm.
				sShortened = sShortened.Replace(sOldDisplayValue, "[" + sElementContainerType + sElement + "]");

				mData = mData.NextMatch();
			}
			return sShortened;
		}

		/// <summary>
		/// Expand shortened parts inside brackets.
		/// </summary>
		/// <param name="sData">Data string.</param>
		/// <returns>Expanded data by adding expanded parts.</returns>
		internal static string ExpandShortenedText(string sData)
		{
			if (sData == null)
			{
				return null;
			}

			string sReturn = sData;

			if (sReturn.StartsWith("="))
			{
				// Expand shortened Fields
				System.Text.RegularExpressions.Match mExpanded;
				// The fields pattern runs on sData, while the later patterns run on sReturn, which
				// already holds the results of earlier expansions. Parameters are matched after
				// fields and globals after parameters, so each pass sees what the one before
				// produced.
				if ((mExpanded = _shortenedFieldsRegularExpression.Match(sData)).Success)
				{
					sReturn = ReportDesignHelpers.ExpandShortenedText(sReturn, mExpanded, string.Empty,
						delegate(string s) { return ReportDesignHelpers.GenerateFieldValueExpression(UnescapeShortFieldOrParameterName(s)); });
				}
				// Expand shortened Parameters
				if ((mExpanded = _shortenedParametersRegularExpression.Match(sReturn)).Success)
				{
					sReturn = ReportDesignHelpers.ExpandShortenedText(sReturn, mExpanded, "@",
						delegate(string s) { return ReportDesignHelpers.GenerateParameterValueExpression(UnescapeShortFieldOrParameterName(s)); });
				}
				// Expand shortened Globals
				if ((mExpanded = _shortenedGlobalsRegularExpression.Match(sReturn)).Success)
				{
					sReturn = ReportDesignHelpers.ExpandShortenedText(sReturn, mExpanded, "&", ReportDesignHelpers.GenerateGlobalValueExpression);
				}
			}
			return sReturn;

		}

		/// <summary>
		/// Expand shortened parts inside brackets.
		/// </summary>
		/// <param name="sData">Data string.</param>
		/// <param name="mData">Regular expression match.</param>
		/// <param name="sElementContainerType">Element type inside container collection.</param>
		/// <param name="fExpand">A delegate function to construct element string.</param>
		/// <returns>Expanded data by adding expanded parts.</returns>
		static string ExpandShortenedText(string sData, System.Text.RegularExpressions.Match mData, string sElementContainerType, ValueResolver fExpand)
		{
			while (mData.Success)
			{
				string sElement = mData.Groups["Field"].Value;
				string sExpandedVal = fExpand(sElement);
				// Only the first occurrence is checked for quote parity: an even count of double
				// quotes before it means the bracket lies outside a string literal. When that
				// holds, Replace swaps every occurrence of the bracket, including any later ones
				// inside literals.
				int i = sData.IndexOf("[" + sElementContainerType + sElement + "]");
				// For example, in ="a" & [X], two quotes precede [X], so the count is even and [X]
				// is expanded. In ="[X]", one quote precedes [X], so it is left alone.
				if (i >= 0 && ReportDesignHelpers.CharCountEven('"', sData.Substring(0, i)))
				{
					sData = sData.Replace("[" + sElementContainerType + sElement + "]", sExpandedVal);
				}
				mData = mData.NextMatch();
			}
			return sData;
		}

		/// <summary>
		/// Extract field name from expression in short or expanded format.
		/// </summary>
		/// <param name="sExpression">Expression from DisplayValue property.</param>
		/// <returns>Field name if expression points to a field, otherwise null.</returns>
		public static string GetFieldNameFromExpression(string sExpression)
		{
			System.Text.RegularExpressions.Match mExpanded;
			foreach (System.Text.RegularExpressions.Regex fieldRegEx in ReportDesignHelpers.FieldsPatterns)
			{
				// The first pattern that matches wins, so the order of FieldsPatterns decides
				// which form is recognised. A null expression is not guarded against.
				if ((mExpanded = fieldRegEx.Match(sExpression)).Success)
				{
					return mExpanded.Groups["Field"].Value;
				}
			}
			return null;
		}

		static System.Collections.Generic.IEnumerable<System.Text.RegularExpressions.Regex> RegularExpressions
		{
			get
			{
				// Filled once, on first use, and reused after that. Nothing guards this against
				// concurrent first access.
				if (_regularExpressions == null)
				{
					_regularExpressions = new System.Collections.Generic.List<System.Text.RegularExpressions.Regex>();
					_regularExpressions.Add(_fieldsAndParametersRegularExpression);
					_regularExpressions.Add(_globalsShortRegularExpression);
					_regularExpressions.Add(_globalsBracesRegularExpression);
					_regularExpressions.Add(_globalsItemRegularExpression);
					_regularExpressions.Add(_userRegularExpression);
				}
				return _regularExpressions;
			}
		}

		private static bool CharCountEven(char cChk, string sData)
		{
			bool bEven = true;
			int i;
			// Each occurrence of cChk toggles the flag, so an empty string or one without the
			// character counts as even.
			for (i = sData.IndexOf(cChk); i != -1; i = sData.IndexOf(cChk, i + 1))
			{
				bEven = !bEven;
			}
			return bEven;
		}

		internal static void CopyLocalizedValues(GrapeCity.ActiveReports.PageReportModel.Report rReport, string sOldName, string sNewName)
		{
			// Returns without copying when the names are equal under an ordinal-style invariant
			// comparison, because that would copy entries onto themselves.
			if (rReport == null || string.Equals(sOldName, sNewName, System.StringComparison.InvariantCulture))
			{
				return;
			}

			foreach (System.Collections.Generic.KeyValuePair<string, GrapeCity.ActiveReports.PageReportModel.LocalizationResource> kvpLocalizedResource in rReport.LocalizationResources)
			{
				GrapeCity.ActiveReports.PageReportModel.LocalizationResource locResource = kvpLocalizedResource.Value;
				// New entries are gathered first and added after the loop, so the resource is not
				// changed while GetResourcesByItemName is being enumerated. Old entries are
				// copied, not removed.
				System.Collections.Generic.Dictionary<string, string> dLocalizedCFDs = new System.Collections.Generic.Dictionary<string, string>();
				foreach (System.Collections.Generic.KeyValuePair<string, string> kvpEntry in locResource.GetResourcesByItemName(sOldName))
				{
					string resourceKey = kvpEntry.Key;
					// Keeps the text after the first dot of the key as the property name, and
					// rebuilds the key for the new item name with KeyFormat. A key without a dot
					// gives IndexOf of -1, so the whole key is kept.
					string propertyName = resourceKey.Substring(resourceKey.IndexOf('.') + 1);
					// Dictionary.Add throws if two old keys map to the same new key.
					dLocalizedCFDs.Add(string.Format(GrapeCity.ActiveReports.PageReportModel.LocalizationResource.KeyFormat, sNewName, propertyName), kvpEntry.Value);
				}
				foreach (System.Collections.Generic.KeyValuePair<string, string> kvpLocalized in dLocalizedCFDs)
				{
					locResource.AddResourceValue(kvpLocalized.Key, kvpLocalized.Value);
				}
			}
		}

		public static bool DeleteReportItem(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner rcdDesigner)
		{
			if (rcdDesigner == null)
			{
				return false;
			}

			GrapeCity.ActiveReports.PageReportModel.ReportItem riReportItem;
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner iricdComposite;
			if ((riReportItem = rcdDesigner.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem) == null ||
				(iricdComposite = rcdDesigner.Parent as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner) == null ||
				riReportItem.Site == null)
			{
				return false;
			}
			// Child cleanup runs only if the composite parent really deleted the item. The host
			// comes from the item's site, which was checked as non-null above.
			bool bRet = iricdComposite.Delete(riReportItem);
			if (bRet)
			{
				// Remove all child items as references in global collections.
				ReportDesignHelpers.DestroyRecursively(riReportItem.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost,
					riReportItem, null);
			}
			return bRet;
		}

		public static void DestroyRecursively(System.ComponentModel.Design.IDesignerHost idhSite, GrapeCity.ActiveReports.PageReportModel.ReportItem riRoot, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner fpdDesigner = null, bool bRemoveAllResources = true)
		{
			if (idhSite == null || riRoot == null)
			{
				return;
			}
			// The FixedPage designer is looked up once at the root and then passed down, so
			// recursion into children does not repeat the lookup.
			fpdDesigner = fpdDesigner ?? GetFplDesigner(GrapeCity.ActiveReports.PageReportModel.RomUtils.GetReportFrodalteVik(riRoot), idhSite);
			if (bRemoveAllResources)
			{
				// With no FixedPage designer, resources are always removed. With one, they are
				// removed only when its RemoveAllResources flag allows it.
				if (fpdDesigner == null || fpdDesigner.RemoveAllResources)
				{
					ReportDesignHelpers.RemoveLocalizedResources(riRoot);
				}
			}


			GrapeCity.ActiveReports.PageReportModel.IRdlContainer rcContainer;
			if ((rcContainer = riRoot as GrapeCity.ActiveReports.PageReportModel.IRdlContainer) != null)
			{
				// Containers are destroyed child-first through the IRdlContainer overload, which
				// destroys the container itself last. Leaf items are destroyed directly.
				DestroyRecursively(idhSite, rcContainer, fpdDesigner, bRemoveAllResources);
			}
			else
			{
				idhSite.DestroyComponent(riRoot);
			}
			// Runs after the component is destroyed and uses only the saved name. It is also
			// called once for every nested item.
			CleanReportParts(riRoot.Name, idhSite);
		}

		public static void DestroyRecursively(System.ComponentModel.Design.IDesignerHost idhSite, GrapeCity.ActiveReports.PageReportModel.IRdlContainer rcItem, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner fpdDesigner = null, bool bRemoveAllResources = true)
		{
			if (idhSite == null || rcItem == null)
			{
				return;
			}
			// Enumerates rcItem.ReportItems while its children are being destroyed, so this
			// depends on DestroyComponent not removing entries from that collection.
			foreach (GrapeCity.ActiveReports.PageReportModel.ReportItem riRisChildren in rcItem.ReportItems)
			{
				ReportDesignHelpers.DestroyRecursively(idhSite, riRisChildren, fpdDesigner, bRemoveAllResources);
			}
			idhSite.DestroyComponent((System.ComponentModel.IComponent)rcItem);
		}

		public static void HackSiteName(System.ComponentModel.ISite oSite, string sNewName)
		{
			if (oSite == null || sNewName == null || oSite.Name == null)
			{
				return;
			}
			System.ComponentModel.Design.IDesignerHost idhServiceProvider;
			if ((idhServiceProvider = oSite.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost) == null)
			{
				return;
			}
			string sOldName = oSite.Name;
			System.Reflection.MethodInfo oSetName;
			// SetName is looked up only among public instance methods of the site's runtime type.
			// If there is none, nothing is renamed.
			if ((oSetName = oSite.GetType().GetMethod("SetName")) == null)
			{
				return;
			}
			oSetName.Invoke(oSite, new object[] { sNewName });;
			// Reaches through reflection into the host's private "sites" Hashtable so that name
			// lookups follow the rename. Each step returns quietly if the member is absent. When
			// that happens after SetName has already run, the site carries the new name while the
			// table still holds the old key.
			System.Reflection.FieldInfo fieldInfo = idhServiceProvider.GetType().GetField("sites", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (fieldInfo == null)
			{
				return;
			}
			System.Collections.Hashtable htSites;
			if ((htSites = fieldInfo.GetValue(idhServiceProvider) as System.Collections.Hashtable) == null)
			{
				return;
			}
			htSites.Remove(sOldName);
			htSites[sNewName] = oSite;
		}

		static void CleanReportParts(string sName, System.ComponentModel.Design.IDesignerHost idhDesignerHost)
		{
			GrapeCity.ActiveReports.PageReportModel.Report rReport = GetReportFromServiceProvider(idhDesignerHost);
			if (rReport == null)
			{
				return;
			}

			// rdReport is used without a null check. The host must return a ReportDesigner for the
			// report, and must implement IComponentChangeService, because the cast below is
			// direct.
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner rdReport = idhDesignerHost.GetDesigner(rReport) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
			System.ComponentModel.PropertyDescriptor pdReportParts = System.ComponentModel.TypeDescriptor.GetProperties(rReport)["ReportParts"];
			// Walks the parts from the end and stops after the first match. At most one report
			// part is removed for each call.
			for (int i = rdReport.DesignerProperties.ReportParts.Count - 1; i >= 0; --i)
			{
				if (rdReport.DesignerProperties.ReportParts[i].Component.ReportItemName == sName)
				{
					// Snapshots of the parts before and after removal are passed to
					// OnComponentChanged, so undo and serialization see the whole change. The
					// Changing and Changed calls must stay around RemoveAt.
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignReportPart[] drpaOldParts = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignReportPart[rdReport.DesignerProperties.ReportParts.Count];
					rdReport.DesignerProperties.ReportParts.CopyTo(drpaOldParts, 0);

					((System.ComponentModel.Design.IComponentChangeService)idhDesignerHost).OnComponentChanging(rdReport.Component, pdReportParts);
					rdReport.DesignerProperties.ReportParts.RemoveAt(i);

					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignReportPart[] drpaNewParts = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignReportPart[rdReport.DesignerProperties.ReportParts.Count];
					rdReport.DesignerProperties.ReportParts.CopyTo(drpaNewParts, 0);

					((System.ComponentModel.Design.IComponentChangeService)idhDesignerHost).OnComponentChanged(rdReport.Component, pdReportParts, drpaOldParts, drpaNewParts);
					break;
				}
			}
		}

		internal static string GetDesignPaperSizeName(System.ComponentModel.Design.IDesignerHost idh, GrapeCity.ActiveReports.PageReportModel.Report rRoot)
		{
			if (idh == null || rRoot == null)
			{
				return string.Empty;
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner rdReport;
			if ((rdReport = idh.GetDesigner(rRoot) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner) != null)
			{
				return rdReport.DesignPaperSizeName;
			}

			return string.Empty;
		}

		public static GrapeCity.ActiveReports.PageReportModel.ReportItem CreateReportItem(System.ComponentModel.Design.IDesignerHost idh, System.Type tData)
		{
			if (idh == null || tData == null)
			{
				return null;
			}

			GrapeCity.ActiveReports.PageReportModel.ReportItem riReturn;

			if (IsIntrinsicReportItem(tData))
			{
				// Assumes that CreateComponent returns a ReportItem for an intrinsic type. If it
				// does not, setting Style throws.
				riReturn = idh.CreateComponent(tData) as GrapeCity.ActiveReports.PageReportModel.ReportItem;
				riReturn.Style.FontFamily = GrapeCity.ActiveReports.Design.Resources.CommonResources.DefaultFontFamily;
			}
			else
			{
				GrapeCity.ActiveReports.PageReportModel.CustomReportItem criReturn = new GrapeCity.ActiveReports.PageReportModel.CustomReportItem();

				criReturn.Type = GetCustomItemTypeName(tData);
				// A DisplayName attribute on the type becomes a custom property, stored as a
				// parsed expression. Without the attribute, none is added.
				string sDisplayName = ((System.ComponentModel.DisplayNameAttribute)System.Reflection.CustomAttributeExtensions.GetCustomAttribute(tData, typeof(System.ComponentModel.DisplayNameAttribute)))?.DisplayName;
				if (!string.IsNullOrEmpty(sDisplayName))
				{
					criReturn.CustomProperties.Add(new GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinition(DisplayName, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.Parse(sDisplayName)));
				}

				criReturn.Style.FontFamily = GrapeCity.ActiveReports.Design.Resources.CommonResources.DefaultFontFamily;
				System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>> kvpStyleDefaults;
				if ((kvpStyleDefaults = GetCustomItemStyleDefaults(tData)) != null)
				{
					GrapeCity.ActiveReports.PageReportModel.Style rRisStyle = criReturn.Style;
					System.ComponentModel.PropertyDescriptorCollection pdStyleProps = System.ComponentModel.TypeDescriptor.GetProperties(rRisStyle);
					foreach (System.Collections.Generic.KeyValuePair<string, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> kvpDefault in kvpStyleDefaults)
					{
						System.ComponentModel.PropertyDescriptor pdStyleProp;
						// Style defaults whose names match no Style property are skipped without
						// error.
						if ((pdStyleProp = pdStyleProps[kvpDefault.Key]) != null)
						{
							pdStyleProp.SetValue(rRisStyle, kvpDefault.Value);
						}
					}
				}
				// A custom item is created directly and then sited by hand, while intrinsic items
				// are sited by CreateComponent.
				ReportDesignHelpers.SiteReportComponent(idh, criReturn);

				riReturn = criReturn;
			}

			return riReturn;
		}
	}
}

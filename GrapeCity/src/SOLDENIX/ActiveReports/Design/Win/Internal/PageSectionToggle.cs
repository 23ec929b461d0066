/*
 * Records that a page header or footer was added to or removed from a ReportSectionPage, and
 * undoes or redoes that by removing and re-adding the section in turn. The constructor serializes
 * the section, and every re-add deserializes that snapshot. IsSectionCreated tells which action
 * the next Swap performs, and IsHeader picks the PageHeader or PageFooter property through which
 * the section is assigned.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PageSectionToggle : TransactedChange
	{
		private ReportSectionPage _sectionPage;

		private readonly string _containerName;

		private readonly IComponentSerializationService _serializer;

		private readonly string _serializedComponent;

		public bool IsSectionCreated { get; private set; }

		public bool IsHeader { get; private set; }

		private PropertyDescriptor Descriptor
		{
			get
			{
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(ReportSectionPage));
				return properties[IsHeader ? "PageHeader" : "PageFooter"];
			}
		}

		private readonly ICoreSelectionTrackService _selectionService;

		private readonly BehaviorService _behaviorService;

		public PageSectionToggle(UndoService service, PageHeaderFooter reportSection, bool isCreated, bool isHeader)
			: base(service, reportSection)
		{
			if (reportSection == null || reportSection.Parent == null)
			{
				throw new ArgumentException("Invalid report section", "section");
			}
			ComponentDisplayName = UndoService.GetReportSectionName(reportSection);
			IsHeader = isHeader;
			_sectionPage = reportSection.Parent as ReportSectionPage;
			if (_sectionPage.Site != null)
			{
				_containerName = _sectionPage.Site.Name;
			}
			IsSectionCreated = isCreated;
			// For a recorded removal the component is cleared so that AddItem, which refuses to
			// run while a component is set, can restore the section on the first Swap.
			if (!isCreated)
			{
				SetComponent(null);
			}
			if (reportSection.Site.GetService(typeof(IComponentSerializationProvider)) is IComponentSerializationProvider componentSerializationProvider)
			{
				_serializer = componentSerializationProvider.GetSerializer(reportSection.GetType()) as IComponentSerializationService;
				MemoryStream memoryStream = new MemoryStream();
				_serializer.Serialize(reportSection, memoryStream);
				_serializedComponent = Encoding.UTF8.GetString(memoryStream.ToArray());
			}
			_selectionService = reportSection.Site.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;
			_behaviorService = reportSection.Site.GetService(typeof(BehaviorService)) as BehaviorService;
		}

		public override bool CompleteComponent => false;

		public override void Swap()
		{
			if (GetComponentFromDesigner(_containerName) is ReportSectionPage reportSectionPage)
			{
				_sectionPage = reportSectionPage;
			}
			if (GetComponentFromDesigner(ComponentName) is IComponent component)
			{
				SetComponent(component);
			}
			// The state flips only when the add or remove actually ran, so a swap that finds the
			// section already in the target state leaves IsSectionCreated unchanged.
			if ((IsSectionCreated) ? RemoveItem() : AddItem())
			{
				IsSectionCreated = !IsSectionCreated;
			}
		}

		private bool RemoveItem()
		{
			if (Component == null)
			{
				return false;
			}
			// The adorner is removed and the page property cleared before the section and its
			// children are destroyed and the component reference dropped.
			if (_behaviorService != null && DesignerHost.GetDesigner(Component) is ReportComponentDesigner designer)
			{
				_behaviorService.RemoveFromDefaultAdorner(designer);
			}
			if (Descriptor != null)
			{
				Descriptor.SetValue(_sectionPage, null);
			}
			ReportDesignHelpers.DestroyRecursively(base.DesignerHost, Component as IRdlContainer, null, true);
			SetComponent(null);
			return true;
		}

		private bool AddItem()
		{
			if (Component != null)
			{
				return false;
			}
			// Deserializes the snapshot taken at construction, assigns it to the page's header or
			// footer property and makes it the only selected component.
			PageHeaderFooter pageHeaderFooter = ReportDesignHelpers.DeserializeReportComponent(base.DesignerHost, _serializer, new MemoryStream(Encoding.UTF8.GetBytes(_serializedComponent)), Descriptor) as PageHeaderFooter;
			SetComponent(pageHeaderFooter);
			if (Descriptor != null)
			{
				Descriptor.SetValue(_sectionPage, pageHeaderFooter);
			}
			_selectionService.SetSelectedComponents(new[] { pageHeaderFooter }, SelectionTypes.Replace);
			return true;
		}

		public override string ActionName
		{
			get
			{
				if (!IsHeader)
				{
					return "PageFooter";
				}
				return "PageHeader";
			}
		}
	}
}

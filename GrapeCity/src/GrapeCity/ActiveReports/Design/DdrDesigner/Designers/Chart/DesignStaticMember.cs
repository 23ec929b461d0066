/*
 * Keeps a designer-side list of DesignStaticMember wrappers in step with a page-report
 * StaticMemberCollection. The constructor wraps every existing member in model order. Add, Insert
 * and Move change the wrapper list, and the Commit overrides copy each kind of change back to the
 * wrapped model collection. Each wrapper exposes its member's Label to the property grid.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	internal sealed class DesignStaticMemberCollection : CompositeCollection
	{
		public DesignStaticMemberCollection(object designedObject, string propertyName,
			PageReportModel.StaticMemberCollection rdlObject)
			: base(rdlObject, propertyName, designedObject)
		{
			// Wraps the members in model order, so wrapper i always holds model member i when
			// construction ends.
			foreach (PageReportModel.StaticMember memberX in rdlObject)
				InnerList.Add(new DesignStaticMember(this, memberX));
		}

		public int Add(PageReportModel.StaticMember value)
		{
			return Add(new DesignStaticMember(this, value));
		}

		public int Add(DesignStaticMember member)
		{
			return List.Add(member);
		}

		public void Insert(int index, PageReportModel.StaticMember value)
		{
			Insert(index, new DesignStaticMember(this, value));
		}

		public void Insert(int index, DesignStaticMember value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Returns null when the entry at that index is not a DesignStaticMember.
		/// </summary>
		public DesignStaticMember this[int index] => List[index] as DesignStaticMember;

		public int IndexOf(DesignStaticMember value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Checks both indices against the current count, then removes and reinserts. newIndex
		/// therefore counts positions after the removal: moving index 0 to 2 in [A, B, C] gives [B,
		/// C] and then [B, C, A]. A null entry leaves the list unchanged.
		/// </summary>
		public void Move(int currentIndex, int newIndex)
		{
			if (currentIndex < 0 || currentIndex >= Count)
				throw new ArgumentOutOfRangeException(nameof(currentIndex));
			if (newIndex < 0 || newIndex >= Count)
				throw new ArgumentOutOfRangeException(nameof(newIndex));
			object current = InnerList[currentIndex];
			if (current == null)
				return;
			List.RemoveAt(currentIndex);
			List.Insert(newIndex, current);
		}

		/// <summary>
		/// Rebuilds the model collection by clearing it and adding the unwrapped member of each
		/// wrapper in list order.
		/// </summary>
		protected override void CommitAll()
		{
			(((ICompositeProperty)this).WrappedInstance as PageReportModel.StaticMemberCollection).Clear();
			foreach (DesignStaticMember member in this)
				(((ICompositeProperty)this).WrappedInstance as PageReportModel.StaticMemberCollection).Add((PageReportModel.StaticMember)member);
		}

		protected override void CommitInsert(int index)
		{
			(((ICompositeProperty)this).WrappedInstance as PageReportModel.StaticMemberCollection).Insert(index,
				(PageReportModel.StaticMember)this[index]);
		}

		protected override void CommitRemove(object value)
		{
			(((ICompositeProperty)this).WrappedInstance as PageReportModel.StaticMemberCollection).Remove(
				(PageReportModel.StaticMember)(value as DesignStaticMember));
		}

		protected override void CommitSet(int index)
		{
			// Skips the write when the model has no item at that index, for example index 3 when
			// it holds three members.
			if ((((ICompositeProperty)this).WrappedInstance as PageReportModel.StaticMemberCollection).Count <= index)
				return;
			(((ICompositeProperty)this).WrappedInstance as PageReportModel.StaticMemberCollection)[index] =
				(PageReportModel.StaticMember)this[index];
		}
	}

	internal sealed class DesignStaticMember : CompositeProperty
	{
		public DesignStaticMember(DesignStaticMemberCollection memberCollection,
			PageReportModel.StaticMember instance)
			: base(instance, "StaticMember", memberCollection)
		{
			// Registers Label as a shadow property by name, so this string must match the Label
			// property below.
			AddReflectedShadowProperty("Label");
		}

		/// <summary>
		/// Unwraps to the model member, which the commit methods use to copy wrappers back into the
		/// model collection.
		/// </summary>
		public static explicit operator PageReportModel.StaticMember(DesignStaticMember designStaticMember)
		{
			return ((ICompositeProperty)designStaticMember).WrappedInstance as PageReportModel.StaticMember;
		}

		private PageReportModel.StaticMember WrappedInstance => (PageReportModel.StaticMember)base.WrappedInstance;

		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		public ExpressionInfo Label
		{
			get => WrappedInstance.Label;
			// Writes straight to the model member, without opening an update scope or raising a
			// change here.
			set => WrappedInstance.Label = value;
		}
	}
}

/*
 * Immutable record of what one reader ordinal resolves to: its kind, the field name as requested,
 * and the column and relations needed to reach the value. Which members are set depends on the
 * kind. FieldOnly uses Column. RelationOnly uses Relation, which there holds a child relation of
 * the reader's table. FieldWithSingleRelation uses Column and Relation as a parent relation.
 * FieldWithNestedRelations uses Column and RelationPath.
 */
using GrapeCity.BI.Data.DataProviders.DataSet;
using System;
using System.Data;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// 順序値に対応付けられたフィールドの情報を表します.
	/// </summary>
	internal struct OrdinalMapEntry2
	{
		private readonly OrdinalMapKind mapKind;
		private readonly DataColumn column;
		private readonly DataRelation[] parentRelations;
		private readonly DataRelation parentRelation;
		private readonly String identifier;

		/// <summary>
		/// 初期化.
		/// </summary>
		public OrdinalMapEntry2(OrdinalMapKind mapKind, DataColumn column, DataRelation[] parentRelations, DataRelation parentRelation, String identifier)
		{
			this.mapKind = mapKind;
			this.column = column;
			this.parentRelations = parentRelations;
			this.parentRelation = parentRelation;
			this.identifier = identifier;
		}

		/// <summary>
		/// 対応付けの種類.
		/// </summary>
		public OrdinalMapKind Kind
		{
			get
			{
				return this.mapKind;
			}
		}

		/// <summary>
		/// 親のリレーション.
		/// </summary>
		public DataRelation Relation
		{
			get
			{
				return this.parentRelation;
			}
		}

		/// <summary>
		/// カラム.
		/// </summary>
		public DataColumn Column
		{
			get
			{
				return this.column;
			}
		}

		/// <summary>
		/// 親のリレーション配列.
		/// </summary>
		public DataRelation[] RelationPath
		{
			get
			{
				// The array may end in null slots, which stop the parent-row walk.
				return this.parentRelations;
			}
		}

		/// <summary>
		/// フィールド名.
		/// </summary>
		public String FieldName
		{
			get
			{
				return this.identifier;
			}
		}
	}
}

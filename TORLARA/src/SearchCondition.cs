namespace TORLARA
{
	/// <summary>
	/// 検索条件一時クラス
	/// </summary>
	public class SearchCondition
	{
		/// <summary>
		/// 支払年月
		/// </summary>
		public string SearchSeikyu;

		/// <summary>
		/// 制度区分
		/// </summary>
		public string SearchSeidoKbn;

		/// <summary>
		/// 分べん区分
		/// </summary>
		public string SearchBunbenKbn;

		/// <summary>
		/// 保険番号FROM
		/// </summary>
		public string SearchHokenNoFrom;

		/// <summary>
		/// 保険番号TO
		/// </summary>
		public string SearchHokenNoTo;

		/// <summary>
		/// 提出先コード
		/// </summary>
		public string SearchTeisyutusakiCd;
	}
}

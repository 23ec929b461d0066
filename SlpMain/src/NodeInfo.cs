namespace SlpMain
{
	/// <summary>
	/// メニューノードクラス。
	/// </summary>
	public class NodeInfo
	{
		/// <summary>
		/// ノード種別を表す列挙型。
		/// </summary>
		public enum NodeType
		{
			/// <summary>メニューグループ。</summary>
			Group,
			/// <summary>アイテム。</summary>
			Item,
			/// <summary>未設定(既存メニューコード)。</summary>
			None
		};

		NodeType type;	// ノード種別
		string name;	// ノード名(機能名)
        bool expand;    // ノードの展開状態
        string function; // 機能
        int imageIndex; // 画像のインデックス

		/// <summary>
		/// [コンストラクタ]
		/// </summary>
		public NodeInfo()
		{
			// A new node starts as None, with empty name and function, so callers that read Name
			// or Function never get null unless they set it.
			this.type  = NodeType.None;
			this.name  = string.Empty;
			// Nodes start expanded; set Expand to false to show a group collapsed.
			this.expand = true; // 初期状態は展開
            this.function = string.Empty;
		}

		/// <summary>
		/// ノード種別プロパティ。
		/// </summary>
		public NodeType Type
		{
			get{return this.type;}
			set{this.type = value;}
		}

		/// <summary>
		/// ノード名プロパティ。
		/// </summary>
		public string Name
		{
			get{return this.name;}
			set{this.name = value;}
		}

        /// <summary>
        /// ノードの展開状態プロパティ。
        /// </summary>
        public bool Expand
        {
            get { return this.expand; }
            set { this.expand = value; }
        }

        /// <summary>
        /// Function is internal, so only code in this assembly can read or set it.
        /// </summary>
        internal string Function
        {
            get { return this.function; }
            set { this.function = value; }
        }
        
        /// <summary>
        /// イメージリストのインデックスプロパティ。
        /// </summary>
        public int ImageIndex
        {
            // ImageIndex defaults to zero, the first image, until a caller sets it.
            get { return this.imageIndex; }
            set { this.imageIndex = value; }
        }

    }
}

// Written for the build: the shared button of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
using System.Drawing;

namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's push button: a System.Windows.Forms.Button that also carries a button type,
	/// a background image, a base colour and an image size.
	/// </summary>
	public class ButtonEx : System.Windows.Forms.Button
	{
		/// <summary>
		/// Look of a button as the designer files name it; callers combine them with |. The type
		/// only tags the button and nothing reads it back, so the members are plain numbers.
		/// </summary>
		public enum ButtonTypes
		{
			Normal = 0,
			AA_CLOSE = 1,
			AA_CONFIRM = 2,
			AA_DATA_FLOW = 3,
			AA_DUMP = 4,
			AA_EXPAND = 5,
			AA_PICTURE_S = 6,
			AA_TABLE = 7,
			AA_UNDO = 8,
			APPLY = 9,
			AffectSpelling = 10,
			AutoSize = 11,
			Button203 = 12,
			Button204 = 13,
			Button250 = 14,
			Button251 = 15,
			Button252 = 16,
			Button90 = 17,
			ButtonType_128 = 18,
			ButtonType_16 = 19,
			ButtonType_3 = 20,
			ButtonType_32 = 21,
			CANCEL = 22,
			CONFIG = 23,
			Cancel = 24,
			CancelEx = 25,
			Cat = 26,
			Clear = 27,
			ClearAll = 28,
			Close = 29,
			DATA = 30,
			Del = 31,
			Delete = 32,
			DeleteAllCommsError = 33,
			DeleteAllOpError = 34,
			DeleteButton = 35,
			DeleteCommsError = 36,
			DeleteOperatorError = 37,
			DesignButton = 38,
			Dump = 39,
			Edit = 40,
			Exit = 41,
			ExitButton = 42,
			Export = 43,
			Focus = 44,
			FolderEx = 45,
			FontImage = 46,
			FontResource = 47,
			IF_TEXT = 48,
			IS_RECT = 49,
			InfoEx = 50,
			InformationButton = 51,
			Insert = 52,
			Left = 53,
			Load = 54,
			MOVE = 55,
			Modify = 56,
			ModifyButton = 57,
			MouseDown = 58,
			MouseMove = 59,
			Next = 60,
			OK = 61,
			OKEx = 62,
			Ok = 63,
			Previous = 64,
			Print = 65,
			ProcessStop = 66,
			Refresh = 67,
			Reset = 68,
			RestoreConfigEx = 69,
			Right = 70,
			Save = 71,
			SaveAs = 72,
			SaveNew = 73,
			Select = 74,
			SelectAll = 75,
			Send = 76,
			SentRefresh = 77,
			Standard = 78,
			SystemButton = 79,
			TEST = 80,
			TextFilter = 81,
			ToolBarButton = 82,
			Type0F = 83,
			Type34 = 84,
			Type62 = 85,
			Type6D = 86,
			Type75 = 87,
			TypeB4 = 88,
			TypeC5 = 89,
			TypeC6 = 90,
			TypeCE = 91,
			TypeF9 = 92,
			Up = 93,
			UseImage = 94,
			delete = 95,
			edit = 96,
			exportTo = 97,
			main = 98,
		}

		private ButtonTypes buttonType = ButtonTypes.Normal;
		private Size imageSize = Size.Empty;

		/// <summary>
		/// Look of the button.
		/// </summary>
		public ButtonTypes ButtonType
		{
			get { return buttonType; }
			set { buttonType = value; }
		}

		/// <summary>
		/// Image drawn behind the text; null for none.
		/// </summary>
		public Image BackImage
		{
			get { return BackgroundImage; }
			set { BackgroundImage = value; }
		}

		/// <summary>
		/// Face colour of the button; callers set it to mark the button that is chosen.
		/// </summary>
		public Color BaseColor
		{
			get { return BackColor; }
			set
			{
				// The visual style would paint over the colour.
				UseVisualStyleBackColor = false;
				BackColor = value;
			}
		}

		/// <summary>
		/// Size of the button's image as the designer gives it.
		/// </summary>
		public Size ImageSize
		{
			get { return imageSize; }
			set { imageSize = value; }
		}
	}
}

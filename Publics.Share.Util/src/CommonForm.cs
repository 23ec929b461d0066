using System.Windows.Forms;

namespace Publics.Share.Util
{
    /// <summary>
    /// 各画面の共通フォーム(画面はこのフォームを継承します)。
    /// </summary>
    public class CommonForm : Form
    {
    }
}

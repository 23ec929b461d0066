using System.Windows.Forms;

namespace TORLARA.My
{
    /// <summary>
    /// 画面の既定のインスタンス(My.Forms): 画面ごとに1つ、初めて使うとき(破棄された後も)作ります。
    /// </summary>
    internal static class MyProject
    {
        internal static class Forms
        {
            private static frmMenu m_frmMenu;
            private static frmSearchData m_frmSearchData;
            private static frmEditData m_frmEditData;
            private static frmMakeFile m_frmMakeFile;
            private static frmMedicalInfo m_frmMedicalInfo;

            internal static frmMenu frmMenu => Instance(ref m_frmMenu);
            internal static frmSearchData frmSearchData => Instance(ref m_frmSearchData);
            internal static frmEditData frmEditData => Instance(ref m_frmEditData);
            internal static frmMakeFile frmMakeFile => Instance(ref m_frmMakeFile);
            internal static frmMedicalInfo frmMedicalInfo => Instance(ref m_frmMedicalInfo);

            private static T Instance<T>(ref T form) where T : Form, new()
            {
                if (form == null || form.IsDisposed)
                {
                    form = new T();
                }
                return form;
            }
        }
    }
}

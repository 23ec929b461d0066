/*
 * Exposes the form's controls as properties. Setters keep event handlers attached to whichever
 * control instance is currently assigned. For the four buttons, the two era combo boxes, the
 * delivery and medical-scheme combo boxes, the name box and the amount box, the setter does three
 * things in order. It detaches the form's handler from the previous control, stores the new one,
 * then attaches the handler to it. Replacing a control therefore moves the subscription instead of
 * leaving it on the old instance or doubling it. Every other property is a plain get/set over its
 * backing field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Publics.Share.Util;

namespace TORLARA
{
    public partial class frmEditData : CommonForm
    {
        /// <summary>
        /// Assigning null detaches btnBack_Click from the previous button and attaches nothing, so
        /// the getter returns null and no click reaches the handler until a new button is assigned.
        /// </summary>
        internal virtual Button btnBack
        {
            get { return _btnBack; }
            // MethodImplOptions.Synchronized on an instance member locks the form instance for the
            // whole setter, so two threads assigning controls on the same form run one after the
            // other. The getter takes no lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Delegate removal matches by target object and method, not by delegate instance.
                // The freshly built handler therefore still removes a subscription made by an
                // earlier call of this setter.
                EventHandler handler = btnBack_Click;
                // The null check skips unsubscribing when no button was assigned yet; the first
                // assignment would otherwise dereference a null field.
                if (_btnBack != null)
                    _btnBack.Click -= handler;
                // Detach, store, attach: if the same button is assigned twice, the handler is
                // removed and added back, so it stays subscribed exactly once rather than running
                // twice per click.
                _btnBack = value;
                if (_btnBack != null)
                    _btnBack.Click += handler;
            }
        }

        /// <summary>
        /// Same detach-store-attach pattern as btnBack, wiring btnUpdate_Click to the Click event
        /// of whichever button is currently stored.
        /// </summary>
        internal virtual Button btnUpdate
        {
            get { return _btnUpdate; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Built before the field changes so the same method is used both to unsubscribe
                // the old button and to subscribe the new one.
                EventHandler handler = btnUpdate_Click;
                if (_btnUpdate != null)
                    _btnUpdate.Click -= handler;
                _btnUpdate = value;
                if (_btnUpdate != null)
                    _btnUpdate.Click += handler;
            }
        }

        /// <summary>
        /// Plain property with no event wiring, so replacing the label needs no cleanup; the setter
        /// still takes the instance lock like every other setter here.
        /// </summary>
        internal virtual Label lblKikan1
        {
            get { return _lblKikan1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKikan1 = value; }
        }

        internal virtual Label lblHokenSeikyuTensu
        {
            get { return _lblHokenSeikyuTensu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblHokenSeikyuTensu = value; }
        }

        internal virtual Label lblFukusiSeikyuTensu
        {
            get { return _lblFukusiSeikyuTensu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblFukusiSeikyuTensu = value; }
        }

        internal virtual Label lblFukusiIryoSeikyuGaku
        {
            get { return _lblFukusiIryoSeikyuGaku; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblFukusiIryoSeikyuGaku = value; }
        }

        internal virtual Label lblSyokujiKaisusu
        {
            get { return _lblSyokujiKaisusu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSyokujiKaisusu = value; }
        }

        internal virtual Label lblSyokujiFutanGaku
        {
            get { return _lblSyokujiFutanGaku; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSyokujiFutanGaku = value; }
        }

        internal virtual GroupBox gpbSeikyuNaiyo
        {
            get { return _gpbSeikyuNaiyo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _gpbSeikyuNaiyo = value; }
        }

        internal virtual GroupBox gpbBiko
        {
            get { return _gpbBiko; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _gpbBiko = value; }
        }

        /// <summary>
        /// Click is rewired to btnDelete_Click on each assignment; a null value leaves the delete
        /// handler attached to no button.
        /// </summary>
        internal virtual Button btnDelete
        {
            get { return _btnDelete; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // As with the other buttons, removal succeeds only because this delegate names the
                // same instance method that was added earlier.
                EventHandler handler = btnDelete_Click;
                if (_btnDelete != null)
                    _btnDelete.Click -= handler;
                _btnDelete = value;
                if (_btnDelete != null)
                    _btnDelete.Click += handler;
            }
        }

        /// <summary>
        /// lblSeikyuTuki1 and the other labels from here on are stored as given; no handler depends
        /// on which label instance is held.
        /// </summary>
        internal virtual Label lblSeikyuTuki1
        {
            get { return _lblSeikyuTuki1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeikyuTuki1 = value; }
        }

        internal virtual Label lblSeikyuNenGetu
        {
            get { return _lblSeikyuNenGetu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeikyuNenGetu = value; }
        }

        internal virtual Label lblKikanName
        {
            get { return _lblKikanName; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKikanName = value; }
        }

        internal virtual Label lblKohi1SeikyuTensu
        {
            get { return _lblKohi1SeikyuTensu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKohi1SeikyuTensu = value; }
        }

        internal virtual Label lblKohi2SeikyuTensu
        {
            get { return _lblKohi2SeikyuTensu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKohi2SeikyuTensu = value; }
        }

        internal virtual Label lblFukusiSyokujiFutanGaku
        {
            get { return _lblFukusiSyokujiFutanGaku; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblFukusiSyokujiFutanGaku = value; }
        }

        internal virtual Label lblFukusiSyokujiKaisu
        {
            get { return _lblFukusiSyokujiKaisu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblFukusiSyokujiKaisu = value; }
        }

        /// <summary>
        /// The group box is held without event wiring; any controls inside it are reached through
        /// their own properties, not through this one.
        /// </summary>
        internal virtual GroupBox gpbMessage
        {
            get { return _gpbMessage; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _gpbMessage = value; }
        }

        internal virtual Label lblKikanCD
        {
            get { return _lblKikanCD; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKikanCD = value; }
        }

        internal virtual Label lblKabetu
        {
            get { return _lblKabetu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKabetu = value; }
        }

        internal virtual Label lblKabetu1
        {
            get { return _lblKabetu1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKabetu1 = value; }
        }

        /// <summary>
        /// btnClear_Click follows the button instance assigned here, using the same order of steps
        /// as btnBack.
        /// </summary>
        internal virtual Button btnClear
        {
            get { return _btnClear; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = btnClear_Click;
                if (_btnClear != null)
                    _btnClear.Click -= handler;
                // Storing between the two null checks means the second check tests the new value,
                // so assigning null ends with no subscription.
                _btnClear = value;
                if (_btnClear != null)
                    _btnClear.Click += handler;
            }
        }

        /// <summary>
        /// rtbMessage is a plain property; reassigning it does not copy text or formatting from the
        /// previous box.
        /// </summary>
        internal virtual RichTextBox rtbMessage
        {
            get { return _rtbMessage; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _rtbMessage = value; }
        }

        internal virtual Label lblKohi2KanjyaFutanGaku
        {
            get { return _lblKohi2KanjyaFutanGaku; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKohi2KanjyaFutanGaku = value; }
        }

        internal virtual Label lblKohi1KanjyaFutanGaku
        {
            get { return _lblKohi1KanjyaFutanGaku; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblKohi1KanjyaFutanGaku = value; }
        }

        internal virtual Label lblSeikyuTuki
        {
            get { return _lblSeikyuTuki; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeikyuTuki = value; }
        }

        internal virtual Label lblSeikyuGengo
        {
            get { return _lblSeikyuGengo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeikyuGengo = value; }
        }

        internal virtual Label lblSeikyuNen
        {
            get { return _lblSeikyuNen; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeikyuNen = value; }
        }

        internal virtual Label lblSeikyuNen1
        {
            get { return _lblSeikyuNen1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeikyuNen1 = value; }
        }

        /// <summary>
        /// UserStatusBar1 is stored as given, with no event subscribed by this setter.
        /// </summary>
        internal virtual UserStatusBar UserStatusBar1
        {
            get { return _UserStatusBar1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _UserStatusBar1 = value; }
        }

        /// <summary>
        /// txtHokenBango has no handler wired here, unlike txtBunbenRyou, so text changes in it
        /// raise nothing in this class.
        /// </summary>
        internal virtual TextBox txtHokenBango
        {
            get { return _txtHokenBango; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _txtHokenBango = value; }
        }

        internal virtual Label lblJyukyuBango
        {
            get { return _lblJyukyuBango; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblJyukyuBango = value; }
        }

        internal virtual Label lblHiHokensyaBango
        {
            get { return _lblHiHokensyaBango; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblHiHokensyaBango = value; }
        }

        internal virtual Label lblHiHokensyaKigo
        {
            get { return _lblHiHokensyaKigo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblHiHokensyaKigo = value; }
        }

        internal virtual Label lblSeinenGappi
        {
            get { return _lblSeinenGappi; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblSeinenGappi = value; }
        }

        /// <summary>
        /// Subscribes to BackColorChanged rather than a selection event, so
        /// cmbSeinenGengo_BackColorChanged runs when the combo box's background color changes, not
        /// when the user picks an entry.
        /// </summary>
        internal virtual ComboBox cmbSeinenGengo
        {
            get { return _cmbSeinenGengo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The handler is re-created each call; removal below still matches the earlier
                // subscription because both refer to the same method on this form.
                EventHandler handler = cmbSeinenGengo_BackColorChanged;
                if (_cmbSeinenGengo != null)
                    _cmbSeinenGengo.BackColorChanged -= handler;
                _cmbSeinenGengo = value;
                if (_cmbSeinenGengo != null)
                    _cmbSeinenGengo.BackColorChanged += handler;
            }
        }

        /// <summary>
        /// txtNinpuSimei is a frmEditData.ImeTextBox with two events. The setter moves both
        /// handlers together, so composition and end-of-composition notifications always come from
        /// the same text box.
        /// </summary>
        internal virtual frmEditData.ImeTextBox txtNinpuSimei
        {
            get { return _txtNinpuSimei; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Each handler is wrapped in the event's own nested delegate type,
                // onImeCompositionEventHandler and OnImeEndCompositionEventHandler, since those
                // are the types the two events declare.
                var compositionHandler = new frmEditData.ImeTextBox.onImeCompositionEventHandler(ImeTexBox_onImeComposition);
                var endCompositionHandler = new frmEditData.ImeTextBox.OnImeEndCompositionEventHandler(ImeTextBox_onImeEndComposition);
                // One null check guards both removals, so an unassigned box is never dereferenced
                // and both events are always detached as a pair.
                if (_txtNinpuSimei != null)
                {
                    _txtNinpuSimei.onImeComposition -= compositionHandler;
                    _txtNinpuSimei.OnImeEndComposition -= endCompositionHandler;
                }
                _txtNinpuSimei = value;
                // Both subscriptions are added only for a non-null box; assigning null leaves
                // neither ImeTexBox_onImeComposition nor ImeTextBox_onImeEndComposition attached
                // anywhere.
                if (_txtNinpuSimei != null)
                {
                    _txtNinpuSimei.onImeComposition += compositionHandler;
                    _txtNinpuSimei.OnImeEndComposition += endCompositionHandler;
                }
            }
        }

        /// <summary>
        /// cmbFamilyKbn carries no handler, so changing its selection triggers nothing in this
        /// class.
        /// </summary>
        internal virtual ComboBox cmbFamilyKbn
        {
            get { return _cmbFamilyKbn; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _cmbFamilyKbn = value; }
        }

        internal virtual TextBox txtHiHokensyaKigo
        {
            get { return _txtHiHokensyaKigo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _txtHiHokensyaKigo = value; }
        }

        internal virtual Label lblWariaiKubun
        {
            get { return _lblWariaiKubun; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblWariaiKubun = value; }
        }

        internal virtual TextBox txtHiHokensyaBango
        {
            get { return _txtHiHokensyaBango; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _txtHiHokensyaBango = value; }
        }

        internal virtual Label lblJyukyusyaSimei
        {
            get { return _lblJyukyusyaSimei; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _lblJyukyusyaSimei = value; }
        }

        internal virtual GroupBox gpbJyukyusyaJyoho
        {
            get { return _gpbJyukyusyaJyoho; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _gpbJyukyusyaJyoho = value; }
        }

        internal virtual GroupBox gpbSyusanJyoho
        {
            get { return _gpbSyusanJyoho; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _gpbSyusanJyoho = value; }
        }

        internal virtual Label Label1
        {
            get { return _Label1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label1 = value; }
        }

        internal virtual Label Label2
        {
            get { return _Label2; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label2 = value; }
        }

        internal virtual ComboBox cmbSizanUm
        {
            get { return _cmbSizanUm; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _cmbSizanUm = value; }
        }

        /// <summary>
        /// Mirrors cmbSeinenGengo: cmbShusanGengo_BackColorChanged follows BackColorChanged on
        /// whichever combo box is assigned.
        /// </summary>
        internal virtual ComboBox cmbShusanGengo
        {
            get { return _cmbShusanGengo; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Removing before reassignment keeps a discarded combo box from still calling into
                // this form when its color changes.
                EventHandler handler = cmbShusanGengo_BackColorChanged;
                if (_cmbShusanGengo != null)
                    _cmbShusanGengo.BackColorChanged -= handler;
                _cmbShusanGengo = value;
                if (_cmbShusanGengo != null)
                    _cmbShusanGengo.BackColorChanged += handler;
            }
        }

        internal virtual Label Label5
        {
            get { return _Label5; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label5 = value; }
        }

        internal virtual Label Label7
        {
            get { return _Label7; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label7 = value; }
        }

        internal virtual Label Label8
        {
            get { return _Label8; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label8 = value; }
        }

        internal virtual Label Label9
        {
            get { return _Label9; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label9 = value; }
        }

        /// <summary>
        /// txtBiko is a plain text box property with no subscription.
        /// </summary>
        internal virtual TextBox txtBiko
        {
            get { return _txtBiko; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _txtBiko = value; }
        }

        /// <summary>
        /// cmbShussanVol is stored without wiring, unlike cmbBunbenKbn two properties below.
        /// </summary>
        internal virtual ComboBox cmbShussanVol
        {
            get { return _cmbShussanVol; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _cmbShussanVol = value; }
        }

        /// <summary>
        /// SelectionChangeCommitted is raised when the user commits a choice, not when code sets
        /// SelectedIndex, so cmbBunbenKbn_SelectionChangeCommitted does not run for programmatic
        /// selection changes.
        /// </summary>
        internal virtual ComboBox cmbBunbenKbn
        {
            get { return _cmbBunbenKbn; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // Same unsubscribe-then-subscribe sequence as the buttons, applied to
                // SelectionChangeCommitted.
                EventHandler handler = cmbBunbenKbn_SelectionChangeCommitted;
                if (_cmbBunbenKbn != null)
                    _cmbBunbenKbn.SelectionChangeCommitted -= handler;
                _cmbBunbenKbn = value;
                if (_cmbBunbenKbn != null)
                    _cmbBunbenKbn.SelectionChangeCommitted += handler;
            }
        }

        internal virtual Label Label10
        {
            get { return _Label10; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label10 = value; }
        }

        internal virtual Label Label11
        {
            get { return _Label11; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label11 = value; }
        }

        /// <summary>
        /// SelectedIndexChanged, unlike the SelectionChangeCommitted used for cmbBunbenKbn, is
        /// raised for programmatic index changes too. Setting SelectedIndex from code therefore
        /// also runs cmbSankaIryoSeido_SelectedIndexChanged.
        /// </summary>
        internal virtual ComboBox cmbSankaIryoSeido
        {
            get { return _cmbSankaIryoSeido; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The handler is detached from the old combo box first so a replaced control
                // cannot keep raising SelectedIndexChanged into this form.
                EventHandler handler = cmbSankaIryoSeido_SelectedIndexChanged;
                if (_cmbSankaIryoSeido != null)
                    _cmbSankaIryoSeido.SelectedIndexChanged -= handler;
                _cmbSankaIryoSeido = value;
                if (_cmbSankaIryoSeido != null)
                    _cmbSankaIryoSeido.SelectedIndexChanged += handler;
            }
        }

        internal virtual Label Label12
        {
            get { return _Label12; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label12 = value; }
        }

        /// <summary>
        /// cmbSeidoKbn is held without a handler, so code elsewhere can change its selection
        /// without triggering anything here.
        /// </summary>
        internal virtual ComboBox cmbSeidoKbn
        {
            get { return _cmbSeidoKbn; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _cmbSeidoKbn = value; }
        }

        /// <summary>
        /// txtZaitaiShu is a UserTextBox_NumOnly stored as given; this setter wires no event on it.
        /// </summary>
        internal virtual UserTextBox_NumOnly txtZaitaiShu
        {
            get { return _txtZaitaiShu; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _txtZaitaiShu = value; }
        }

        /// <summary>
        /// txtBunbenRyou_TextChanged1 is attached to TextChanged, which fires for every text change
        /// whether typed or set from code.
        /// </summary>
        internal virtual UserTextBox_NumOnly_ForZero txtBunbenRyou
        {
            get { return _txtBunbenRyou; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // The handler is the same method on every call, so removal below matches what an
                // earlier assignment added.
                EventHandler handler = txtBunbenRyou_TextChanged1;
                // Casting to object makes the null test a plain reference comparison, so no ==
                // operator that UserTextBox_NumOnly_ForZero might define is involved.
                if ((object)_txtBunbenRyou != null)
                    ((Control)_txtBunbenRyou).TextChanged -= handler;
                // As in the other wired setters, the field changes only after the old control is
                // detached, so the later check sees the new value.
                _txtBunbenRyou = value;
                // TextChanged is reached through a cast to Control, so the subscription goes to
                // the TextChanged event that Control declares.
                if ((object)_txtBunbenRyou != null)
                    ((Control)_txtBunbenRyou).TextChanged += handler;
            }
        }
    }
}

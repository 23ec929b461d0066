namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The tile's designer half: its fields and layout, an icon box beside the data source's name,
    /// both passing their mouse and focus events on to the tile.
    /// </summary>
    internal partial class DataSourceTile
    {
        private readonly ControlFactory _ui;
        private readonly DataSourceButtonViewModel _viewModel;
        private PictureBox _iconBox;
        private Label _titleLabel;

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            _titleLabel = ControlFactory.Label(_viewModel.DataSource.Name, label =>
            {
                label.Name = "_titleLabel";
                label.Dock = DockStyle.Fill;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.TabIndex = 4;
                label.MouseHover += _iconBox_MouseHover;
                label.MouseEnter += _iconBox_MouseEnter;
                label.MouseLeave += _iconBox_MouseLeave;
                label.GotFocus += _iconBox_GotFocus;
                label.Click += _iconBox_Click;
                label.DoubleClick += _iconBox_DoubleClick;
            });
            _iconBox = new PictureBox
            {
                Margin = new Padding(4, 3, 4, 3),
                Name = "_iconBox",
                SizeMode = PictureBoxSizeMode.CenterImage,
                TabIndex = 3,
                TabStop = false,
                Dock = DockStyle.Fill,
                Image = _viewModel.Image,
            };
            _iconBox.MouseHover += _iconBox_MouseHover;
            _iconBox.MouseEnter += _iconBox_MouseEnter;
            _iconBox.MouseLeave += _iconBox_MouseLeave;
            _iconBox.GotFocus += _iconBox_GotFocus;
            _iconBox.Click += _iconBox_Click;
            _iconBox.DoubleClick += _iconBox_DoubleClick;

            var panel = new TableLayoutPanel
            {
                Padding = Padding.Empty,
                Dock = DockStyle.Fill,
                BackColor = Color.Transparent,
            };
            panel.ColumnStyles.Add(ControlFactory.Column(34));
            panel.ColumnStyles.Add(ControlFactory.ColumnPercent(100));
            panel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            panel.Controls.Add(_iconBox, 0, 0);
            panel.Controls.Add(_titleLabel, 1, 0);
            Controls.Add(panel);
            Name = "DataSourceTile";
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);
            ResumeLayout(true);
        }
    }
}

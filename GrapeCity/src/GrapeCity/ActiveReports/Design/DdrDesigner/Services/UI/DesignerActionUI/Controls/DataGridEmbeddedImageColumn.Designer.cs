using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class DataGridEmbeddedImageColumn : DataGridViewColumn
    {
        private readonly IServiceProvider _serviceProvider;

        #region Events

        public override DataGridViewCell CellTemplate
        {
            get => base.CellTemplate;
            set
            {
                if (value != null && !value.GetType().IsAssignableFrom(typeof(ImageCell)))
                {
                    throw new InvalidCastException("Must be a ComboboxCell");
                }

                base.CellTemplate = value;
            }
        }

        public event EventHandler<EmbeddedImageFileArgs> ImageFileChanged;

        #endregion

        public DataGridEmbeddedImageColumn(IServiceProvider serviceProvider) : base(new ImageCell())
        {
            this._serviceProvider = serviceProvider;
        }

        public class ImageCell : DataGridViewTextBoxCell
        {
            private Drawing.ITextMetricsProvider _metricsProvider;
            private Drawing.Core.IFontsFactory _fontsFactory;

            #region Public

            public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
            {
                base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
                var ctl = (EmbeddedImagePictureBox)DataGridView.EditingControl;
                var column = (DataGridEmbeddedImageColumn)OwningColumn;
                if (_metricsProvider == null)
                {
                    _metricsProvider = column._serviceProvider.GetService(typeof(Drawing.ITextMetricsProvider)) as Drawing.ITextMetricsProvider
                        ?? Drawing.Core.TextMetricsProvider.Default;
                }
                if (_fontsFactory == null)
                {
                    _fontsFactory = column._serviceProvider.GetService(typeof(Drawing.Core.IFontsFactory)) as Drawing.Core.IFontsFactory
                        ?? FontsFactoryProvider.Instance;
                }
                ctl.Init(column._serviceProvider, _metricsProvider, (_, data) =>
                {
                    column.ImageFileChanged?.Invoke(_, data);
                });
                ctl.EditingControlFormattedValue = (string)GetValue(rowIndex) ?? (string)DefaultNewRowValue;
            }

            public override Type EditType => typeof(EmbeddedImagePictureBox);
            public override Type ValueType => typeof(string);
            public override object DefaultNewRowValue => null;

            #endregion

            #region Protected

            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
                DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
            {

                if (value is string valueString)
                {
                    if (!string.IsNullOrEmpty(valueString))
                    {
                        using var ms = new System.IO.MemoryStream(Convert.FromBase64String(valueString));
                        var imageRow = OwningRow.DataBoundItem as Designers.DesignEmbeddedImage;
                        var mimeType = imageRow != null
                            ? imageRow.MIMEType
                            : null;
                        using var image = Designers.DesignImage.FromStream(ms, mimeType, _fontsFactory ?? FontsFactoryProvider.Instance);
                        image.Draw(graphics, _metricsProvider, cellBounds.FromPxToTwips(graphics.DpiX, graphics.DpiY), System.Drawing.RectangleF.Empty);
                        return;
                    }
                }
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
            #endregion
        }
    }
}

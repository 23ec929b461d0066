/*
 * Wraps one report EmbeddedImage as an editable row for the binding list kept by
 * DesignEmbeddedImageCollection. Each property setter changes the wrapped image inside a
 * ComponentUpdate scope built from the owner's report and descriptor, then asks the owner to raise
 * ItemChanged for this row. BeginEdit saves the three values, EndEdit drops the row if any value
 * is still empty, and CancelEdit either removes the row or puts the saved values back. The
 * explicit cast returns the wrapped image so the owner can store it in the report collection.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.ComponentModel;
    using ComponentUpdate = Tools.ComponentUpdate;
    using PageReportModel;

    internal sealed class DesignEmbeddedImage : IEditableObject
    {
        private EmbeddedImage _realEmbeddedImage;
        private IWin32Window _parent;
        private bool isNew;
        private bool _isReadonly;
        private readonly DesignEmbeddedImageCollection owner;
        public const string NameProperty = "Name";
        public const string ImageDataProperty = "ImageData";
        public const string MIMETypeProperty = "MIMEType";

        /// <summary>
        /// Starts with a blank EmbeddedImage; the full constructor chains here and replaces it only
        /// when an existing image is passed.
        /// </summary>
        public DesignEmbeddedImage()
        {
            _realEmbeddedImage = new EmbeddedImage();
        }

        /// <summary>
        /// Passes no parent window, no image and not readonly, so the row wraps a fresh blank image
        /// and counts as new.
        /// </summary>
        public DesignEmbeddedImage(DesignEmbeddedImageCollection owner)
            : this((IWin32Window)null, owner, null, false)
        {
        }

        public DesignEmbeddedImage(IWin32Window parent, DesignEmbeddedImageCollection owner, EmbeddedImage embeddedImage, bool isReadonly)
            : this()
        {
            _parent = parent;
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
            _isReadonly = isReadonly;

            // isNew decides what CancelEdit does: a new row is removed, while an existing row gets
            // its saved values back.
            if (embeddedImage != null)
            {
                isNew = false;
                _realEmbeddedImage = embeddedImage;
            }
            else
            {
                isNew = true;
            }
        }

        public bool IsNew { get { return isNew; } }
        public bool IsReadonly { get { return _isReadonly; } }
        public static string NameColumnHeaderText { get { return GrapeCity.ActiveReports.Design.Resources.SmartPanels.Report.EmbbeddedImageNameColumnHeaderText; } }
        public static string ImageDataColumnHeaderText { get { return GrapeCity.ActiveReports.Design.Resources.SmartPanels.Report.EmbeddedImageImageDataColumnHeaderText; } }
        public static string MIMETypeColumnHeaderText { get { return GrapeCity.ActiveReports.Design.Resources.SmartPanels.Report.EmbeddedImageMIMETypeColumnHeaderText; } }

        public string Name
        {
            get
            {
                return _realEmbeddedImage.Name;
            }
            set
            {
                // An unchanged value skips both the update scope and the change notification.
                if (_realEmbeddedImage.Name != value)
                {
                    using (new ComponentUpdate.ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        // The report collection is checked before the rename; for example,
                        // renaming "logo" to "banner" while another image is named "banner" shows
                        // the error and keeps "logo". The early return still disposes the update
                        // scope but skips RaiseItemChanged.
                        if (owner._realCollection.Any(image => image.Name == value))
                        {
                            System.Windows.Forms.MessageBox.Show(_parent, string.Format(GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorDublicateImageName, value), 
                                GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorString, 
                                System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        _realEmbeddedImage.Name = value;
                    }
                    // The owner finds this row's index and raises ItemChanged there, so a bound
                    // grid redraws only this row.
                    RaiseItemChanged();
                }
            }
        }

        public string ImageData
        {
            get
            {
                return _realEmbeddedImage.ImageData;
            }
            set
            {
                if (_realEmbeddedImage.ImageData != value)
                {
                    using (new ComponentUpdate.ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realEmbeddedImage.ImageData = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        public string MIMEType
        {
            get
            {
                return _realEmbeddedImage.MIMEType;
            }
            set
            {
                if (_realEmbeddedImage.MIMEType != value)
                {
                    using (new ComponentUpdate.ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                    {
                        _realEmbeddedImage.MIMEType = value;
                    }
                    RaiseItemChanged();
                }
            }
        }

        private void RaiseItemChanged()
        {
            if (owner != null)
            {
                owner.NotifyListItemChanged(this);
            }
        }

        /// <summary>
        /// Returns the wrapped instance itself, so edits made through the wrapper act on the object
        /// the owner adds to the report collection.
        /// </summary>
        public static explicit operator EmbeddedImage(DesignEmbeddedImage designEmbeddedImage)
        {
            return designEmbeddedImage._realEmbeddedImage;
        }

        private bool editing;
        private string oldName;
        private string oldImageData;
        private string oldMIMEType;

        /// <summary>
        /// Clearing isNew means a later CancelEdit restores values instead of removing the row. A
        /// row with an empty Name, ImageData or MIMEType is removed here, and the owner's OnRemove
        /// also drops it from the report collection.
        /// </summary>
        public void EndEdit()
        {
            isNew = false;
            editing = false;
            if (IsRealEmbeddedImageEmpty(_realEmbeddedImage))
            {
                owner.Remove(this);
            }
        }

        public void CancelEdit()
        {
            editing = false;
            if (isNew)
            {
                owner.Remove(this);
            }
            else
            {
                // If any saved value is empty, the row is removed instead of restored. The restore
                // writes to the wrapped image directly, so it skips the duplicate-name check, the
                // update scope and ItemChanged.
                if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(oldImageData) || string.IsNullOrEmpty(oldMIMEType))
                {
                    owner.Remove(this);
                }
                else
                {
                    _realEmbeddedImage.Name = oldName;
                    _realEmbeddedImage.ImageData = oldImageData;
                    _realEmbeddedImage.MIMEType = oldMIMEType;
                }
            }
        }

        private static bool IsRealEmbeddedImageEmpty(EmbeddedImage embeddedImage)
        {
            if (string.IsNullOrEmpty(embeddedImage.Name) || string.IsNullOrEmpty(embeddedImage.ImageData) || string.IsNullOrEmpty(embeddedImage.MIMEType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Values are saved only on the first call; repeated BeginEdit calls keep that first set
        /// until EndEdit or CancelEdit clears editing.
        /// </summary>
        public void BeginEdit()
        {
            if (!editing)
            {
                editing = true;
                oldName = _realEmbeddedImage.Name;
                oldImageData = _realEmbeddedImage.ImageData;
                oldMIMEType = _realEmbeddedImage.MIMEType;
            }
        }
    }
}

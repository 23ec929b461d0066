/*
 * Wraps a report-model EmbeddedImage so a bound grid can edit its Name, ImageData and MIMEType.
 * Each changed value is written to the wrapped object inside a ComponentUpdate built from the
 * owning collection's report and descriptor, and the owner is then told so it can raise
 * ItemChanged. The IEditableObject methods snapshot the three values on BeginEdit. On EndEdit or
 * CancelEdit they keep, restore or remove the item through the owner, so an image left with an
 * empty field does not stay in the list.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class DesignEmbeddedImage : System.ComponentModel.IEditableObject
	{
		/// <summary>
		/// The model object every property reads and writes; the parameterless constructor creates
		/// it, and the owner constructor replaces it only when an existing image is passed.
		/// </summary>
		EmbeddedImage _realEmbeddedImage;
		/// <summary>
		/// True for a wrapper made without an existing image; while set, CancelEdit removes the
		/// item instead of restoring values, and EndEdit clears it.
		/// </summary>
		private bool isNew;
		private bool _isReadonly;
		private readonly DesignEmbeddedImageCollection owner;

		public DesignEmbeddedImage()
		{
			_realEmbeddedImage = new EmbeddedImage();
		}

		/// <summary>
		/// Passing a null image marks the item new and keeps the empty EmbeddedImage made by the
		/// parameterless constructor.
		/// </summary>
		public DesignEmbeddedImage(DesignEmbeddedImageCollection owner) : this(owner, null, false)
		{
		}

		public DesignEmbeddedImage(DesignEmbeddedImageCollection owner, EmbeddedImage realEmbeddedImage, bool readOnly) : this()
		{
			if (owner == null)
				throw new ArgumentNullException("owner");

			this.owner = owner;
			this._isReadonly = readOnly;

			if (realEmbeddedImage != null)
			{
				isNew = false;
				_realEmbeddedImage = realEmbeddedImage;
			}
			else
				isNew = true;
		}

		public bool IsNew
		{
			get
			{
				return isNew;
			}
		}

		public bool IsReadonly
		{
			get
			{
				return _isReadonly;
			}
		}

		public static string NameColumnHeaderText
		{
			get
			{
				return ReportSmartPanel.EmbbeddedImageNameColumnHeaderText;
			}
		}

		public static string ImageDataColumnHeaderText
		{
			get
			{
				return ReportSmartPanel.EmbeddedImageImageDataColumnHeaderText;
			}
		}

		public static string MIMETypeColumnHeaderText
		{
			get
			{
				return ReportSmartPanel.EmbeddedImageMIMETypeColumnHeaderText;
			}
		}

		public const string NameProperty = "Name";

		public string Name
		{
			get
			{
				return _realEmbeddedImage.Name;
			}
			set
			{
				if (_realEmbeddedImage.Name != value)
				{
					using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
					{
						// The check runs against the report's collection, which also holds this
						// item; an unchanged name never gets here because of the outer comparison.
						if (owner._realCollection.Any(image => image.Name == value))
						{
							MessageBox.Show(string.Format(CommonResources.ErrorDublicateImageName, value), CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
							// Returning keeps the old name and skips RaiseItemChanged; the using
							// block still disposes the ComponentUpdate.
							return;
						}
						_realEmbeddedImage.Name = value;
					}
					RaiseItemChanged();
				}
			}
		}

		public const string ImageDataProperty = "ImageData";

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
					using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
					{
						_realEmbeddedImage.ImageData = value;
					}
					RaiseItemChanged();
				}
			}
		}

		public const string MIMETypeProperty = "MIMEType";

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
					using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
					{
						_realEmbeddedImage.MIMEType = value;
					}
					RaiseItemChanged();
				}
			}
		}

		/// <summary>
		/// Tolerates a null owner, as for a wrapper made with the parameterless constructor.
		/// </summary>
		private void RaiseItemChanged()
		{
			if (owner != null)
				owner.NotifyListItemChanged(this);
		}

		/// <summary>
		/// Returns the wrapped model object itself, which the collections add to or rebuild the
		/// report's collection from.
		/// </summary>
		public static explicit operator EmbeddedImage (DesignEmbeddedImage designEmbeddedImage)
		{
			return designEmbeddedImage._realEmbeddedImage;
		}

		private bool editing;
		private string oldName;
		private string oldImageData;
		private string oldMIMEType;

		public void EndEdit()
		{
			isNew = false;
			editing = false;

			// Any of the three values still empty counts as unfinished, so the item is removed
			// through the owner, whose OnRemove also drops it from the report's collection.
			if (IsRealEmbeddedImageEmpty(_realEmbeddedImage))
				owner.Remove(this);
		}

		public void CancelEdit()
		{
			editing = false;

			if (isNew)
				owner.Remove(this);
			else
			{
				// An empty snapshot value leaves nothing complete to go back to, so the item is
				// removed rather than restored.
				if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(oldImageData) || string.IsNullOrEmpty(oldMIMEType))
					owner.Remove(this);
				else
				{
					// Restoring writes the model directly, without a ComponentUpdate or an
					// ItemChanged notification.
					_realEmbeddedImage.Name = oldName;
					_realEmbeddedImage.ImageData = oldImageData;
					_realEmbeddedImage.MIMEType = oldMIMEType;
				}
			}
		}

		private static bool IsRealEmbeddedImageEmpty(EmbeddedImage realEmbeddedImage)
		{
			if (string.IsNullOrEmpty(realEmbeddedImage.Name) || string.IsNullOrEmpty(realEmbeddedImage.ImageData)
				|| string.IsNullOrEmpty(realEmbeddedImage.MIMEType))
				return true;
			return false;
		}

		public void BeginEdit()
		{
			// A second call while editing is ignored, so CancelEdit returns to the values seen at
			// the first BeginEdit.
			if (editing)
				return;

			editing = true;
			oldName = _realEmbeddedImage.Name;
			oldImageData = _realEmbeddedImage.ImageData;
			oldMIMEType = _realEmbeddedImage.MIMEType;
		}
	}
}

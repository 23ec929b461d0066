/*
 * Shows theme images as a list of thumbnails, with buttons to add, update and remove them. Setting
 * Images stores the collection and rebuilds the list through LoadList. LoadList first clears and
 * re-adds every item so that collection listeners receive change notifications. Add and update go
 * through a modal AddUpdateImageForm, and an update edits a copy so that cancelling changes
 * nothing. List items are matched back to images by name, ignoring case. Each completed change
 * sets a dirty flag that only ResetIsDirtyState clears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
    /// <summary>
    /// UserControl for Images dialog.
    /// </summary>
    internal sealed partial class ImagesEditor : UserControl
    {
        /// <summary>
        /// Backing store for Images. This same instance is passed to AddUpdateImageForm, and
        /// ThemeEditor subscribes to its CollectionChanged event.
        /// </summary>
        private ObservableCollection<ThemeDesignImage> _images;
                
        /// <summary>
        /// Edge in pixels of the square ImageList slots and of the box that each thumbnail is
        /// fitted into.
        /// </summary>
        private const int ThumbnailSize = 100;
                
        private System.Drawing.Color _thumbnailBorderColor;

        /// <summary>
        /// Set by each successful add, update or remove. Only ResetIsDirtyState clears it.
        /// </summary>
        private bool _isDirty;

        private readonly IServiceProvider _serviceProvider;

        [System.ComponentModel.Browsable(false)]
        internal ObservableCollection<ThemeDesignImage> Images
        {
            get => _images;
            set
            {
                // Assigning a collection always rebuilds the list. The rebuild also clears and
                // re-adds the collection's items, which raises its change events.
                _images = value;
                LoadList();
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the state of the editor has been changed.
        /// </summary>
        public bool IsDirty => _isDirty;
        /// <summary>
        /// Marks the current state of the editor as unmodified.
        /// </summary>
        public void ResetIsDirtyState()
        {
            _isDirty = false;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagesEditor"/>.
        /// </summary>
        public ImagesEditor(IServiceProvider serviceProvider)
        {
            InitializeComponent();

            // The ImageList must be attached before Images is assigned below, because LoadList
            // writes thumbnails into listImages.LargeImageList.
            var imageList = new ImageList();  
            imageList.ImageSize = new System.Drawing.Size(ThumbnailSize, ThumbnailSize);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.TransparentColor = System.Drawing.Color.White;
            listImages.LargeImageList = imageList;

            Images = new ObservableCollection<ThemeDesignImage>();

            _thumbnailBorderColor = NativeMethods.ActiveBorderColor;
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Clears the collection and adds the same items back in the same order. The contents end
        /// up unchanged, but one Reset and one Add notification per item are raised, so subscribers
        /// rebuild from the collection even after in-place edits.
        /// </summary>
        private void ReloadImages()
        {
            var enumerator = Images.GetEnumerator();
            var images = new List<ThemeDesignImage>();
            while (enumerator.MoveNext())
            {
                var img = enumerator.Current;
                images.Add(img);
            }

            Images.Clear();
            foreach (var img in images)
            {
                Images.Add(img);
            }
        }

        /// <summary>
        /// Thumbnail i and list item i are appended together, so each item's ImageIndex is the slot
        /// just added. The item text is the image name, which is how the other handlers find the
        /// image again.
        /// </summary>
        private void LoadList()
        {
            ReloadImages();
            listImages.Items.Clear();
            listImages.LargeImageList.Images.Clear();

            foreach (ThemeDesignImage image in Images)
            {
                System.Drawing.Image thumbnail = image.GetImageThumbnail(ThumbnailSize, ThumbnailSize, _thumbnailBorderColor);
                listImages.LargeImageList.Images.Add(thumbnail);
                listImages.Items.Add(image.Name);
                listImages.Items[listImages.Items.Count - 1].ImageIndex = listImages.LargeImageList.Images.Count - 1;
            }
        }

        private void OnAdd(object sender, EventArgs e)
        {
            // The new image gets a free default name before the dialog opens. It joins the
            // collection only if the dialog returns OK.
            ThemeDesignImage themeDesignImage = new ThemeDesignImage { Name = GetNextImageName() };
            var dlg = new AddUpdateImageForm(_serviceProvider, themeDesignImage, null, _images);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {                
                Images.Add(themeDesignImage);
                LoadList();
                _isDirty = true;
            }

        }

        private void OnUpdate(object sender, EventArgs e)
        {
            if (listImages.SelectedItems.Count > 0)
            {
                string oldImageName = listImages.SelectedItems[0].Text;
                ThemeDesignImage themeDesignImage = GetImageByName(oldImageName);
                if (themeDesignImage != null)
                {
                    // The dialog edits a copy, so cancelling leaves the stored image untouched.
                    ThemeDesignImage copyThemeDesignImage = themeDesignImage.Copy();
                    var dlg = new AddUpdateImageForm(_serviceProvider, copyThemeDesignImage, themeDesignImage, _images);
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Copying the three properties back changes the object in place, which
                        // raises no collection event. The clear and re-add inside LoadList is what
                        // notifies subscribers.
                        themeDesignImage.Name = copyThemeDesignImage.Name;
                        themeDesignImage.Image = copyThemeDesignImage.Image;
                        themeDesignImage.ImageData = copyThemeDesignImage.ImageData;
                        LoadList();
                        _isDirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Uses a case-insensitive ordinal match and returns the first hit, or null if none
        /// matches. With "Logo" and "LOGO" both present, selecting either one finds the earlier of
        /// the two.
        /// </summary>
        private ThemeDesignImage GetImageByName(string name)
        {
            foreach (ThemeDesignImage themeDesignImage in Images)
            {
                if (string.Compare(themeDesignImage.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return themeDesignImage;
                }
            }
            return null;
        }

        /// <summary>
        /// Probes Image1, Image2 and onward, ignoring case, until a name is free. With "Image1" and
        /// "image2" taken, it returns "Image3".
        /// </summary>
        private string GetNextImageName()
        {
            int i = 1;
            string name = "Image" + i.ToString();
            while (NameExists(name))
            {
                i++;
                name = "Image" + i.ToString();
            }
            return name;
        }

        private bool NameExists(string name)
        {
            return Images.Any(item => string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }
        
        private void OnRemove(object sender, EventArgs e)
        {
            Remove();
        }

        /// <summary>
        /// Removes image corresponding to the selected item in List.
        /// </summary>
        public void Remove()
        {
            if (listImages.SelectedItems != null && listImages.SelectedItems.Count > 0)
            {
                string imageName = listImages.SelectedItems[0].Text;
                ThemeDesignImage themeDesignImage = GetImageByName(imageName);
                if (themeDesignImage != null)
                {
                    Images.Remove(themeDesignImage);
                    LoadList();
                    _isDirty = true;
                }
            }
        }

        private void listImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Update and Remove are enabled only while an item is selected.
            btnUpdate.Enabled = btnRemove.Enabled = (listImages.SelectedItems != null) && (listImages.SelectedItems.Count > 0);
        }

    }
}

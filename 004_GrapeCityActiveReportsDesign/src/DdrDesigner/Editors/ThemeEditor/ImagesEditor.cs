/*
 * Provides a user control for adding, editing and removing a collection of named theme images,
 * each shown as a thumbnail in a list view. Assigning Images rebuilds the view. Each successful
 * add, update or remove changes the collection, then calls LoadList to redraw every thumbnail and
 * sets a dirty flag that callers read through IsDirty and clear with ResetIsDirtyState. Selected
 * list items are mapped back to images by their displayed name, compared ignoring case.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed partial class ImagesEditor : System.Windows.Forms.UserControl
	{
		// Properties
		[System.ComponentModel.Browsable(false)]
		internal System.Collections.ObjectModel.ObservableCollection<GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor.ThemeDesignImage> Images 
		{
            get
            {
                return _images;
            }
            set
            {
                _images = value;
                // Any assignment, including the constructor's empty collection, immediately
                // rebuilds the list view from the new collection.
                LoadList();
            }
		}

		public bool IsDirty
		{
			get { return _isDirty; }
		}

		public void ResetIsDirtyState()
		{
			_isDirty = false;
		}

		// Methods
		public ImagesEditor( IServiceProvider provider ) : base( )
		{
			InitializeComponent( );
			// Thumbnails are square, ThumbnailSize on each side, and white pixels are treated as
			// transparent.
			var il = new ImageList( ) { ImageSize = new Size( ThumbnailSize, ThumbnailSize ), ColorDepth = ColorDepth.Depth32Bit, TransparentColor = Color.White };
			listImages.LargeImageList = il;
            Images = new ObservableCollection<ThemeDesignImage>( );
			_thumbnailBorderColor = NativeMethods.ActiveBorderColor;
			_serviceProvider = provider;
		}

		private void ReloadImages( )
		{
			// Copies the items out, clears the collection and re-adds them in the same order, so
			// observers of the collection see a reset followed by one add per image.
			var list = new List<ThemeDesignImage>( );
            var enumerator = Images.GetEnumerator();
			while (enumerator.MoveNext( ))
			{
				list.Add( enumerator.Current );
			}

			Images.Clear( );
            foreach( var v in list )
            {
                Images.Add( v );
            }
		}

		private void LoadList( )
		{
			ReloadImages( );
			listImages.Items.Clear( );
			// Items and thumbnails are cleared together so that list positions and image indices
			// stay aligned.
			listImages.LargeImageList.Images.Clear( );
            foreach( var data in Images )
			{
				var img = data.GetImageThumbnail( ThumbnailSize, ThumbnailSize, _thumbnailBorderColor );
				listImages.LargeImageList.Images.Add( img );
				listImages.Items.Add( data.Name );
				// Links the item just added to the thumbnail just added, the last entry of each
				// list.
				listImages.Items[listImages.Items.Count - 1].ImageIndex = listImages.LargeImageList.Images.Count - 1;
			}
		}

		private void OnAdd( object sender, EventArgs e )
		{
			// The dialog edits a new image that joins the collection only if the user confirms.
			var data = new ThemeDesignImage( ) { Name = GetNextImageName( ) };
			if( new AddUpdateImageForm( _serviceProvider, data, null, _images ).ShowDialog( this ) == DialogResult.OK )
			{
				Images.Add( data );
				LoadList( );
				_isDirty = true;
			}
		}

		private void OnUpdate( object sender, EventArgs e )
		{
			if( listImages.SelectedItems.Count > 0 )
			{
				var name = listImages.SelectedItems[0].Text;
				var data = GetImageByName( name );
				if( data != null )
				{
					// The dialog edits a copy so that cancelling leaves the original untouched; on
					// OK the fields are copied back into the same instance, which stays in the
					// collection.
					var temp = data.Copy( );
					if( new AddUpdateImageForm( _serviceProvider, temp, data, _images ).ShowDialog( this ) == DialogResult.OK )
					{
						data.Name = temp.Name;
						data.Image = temp.Image;
						data.ImageData = temp.ImageData;
						LoadList( );
						_isDirty = true;
					}
				}
			}
		}

		private ThemeDesignImage GetImageByName( string name )
		{
			foreach( var data in Images )
			{
				// Names match ignoring case, so the first image whose name matches is returned.
				if( string.Compare( data.Name, name, StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					return data;
				}
			}
			return null;
		}

		private string GetNextImageName( )
		{
			// Returns the first unused "ImageN"; for example, with Image1 and image2 present, the
			// loop returns Image3.
			int i = 1;
			var name = "Image" + i.ToString( );
			while( NameExists( name ) )
			{
				i += 1;
				name = "Image" + i.ToString( );
			}

			return name;
		}

		private bool NameExists( string name )
		{
			return Images.Any( data => string.Compare( data.Name, name, StringComparison.OrdinalIgnoreCase ) == 0 );
		}

		private void OnRemove( object sender, EventArgs e )
		{
			Remove( );
		}

		public void Remove()
		{
			if (listImages.SelectedItems != null)
			{
				if (listImages.SelectedItems.Count > 0)
				{
					var name = listImages.SelectedItems[0].Text;
					var data = GetImageByName(name);
					if (data != null)
					{
						Images.Remove(data);
						LoadList();
						_isDirty = true;
					}
				}
			}
		}

		private void listImages_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Remove and Update are enabled only while an item is selected.
			btnRemove.Enabled = btnUpdate.Enabled = listImages.SelectedItems != null && listImages.SelectedItems.Count > 0;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose( );
				}
			}
			base.Dispose( disposing );
		}
	}
}

/*
 * Gives each distinct Image one index shared by two ImageLists and a parallel identity list.
 * FindOrAddImage is how images get in; the indexers read and replace images only in the Images
 * list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ImageListCache : IDisposable
  {
    public void Dispose()
    {
      _imageList?.Dispose();
      _sourceImageList?.Dispose();
      _imageList = null;
      _sourceImageList = null;
      if (_index.Count > 0)
        _index.Clear();
    }

    /// <summary>
    /// Searches the list one item at a time; a new image is added to all three collections
    /// together, so its index is the same in each.
    /// </summary>
    public int FindOrAddImage(Image img)
    {
      if (img == null)
        throw new ArgumentNullException();
      int idx = _index.IndexOf(img);
      if (idx == -1)
      {
        _imageList.Images.Add(img);
        _sourceImageList.Images.Add(img);
        _index.Add(img);
        return _index.Count - 1;
      }
      return idx;
    }

    public ImageList Images
    {
      get
      {
        return _imageList;
      }
    }

    public ImageList SourceImages
    {
      get
      {
        return _sourceImageList;
      }
    }

    public Image this[int index]
    {
      get
      {
        return _imageList.Images[index];
      }
      set
      {
        // Replaces the image only in Images; SourceImages and _index keep the old image, so
        // FindOrAddImage with that old image still returns this slot.
        _imageList.Images[index] = value;
      }
    }

    public Image this[string key]
    {
      get
      {
        return this.Images.Images[key];
      }
      set
      {
        this[Images.Images.IndexOfKey(key)] = value;
      }
    }


    private ImageList _imageList = new ImageList();
    private ImageList _sourceImageList = new ImageList();
    readonly IList<Image> _index = new List<Image>();
  }
}

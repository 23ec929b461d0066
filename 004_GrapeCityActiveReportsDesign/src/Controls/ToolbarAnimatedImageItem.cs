/*
 * Toolbar item that shows the animated wait image and keeps it animating only while the item is
 * visible and enabled. ImageAnimator calls FrameChangedHandler on each frame change; the handler
 * posts an Invalidate of the item's bounds to the parent toolbar, and OnPaint then advances the
 * frame and draws it. _currentlyAnimating records whether the handler is registered, so Animate
 * and StopAnimate are called only when that state changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class ToolbarAnimatedImageItem : ToolbarExItem
	{
		private bool _isDisposed;
		private Bitmap _waitImage;
		private bool _currentlyAnimating;

		public ToolbarAnimatedImageItem()
		{
			_waitImage = CommonResources.wait;
			// The item's size is exactly the image's size.
			Bounds = new Rectangle(0, 0, _waitImage.Width, _waitImage.Height);
			// Animation starts here and is recorded, so paint and dispose see the handler as registered.
			ImageAnimator.Animate(_waitImage, FrameChangedHandler);
			_currentlyAnimating = true;
		}

		/// <summary>
		/// Skipped when there is no parent, or the parent is disposing, disposed or has no handle,
		/// because BeginInvoke needs a live handle.
		/// </summary>
		private void FrameChangedHandler(object sender, EventArgs e)
		{
			if (Parent != null)
			{
				if (!Parent.Disposing)
				{
					if (!Parent.IsDisposed)
					{
						if (Parent.IsHandleCreated) //don't update if handle is not created!
						{
							Parent.BeginInvoke(new MethodInvoker(() => Parent.Invalidate(Bounds)));
						}
					}
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Visible and Enabled are rechecked on every paint, which is where animation is
			// started or stopped after those flags change.
			AnimateImage();
			if (_waitImage != null)
			{
				ImageAnimator.UpdateFrames(_waitImage);
				e.Graphics.DrawImage(_waitImage, Bounds);
			}
		}

		#region Image Animation

		private void AnimateImage()
		{
			AnimateImage(Visible && Enabled);
		}

		private void AnimateImage(bool animate)
		{
			if (animate != _currentlyAnimating)
			{
				if (animate)
				{
					if (_waitImage != null)
					{
						ImageAnimator.Animate(_waitImage, FrameChangedHandler);
						_currentlyAnimating = animate;
					}
				}
				else if (_waitImage != null)
				{
					ImageAnimator.StopAnimate(_waitImage, FrameChangedHandler);
					_currentlyAnimating = animate;
				}
			}
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Animation is stopped before the image is disposed; _isDisposed makes repeated calls skip
		/// the cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_isDisposed)
			{
				if (disposing)
				{
					AnimateImage(false);
				}
				if (_waitImage != null)
				{
					_waitImage.Dispose();
					_waitImage = null;
				}
				_isDisposed = true;
			}

			base.Dispose(disposing);
		}
		#endregion
	}
}

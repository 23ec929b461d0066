/*
 * Displays an animated wait image as a toolbar item. ImageAnimator reports frame changes, each of
 * which asks the parent toolbar to repaint the item's bounds. Painting advances to the current
 * frame and draws it. Paint and dispose start or stop the animation to match Visible and Enabled.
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
			Bounds = new Rectangle(0, 0, _waitImage.Width, _waitImage.Height);
			// Starts animation and records it in _currentlyAnimating, so paint and dispose keep the
			// subscription in step.
			ImageAnimator.Animate(_waitImage, FrameChangedHandler);
			_currentlyAnimating = true;
		}

		private void FrameChangedHandler(object sender, EventArgs e)
		{
			// ImageAnimator raises frame events off the UI thread, so the repaint is marshalled
			// with BeginInvoke, which needs a live, created handle.
			if (Parent != null && !Parent.Disposing && !Parent.IsDisposed && Parent.IsHandleCreated)
			{
				Parent.BeginInvoke((MethodInvoker)(() =>
				{
					Parent.Invalidate(Bounds);
				}));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			AnimateImage();
			if (_waitImage != null)
			{
				ImageAnimator.UpdateFrames(_waitImage);
				e.Graphics.DrawImage(_waitImage, Bounds);
			}
		}

		private void AnimateImage()
		{
			AnimateImage(Visible && Enabled);
		}

		/// <summary>
		/// Calls Animate or StopAnimate only when the wanted state differs from the recorded one,
		/// keeping them paired; with no image the flag stays unchanged.
		/// </summary>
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
				else
				{
					if (_waitImage != null)
					{
						ImageAnimator.StopAnimate(_waitImage, FrameChangedHandler);
						_currentlyAnimating = animate;
					}
				}
			}
		}

		/// <summary>
		/// Unhooks the frame handler before freeing the bitmap; _isDisposed makes repeated calls
		/// skip the release.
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
	}
}

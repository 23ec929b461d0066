// Written for the build: part of the command bars of Teltavik.Slp.UI.CommandBars, with the
// members its callers in the SLP programs use.
using System.Windows.Forms;

namespace Teltavik.Slp.UI.CommandBars
{
	/// <summary>
	/// Strip that holds toolbars, one band below the other in the order they are added. Its
	/// height follows the bands that are visible.
	/// </summary>
	public class ReBar : Control
	{
		private readonly BandCollection bands;

		public ReBar()
		{
			bands = new BandCollection(this);
		}

		public BandCollection Bands
		{
			get { return bands; }
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int nHeight = 0;
			foreach (Control band in Controls)
			{
				if (band.Visible)
					nHeight += band.Height;
			}
			if (nHeight > 0 && nHeight != Height)
				Height = nHeight;
		}

		/// <summary>
		/// The bands of a ReBar: each one is a control of the ReBar, docked to its top.
		/// </summary>
		public class BandCollection
		{
			private readonly ReBar owner;

			internal BandCollection(ReBar owner)
			{
				this.owner = owner;
			}

			public void Add(Control band)
			{
				band.Dock = DockStyle.Top;
				owner.Controls.Add(band);
				// Docked controls are laid out from the last one added, so each new band goes
				// to the front of the list to sit below the ones before it.
				owner.Controls.SetChildIndex(band, 0);
			}
		}
	}
}

/*
 * Declares a callback type that receives an integer x and y pair.
 */
using System.Windows.Forms;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public delegate void MouseMoveHandle(int x, int y);
}

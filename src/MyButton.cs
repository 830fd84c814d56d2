/*
 * A button that carries two integer indices, both starting at zero.
 */
using System.Windows.Forms;

namespace print
{
	public class MyButton : Button
	{
		public int Xidx=0;
		public int Yidx=0;
	}
}

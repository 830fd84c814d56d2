/*
 * A picture box that carries two extra string fields, null until set.
 */
using System.Windows.Forms;

namespace print
{
	public class MyPbox : PictureBox
	{
		public string bn;
		public string mk;
	}
}

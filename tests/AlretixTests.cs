/*
 * Drives the main form through its own handlers in xUnit tests. Each test builds the form on a
 * temporary Shift_JIS record file, then selects records, copies them onto the numbered boards,
 * saves, reopens or prints, and checks stone images, labels and file text. The helpers share the
 * form's state: Copy depends on the kflist selection it sets, and Save and the open and print
 * tests need Accept armed before the call that opens a modal dialog. Records runs inside the base
 * constructor call, so the variable and the file exist before the form is built.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace print
{
	// Each test is a new main form, started the way Main starts it with a record file, then loaded
	// with fmld() (what its Load event calls); as a subclass it reaches the form's own parts.
	public class AlretixTests : alretix
	{
		/// <summary>
		/// Writing the test files and decoding the saved ones both use this encoding, so non-ASCII
		/// titles compare as text.
		/// </summary>
		static Encoding sjis = Encoding.GetEncoding("Shift_JIS");

		/// <summary>
		/// Of these six lines, StartOpensTheRecordFileGiven expects four in the list: the line
		/// without a comma and the one ending in x are dropped.
		/// </summary>
		public AlretixTests() : base(Records("ko|3|Ko fight,q4d16c4d3ue3d4f3d4\r\nno comma here\r\n" +
			"Joseki one,q16d4q3pd16uc3r4\r\nbad,q16x\r\nJ03,r16r4c4c16(c16)d17uc17\r\nCover,q16d4ud4\r\n"))
		{
			fmld();
		}

		static string Records(string text)
		{
			// This is set again on every call, to the folder the tests run from.
			Environment.SetEnvironmentVariable("IGOSK2", AppDomain.CurrentDomain.BaseDirectory);
			// GetTempFileName creates an empty file with a unique name, and WriteAllText
			// overwrites it, so each call gives a fresh path.
			string fnm = Path.GetTempFileName();
			File.WriteAllText(fnm, text, sjis);
			return fnm;
		}

		// Presses the OK button of the dialog that the next call opens, as a user would.
		static void Accept()
		{
			// A Windows Forms timer ticks from the message loop, which the modal dialog's own loop
			// keeps pumping. The click therefore lands while the blocking call waits, and the
			// timer must be started before that call.
			Timer t = new Timer();
			t.Interval = 300;
			t.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms) {
					// Until a modal form with an accept button appears, the timer keeps ticking
					// every 300 ms; it stops at the first such form.
					if (f.Modal && f.AcceptButton != null) { t.Stop(); f.AcceptButton.PerformClick(); return; }
				}
			};
			t.Start();
		}

		// the form's private parts, reached as its own handlers reach them
		object Own(string name)
		{
			// GetField returns null for an unknown name, so a misspelt field makes GetValue throw
			// rather than return null.
			return typeof(alretix).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
		}

		/// <summary>
		/// Finds the image the form itself uses: three images per getPos result, picked by getPos2
		/// of the colour letter.
		/// </summary>
		Image Stone(int col, int row, string bwn) { return mpb1[getPos(col, row) * 3 + getPos2(bwn)].Image; }

		void Copy(int record, int board)
		{
			// Setting the index raises the list's selection handler, so the record is loaded
			// before copy_ban runs. The board number is 1-based: Copy(0, 2) uses cps[0][1].
			kflist.SelectedIndex = record;
			copy_ban(cps[0][board - 1], EventArgs.Empty);
		}

		[Fact]
		public void StartOpensTheRecordFileGiven()
		{
			Assert.Equal(new object[] { "ko|3|Ko fight", "Joseki one", "J03", "Cover" }, kflist.Items.Cast<object>());
		}

		[Fact]
		public void OpenListsOnlyValidRecords()
		{
			ofd.FileName = Records("A,q16\r\nB q16\r\nC,q16,d4\r\nD,q16 x\r\nE,(q16)upd4\r\n");
			Accept();
			fopen.PerformClick();
			Assert.Equal(new object[] { "A", "E" }, kflist.Items.Cast<object>());
		}

		[Fact]
		public void SelectingARecordShowsItsPosition()
		{
			kflist.SelectedIndex = 1;
			Assert.Same(Stone(15, 3, "b"), pbs[15][3].Image);
			Assert.Same(Stone(3, 15, "w"), pbs[3][15].Image);
			Assert.Same(Stone(3, 3, "b"), pbs[3][3].Image);
			Assert.Same(Stone(2, 16, "n"), pbs[2][16].Image);
			Assert.Equal("5", fm.Text);
			Assert.Equal("7", to.Text);
			Assert.Equal(new object[] { "c3", "r4" }, telist.Items.Cast<object>());

			// moves in ( ) are taken off the board and not counted
			kflist.SelectedIndex = 2;
			Assert.Same(Stone(2, 3, "n"), pbs[2][3].Image);
			Assert.Same(Stone(3, 2, "b"), pbs[3][2].Image);
			Assert.Equal("5", fm.Text);
		}

		[Fact]
		public void SelectingAFollowUpShowsThePositionUpToIt()
		{
			kflist.SelectedIndex = 1;
			telist.SelectedIndex = 0;
			Assert.Same(Stone(2, 16, "w"), pbs[2][16].Image);
			Assert.Same(Stone(16, 15, "n"), pbs[16][15].Image);
			Assert.Equal("6", to.Text);
		}

		[Fact]
		public void CopyPutsTheNumberedPositionOnTheBoard()
		{
			nv_up(nvs[3], EventArgs.Empty);
			Copy(0, 2);
			Assert.Same(Stone(15, 15, "b"), mpbs2[15][15].Image);
			Assert.Same(mpbb[1].Image, mpbs2[4][16].Image);
			Assert.Equal("1", mpbs2[4][16].bn);
			Assert.Equal("y", mpbs2[4][16].mk);
			Assert.Same(mpbw[4].Image, mpbs2[3][15].Image);
			Assert.Equal("4", mpbs2[3][15].bn);
			Assert.Equal("w", mpbs2[3][15].mk);
			Assert.Same(mpbb[0].Image, mpbs2[3][16].Image);
			Assert.Equal("o", mpbs2[3][16].mk);
			Assert.Equal("Ko fight", txs[1].Text);
			Assert.Equal("-１", lbls[1][1].Text);
			Assert.Equal("漢", lbls[2][1].Text);
			// d4 was played as 2 and again as 4: one row of the side table
			Assert.Same(mpbk[15].Image, upbs[0][0].Image);
			Assert.Same(mpbn[3].Image, upbs[1][0].Image);
			Assert.Same(mpbw[2].Image, upbs[2][0].Image);
			Assert.Same(mpbw[4].Image, upbs[3][0].Image);
			Assert.Null(upbs[2][1].Image);

			// a follow-up on the last stone takes the marker's place and its row
			Copy(3, 3);
			Assert.Same(mpbb[1].Image, mpbs3[3][15].Image);
			Assert.Same(mpbb[0].Image, upbs[2][0].Image);
			Assert.Same(mpbb[1].Image, upbs[3][0].Image);

			// With no record selected, the copy clears board 4, setting its index to -1 and its
			// title to empty.
			kflist.SelectedIndex = -1;
			copy_ban(cps[0][3], EventArgs.Empty);
			Assert.Equal(-1, kfidxs[3]);
			Assert.Equal("", txs[3].Text);
		}

		[Fact]
		public void CoordinateStylesLabelTheMainBoard()
		{
			Image[][] expected = {
				new Image[] { null, null },
				new Image[] { mpba[0].Image, mpbn[18].Image },
				new Image[] { mpbk[0].Image, mpbn[0].Image },
				new Image[] { mpbn[0].Image, mpbk[0].Image } };
			// Each style is applied through nv_up and checked on the first image of unpbs and
			// lnpbs; style 0 leaves both empty.
			for (int i = 0; i < 4; i++) {
				nv_up(nvs[i], EventArgs.Empty);
				Assert.Same(expected[i][0], unpbs[0].Image);
				Assert.Same(expected[i][1], lnpbs[0].Image);
			}
		}

		[Fact]
		public void MarkerOffLeavesTheLastStonePlain()
		{
			((CheckBox)Own("maruc")).Checked = false;
			Copy(1, 1);
			Assert.Same(Stone(3, 3, "b"), mpbs1[3][3].Image);
			Assert.Equal("-", mpbs1[3][3].mk);
		}

		[Fact]
		public void SaveWritesShiftJisLinesThatOpenAgain()
		{
			Copy(1, 1);
			txs[0].Text = "定石の研究";
			Copy(2, 2);
			// A new GUID name gives a path that does not exist yet.
			string fnm = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
			Assert.Equal("|5|定石の研究,q16d4q3pd16uc3ur4\r\nJ03|5|,r16r4c4c16(c16)d17uc17\r\n", Save(fnm));

			// igoread loads the saved file straight into kflist, with no dialog.
			igoread(fnm);
			Assert.Equal(new object[] { "|5|定石の研究", "J03|5|" }, kflist.Items.Cast<object>());
			Copy(0, 3);
			Assert.Equal("定石の研究", txs[2].Text);
			// boards copied from the file opened before keep their own keys
			Assert.Equal("|5|定石の研究,q16d4q3pd16uc3ur4\r\nJ03|5|,r16r4c4c16(c16)d17uc17\r\n|5|定石の研究,q16d4q3pd16uc3ur4\r\n",
				Save(fnm + ".txt"));
		}

		string Save(string fnm)
		{
			((SaveFileDialog)Own("sfd")).FileName = fnm;
			Accept();
			((MenuItem)Own("fsave")).PerformClick();
			// The file is read back as bytes and decoded as Shift_JIS, so the result matches what
			// the form wrote.
			return sjis.GetString(File.ReadAllBytes(fnm));
		}

		[Fact]
		public void PrintNeedsIdAndPasswordAndTheVoucherCheck()
		{
			bool printed = false;
			pdoc2.PrintPage += (s, e) => printed = true;
			user_id.Text = "user";
			// The button turns on only once both the id and the password are filled.
			Assert.False(prtbtn.Enabled);
			pass.Text = "secret";
			Assert.True(prtbtn.Enabled);
			Accept();
			// This is called with a null sender. Accept closes the dialog it opens, and res ends
			// as NG with no page printed.
			button4_Click(null, EventArgs.Empty);
			Assert.Equal("NG", res.Text);
			Assert.False(printed);
		}

		[Fact]
		public void PrintPageDrawsTheCopiedBoardsTitles()
		{
			Copy(1, 1);
			Bitmap page = new Bitmap(800, 1100);
			using (Graphics g = Graphics.FromImage(page)) {
				g.Clear(Color.White);
				// The handler is called directly with a Graphics over the 800 by 1100 white bitmap
				// and empty bounds, so no printer is involved.
				pdoc2_PrintPage(pdoc2, new PrintPageEventArgs(g, Rectangle.Empty, Rectangle.Empty, null));
			}
			// Only board 1 was filled, so the block at top 298 carries ink and the block at 638
			// stays blank.
			Assert.True(Inked(page, 100, 298));
			Assert.False(Inked(page, 100, 638));
		}

		static bool Inked(Bitmap page, int left, int top)
		{
			// Scans a 330 by 112 block and treats any pixel with red below 128 as ink, meaning
			// something dark was drawn on the white page.
			for (int x = left; x < left + 330; x++)
				for (int y = top; y < top + 112; y++)
					if (page.GetPixel(x, y).R < 128) return true;
			return false;
		}
	}
}

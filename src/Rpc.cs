/*
 * Posts an XML-RPC prt.getnm call carrying the id, the password's MD5 hex and a random index,
 * saves the reply to the file fnm, then rereads it for name, count and expiry values. The reply's
 * p value must equal the hash character at that index; on a match a Japanese status message is
 * returned, otherwise NG.
 */
using System;
using System.Xml;
using System.Net;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace print
{
	/// <summary>
	///氏名取得RPC
	/// </summary>
	public class Rpc
	{
		private HttpWebRequest hwrq;
		private HttpWebResponse hwrp;

		public string getnm(string id, string pass, bool lc, string fnm, string okurl)
		{
			//SSLを使用してバウチャー印刷枚数取得
			string lmt = "";
			string nm = "", kg = "x", njk = "", mp = "", cnt = "", res = "";
			byte[] rb = new byte[4];
			new RNGCryptoServiceProvider().GetBytes(rb);
			// The range 0 to 30 keeps the Substring check below inside the 32-character hash; a
			// random 100 gives 100 % 31 = 7.
			int ri = (int)(BitConverter.ToUInt32(rb, 0) % 31);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// The Shift_JIS bytes of the password hash to 16 bytes, written as 32 lowercase hex
			// characters.
			byte[] byp = Encoding.GetEncoding("SHIFT_JIS").GetBytes(pass);
			byte[] byhsh = md5.ComputeHash(byp);
			foreach (byte bnt in byhsh)
				lmt += bnt.ToString("x2");
			string prm = "";
			prm = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><methodCall>";
			prm += ("<methodName>");
			prm += ("prt.getnm");
			prm += ("</methodName><params>");
			prm += ("<param><value><string>");
			prm += (System.Security.SecurityElement.Escape(id));
			prm += ("</string></value></param>");
			prm += ("<param><value><string>");
			prm += (lmt);
			prm += ("</string></value></param>");
			prm += ("<param><value><string>");
			prm += (ri);
			prm += ("</string></value></param>");
			prm += ("</params>");
			prm += ("</methodCall>");
			if (lc)
				okurl = "http://localhost/prtrpc.php";
			else
				okurl = "https://rpc.voucher.example/prtrpc.php";

			try
			{
				//送信するデータをbyte配列に変換
				Encoding enc = Encoding.UTF8;
				//WebRequestの作成
				hwrq = (HttpWebRequest)WebRequest.Create(okurl);
				//送信方法はPOSTとする
				hwrq.Method = "POST";
				String strp = prm;
				byte[] nbyt = System.Text.Encoding.UTF8.GetBytes(strp);
				//HttpWebRequestのContentTypeプロパティを設定
				hwrq.ContentType = "application/x-www-form-urlencoded";
				//POST送信するデータの長さを指定
				hwrq.ContentLength = nbyt.Length;
				//データをPOST送信するためのStreamを取得
				Stream stt = hwrq.GetRequestStream();
				//送信するデータを書き込む
				stt.Write(nbyt, 0, nbyt.Length);
				//閉じる
				stt.Close();

				//HttpWebResponseを取得
				hwrp = (HttpWebResponse)hwrq.GetResponse();
				res = hwrp.StatusDescription;
				Stream strm = hwrp.GetResponseStream();
				StreamReader srd = new StreamReader(strm, enc);
				String rsp = srd.ReadToEnd();
				// The file named by fnm is overwritten with the reply and then parsed from disk.
				FileStream fps = new FileStream(fnm, FileMode.Create);

				byp = System.Text.Encoding.UTF8.GetBytes(rsp);
				fps.Write(byp, 0, byp.Length);
				fps.Close();
				FileStream fpr = new FileStream(fnm, FileMode.Open, FileAccess.Read);
				XmlTextReader xtr = new XmlTextReader(fpr);
				xtr.XmlResolver = null;
				while (xtr.Read() == true)
				{
					xtr.MoveToContent();
					if (xtr.NodeType == XmlNodeType.Element)
					{
						// Each name element's text is kept in mp and decides which variable the
						// next string or int value fills.
						if (xtr.Name == "name")
							mp = xtr.ReadString();
						if (xtr.Name == "string")
						{
							if (mp == "name")
								nm = xtr.ReadString();
							if (mp == "p")
								kg = xtr.ReadString();
							if (mp == "k")
								njk = xtr.ReadString();
						}
						if (xtr.Name == "int")
						{
							if (mp == "n")
								cnt = xtr.ReadString();
						}
					}
				}
				xtr.Close();
				fpr.Close();
			}
			catch
			{
				// 何もしない
			}
			// kg stays x when the request or parse fails or no p member arrives, and x never
			// occurs in hex, so those cases return NG.
			if (lmt.Substring(ri, 1) == kg)
			{
				// A three-part dash-separated value is rewritten with year, month and day markers;
				// other forms are shown unchanged.
				string[] nms = njk.Split('-');
				if (nms.Length == 3)
					njk = nms[0] + "年" + nms[1] + "月" + nms[2] + "日";
				if (nm != "")
					return (res + " " + nm + "さん　あと" + cnt + "回印刷できます。有効期限は" +
						njk + "までです。");
				else
					return (res+ " 　あと" + cnt + "回印刷できます。有効期限は" +
						njk + "までです。");
			}
			else
				return "NG";
		}
	}
}

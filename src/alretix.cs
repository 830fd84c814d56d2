/*
 * Loads a Shift_JIS text file of game records, one "key,moves" per line, lists them, and replays
 * the selected record on a 19×19 board built from small image tiles. A copy button replays the
 * same record into one of six smaller boards: moves after a "u" marker are drawn as numbers 1–31,
 * and a table shows which later number reused each point. Those six boards, with their tables and
 * titles, are printed on one page after a check through Rpc, or saved back as record lines. upBan
 * is the parser shared by every path, and copy_ban, the print handler and fsave read the fields it
 * leaves behind (fms, tos, nkfs, cols, rows, sams and the "to" box). fmld, run from Load,
 * allocates every array and loads every tile image, so nothing else works before it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Reflection;
using System.Text;

using System.Text.RegularExpressions;

namespace print{
/// <summary>
/// Form1 の概要の説明です。
/// </summary>
public class alretix : System.Windows.Forms.Form
{
	protected Button brwbtn;
	protected ListBox kflist;
	//自編局面
	protected MyPbox[][] pbs;
	/// <summary>
	/// Four columns of 19 tiles to the right of the main board, filled by copy_ban with the row
	/// label, column label, number and later-number images for each table entry.
	/// </summary>
	protected MyPbox[][] upbs;
	protected MyPbox[][] mpbs;
	protected MyPbox[][] mpbs1;
	protected MyPbox[][] mpbs2;
	protected MyPbox[][] mpbs3;
	protected MyPbox[][] mpbs4;
	protected MyPbox[][] mpbs5;
	protected MyPbox[][] mpbs6;
	/// <summary>
	/// Coordinate label tiles above and to the left of the main board, redrawn by nv_up.
	/// </summary>
	protected MyPbox[] unpbs;
	protected MyPbox[] lnpbs;
	/// <summary>
	/// Only cps[0] is ever filled: six copy buttons whose Xidx 1–6 picks the target board.
	/// </summary>
	protected MyButton[][] cps;
	protected MyButton[] nvs;

	//水色全体画像
	protected PictureBox[] mpb1;

	//ナビ
	protected PictureBox[] mpba;
	protected PictureBox[] mpbn;
	protected PictureBox[] mpbk;

	//白黒マル画像
	protected PictureBox[] mpbb;
	protected PictureBox[] mpbw;

	/// <summary>
	/// Title boxes for boards 1–6; indexes 0–2 form the left column and 3–5 the right, as on the
	/// printed page.
	/// </summary>
	protected TextBox[] txs;
	/// <summary>
	/// Only rows 0–2 are built; row 0 shows the board numbers, and rows 1 and 2 get the coordinate
	/// style texts from nvct and nvcl.
	/// </summary>
	protected Label[][] lbls;

	protected HttpWebRequest hwrq;
	protected HttpWebResponse hwrp;

	//全棋譜文字列配列
	protected String[] kfs;

	//手数付き棋譜文字列配列
	protected String[] nkfs;

	//打ち込み棋譜文字列配列
	protected String[] ukfs;

	//棋譜番号
	protected int[] kfidxs;

	//座標表示フラグ
	protected int[] nvcs;

	//棋譜記号
	protected string[] k00s;

	//各局面の棋譜記号
	protected string[] bk00s;

	//開始手数
	protected int[] fms;

	//終了手数
	protected int[] tos;

	//該当各番号の列
	protected int[][] cols;

	//該当各番号の行
	protected int[][] rows;

	//同じ座標の番号（次の手）
	protected int[][] sams;

	//棋譜記号
	protected string k00;

	//漢数文字
	protected string retu;

	//先手後手
	protected string bw;

	//license-info.xmlいれてるフォルダ
	protected string curpath;

	//画像ホーム
	protected string igohome;

	//引数棋譜ファイルパス
	protected string dfnm;

	//括弧くくり番号フラグ
	protected bool kk;

	//印表示フラグ
	protected bool maru;

	protected System.Windows.Forms.MenuItem menuItem1;
	protected System.Windows.Forms.MenuItem fopen;
	protected System.Windows.Forms.MainMenu menu;
	protected System.Windows.Forms.OpenFileDialog ofd;
	protected ListBox telist;
	//直近局面棋譜文字列
	protected String kf;
	//アクセスアドレス
	protected String okurl;

	//総局数
	protected int kfcnt;

	//座標表示
	protected int navicd;
	protected System.Windows.Forms.PrintDialog pdlg;
	protected System.Drawing.Printing.PrintDocument pdoc2;
	protected Label res;
	protected TextBox user_id;
	protected Label label1;
	protected Label pass_lbl;
	protected TextBox pass;
	protected Button prtbtn;
	protected TextBox fm;
	protected TextBox to;
	protected Label label2;
	protected Label label3;
	protected Label label4;
	protected Label label5;
	protected Button utrkbtn;
	private System.Windows.Forms.SaveFileDialog sfd;
	private System.Windows.Forms.MenuItem fsave;
	private System.Windows.Forms.Label label6;
	/// <summary>
	/// Set when an image file is missing; from then on upBan skips all drawing and parsing.
	/// </summary>
	protected bool imger;
	private System.Windows.Forms.CheckBox maruc;

	//.exeの格納モジュール
	protected Assembly asem;

	//座標表示種類
	protected string[] nvc={"なし","１|Ａ","１|漢","漢|１"};
	/// <summary>
	/// Both arrays are indexed by navicd, the same index used for the nvc button captions.
	/// </summary>
	protected string[] nvcl={"","１","１","漢"};
	protected string[] nvct={ "","-Ａ","-漢","-１"};

	/// <summary>
	/// 必要なデザイナ変数です。
	/// </summary>
	protected System.ComponentModel.Container components = null;

	/// <summary>
	/// InitializeComponent also calls inicom before Load is wired, so an override of inicom runs
	/// before fmld.
	/// </summary>
	public alretix(string dfnm0)
	{
		//
		// Windows フォーム デザイナ サポートに必要です。
		//
		InitializeComponent();
		// Stored after InitializeComponent; it is only read in fmld during Load, so the order is
		// enough.
		dfnm=dfnm0;
	}

	/// <summary>
	/// 使用されているリソースに後処理を実行します。
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Windows フォーム デザイナで生成されたコード
	/// <summary>
	/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
	/// コード エディタで変更しないでください。
	/// </summary>
	public virtual void InitializeComponent()
	{
		this.brwbtn = new System.Windows.Forms.Button();
		this.kflist = new System.Windows.Forms.ListBox();
		this.menu = new System.Windows.Forms.MainMenu();
		this.menuItem1 = new System.Windows.Forms.MenuItem();
		this.fopen = new System.Windows.Forms.MenuItem();
		this.fsave = new System.Windows.Forms.MenuItem();
		this.ofd = new System.Windows.Forms.OpenFileDialog();
		this.telist = new System.Windows.Forms.ListBox();
		this.pdlg = new System.Windows.Forms.PrintDialog();
		this.pdoc2 = new System.Drawing.Printing.PrintDocument();
		this.res = new System.Windows.Forms.Label();
		this.prtbtn = new System.Windows.Forms.Button();
		this.user_id = new System.Windows.Forms.TextBox();
		this.label1 = new System.Windows.Forms.Label();
		this.pass_lbl = new System.Windows.Forms.Label();
		this.pass = new System.Windows.Forms.TextBox();
		this.fm = new System.Windows.Forms.TextBox();
		this.to = new System.Windows.Forms.TextBox();
		this.label2 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.label4 = new System.Windows.Forms.Label();
		this.label5 = new System.Windows.Forms.Label();
		this.utrkbtn = new System.Windows.Forms.Button();
		this.sfd = new System.Windows.Forms.SaveFileDialog();
		this.label6 = new System.Windows.Forms.Label();
		this.maruc = new System.Windows.Forms.CheckBox();
		this.SuspendLayout();
		// 
		// brwbtn
		// 
		this.brwbtn.Location = new System.Drawing.Point(448, 344);
		this.brwbtn.Name = "brwbtn";
		this.brwbtn.Size = new System.Drawing.Size(64, 32);
		this.brwbtn.TabIndex = 0;
		this.brwbtn.Text = "ブラウザで表示";
		this.brwbtn.Click += new System.EventHandler(this.brwbtn_Click);
		// 
		// kflist
		// 
		this.kflist.ItemHeight = 12;
		this.kflist.Location = new System.Drawing.Point(312, 216);
		this.kflist.Name = "kflist";
		this.kflist.Size = new System.Drawing.Size(128, 184);
		this.kflist.TabIndex = 2;
		this.kflist.SelectedIndexChanged += new System.EventHandler(this.kflist_SelectedIndexChanged);
		// 
		// menu
		// 
		this.menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuItem1});
		// 
		// menuItem1
		// 
		this.menuItem1.Index = 0;
		this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                        this.fopen,
                                                                                        this.fsave});
		this.menuItem1.Text = "ファイル";
		// 
		// fopen
		// 
		this.fopen.Index = 0;
		this.fopen.Text = "開く";
		this.fopen.Click += new System.EventHandler(this.fopen_Click);
		// 
		// fsave
		// 
		this.fsave.Index = 1;
		this.fsave.Text = "保存";
		this.fsave.Click += new System.EventHandler(this.fsave_Click);
		// 
		// telist
		// 
		this.telist.ItemHeight = 12;
		this.telist.Location = new System.Drawing.Point(448, 216);
		this.telist.Name = "telist";
		this.telist.Size = new System.Drawing.Size(56, 124);
		this.telist.TabIndex = 3;
		this.telist.SelectedIndexChanged += new System.EventHandler(this.telist_SelectedIndexChanged);
		// 
		// pdoc2
		// 
		this.pdoc2.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.pdoc2_PrintPage);
		// 
		// res
		// 
		this.res.Location = new System.Drawing.Point(512, 216);
		this.res.Name = "res";
		this.res.Size = new System.Drawing.Size(104, 120);
		this.res.TabIndex = 8;
		// 
		// prtbtn
		// 
		this.prtbtn.Enabled = false;
		this.prtbtn.Location = new System.Drawing.Point(448, 376);
		this.prtbtn.Name = "prtbtn";
		this.prtbtn.Size = new System.Drawing.Size(64, 23);
		this.prtbtn.TabIndex = 10;
		this.prtbtn.Text = "印刷";
		this.prtbtn.Click += new System.EventHandler(this.button4_Click);
		// 
		// user_id
		// 
		this.user_id.Location = new System.Drawing.Point(216, 232);
		this.user_id.Name = "user_id";
		this.user_id.Size = new System.Drawing.Size(88, 19);
		this.user_id.TabIndex = 12;
		this.user_id.Text = "";
		this.user_id.TextChanged += new System.EventHandler(this.user_id_TextChanged);
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(216, 216);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(56, 16);
		this.label1.TabIndex = 13;
		this.label1.Text = "ユーザID";
		// 
		// pass_lbl
		// 
		this.pass_lbl.Location = new System.Drawing.Point(216, 264);
		this.pass_lbl.Name = "pass_lbl";
		this.pass_lbl.Size = new System.Drawing.Size(72, 16);
		this.pass_lbl.TabIndex = 14;
		this.pass_lbl.Text = "パスワード";
		// 
		// pass
		// 
		this.pass.Location = new System.Drawing.Point(216, 280);
		this.pass.Name = "pass";
		this.pass.PasswordChar = '*';
		this.pass.Size = new System.Drawing.Size(88, 19);
		this.pass.TabIndex = 15;
		this.pass.Text = "";
		this.pass.TextChanged += new System.EventHandler(this.pass_TextChanged);
		// 
		// fm
		// 
		this.fm.BackColor = System.Drawing.Color.White;
		this.fm.Location = new System.Drawing.Point(520, 344);
		this.fm.Name = "fm";
		this.fm.ReadOnly = true;
		this.fm.Size = new System.Drawing.Size(32, 19);
		this.fm.TabIndex = 170;
		this.fm.Text = "";
		// 
		// to
		// 
		this.to.BackColor = System.Drawing.Color.White;
		this.to.Location = new System.Drawing.Point(568, 344);
		this.to.Name = "to";
		this.to.ReadOnly = true;
		this.to.Size = new System.Drawing.Size(32, 19);
		this.to.TabIndex = 18;
		this.to.Text = "";
		// 
		// label2
		// 
		this.label2.Location = new System.Drawing.Point(552, 352);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(16, 16);
		this.label2.TabIndex = 19;
		this.label2.Text = "手";
		// 
		// label3
		// 
		this.label3.Location = new System.Drawing.Point(600, 352);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(16, 23);
		this.label3.TabIndex = 20;
		this.label3.Text = "手";
		// 
		// label4
		// 
		this.label4.Location = new System.Drawing.Point(544, 368);
		this.label4.Name = "label4";
		this.label4.Size = new System.Drawing.Size(24, 16);
		this.label4.TabIndex = 21;
		this.label4.Text = "から";
		// 
		// label5
		// 
		this.label5.Location = new System.Drawing.Point(584, 368);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(32, 16);
		this.label5.TabIndex = 22;
		this.label5.Text = "まで";
		// 
		// utrkbtn
		// 
		this.utrkbtn.Location = new System.Drawing.Point(216, 312);
		this.utrkbtn.Name = "utrkbtn";
		this.utrkbtn.Size = new System.Drawing.Size(88, 23);
		this.utrkbtn.TabIndex = 23;
		this.utrkbtn.Text = "ユーザー登録";
		this.utrkbtn.Click += new System.EventHandler(this.utrkbtn_Click);
		// 
		// label6
		// 
		this.label6.Location = new System.Drawing.Point(584, 432);
		this.label6.Name = "label6";
		this.label6.Size = new System.Drawing.Size(32, 24);
		this.label6.TabIndex = 171;
		this.label6.Text = "座標表示";
		// 
		// maruc
		// 
		this.maruc.Checked = true;
		this.maruc.CheckState = System.Windows.Forms.CheckState.Checked;
		this.maruc.Location = new System.Drawing.Point(536, 384);
		this.maruc.Name = "maruc";
		this.maruc.Size = new System.Drawing.Size(72, 24);
		this.maruc.TabIndex = 172;
		this.maruc.Text = "○あり";
		this.maruc.CheckedChanged += new System.EventHandler(this.maruc_CheckedChanged);
		// 
		// alretix
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
		this.ClientSize = new System.Drawing.Size(832, 628);
		this.Controls.Add(this.maruc);
		this.Controls.Add(this.label6);
		this.Controls.Add(this.utrkbtn);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.label4);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.to);
		this.Controls.Add(this.fm);
		this.Controls.Add(this.pass);
		this.Controls.Add(this.pass_lbl);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.user_id);
		this.Controls.Add(this.prtbtn);
		this.Controls.Add(this.res);
		this.Controls.Add(this.telist);
		this.Controls.Add(this.kflist);
		this.Controls.Add(this.brwbtn);
		this.Menu = this.menu;
		this.Name = "alretix";
		this.inicom();
		this.Load += new System.EventHandler(this.Form1_Load);
		this.ResumeLayout(false);

	}
	#endregion

	//座標取得
	protected int getPos(int c, int r){
		// Classifies a point into a tile kind: 0–3 corners, 4 star points (both coordinates in 3,
		// 9, 15), 5–8 top, bottom, left and right edges, and 9 the interior. Multiplied by 3 and
		// added to getPos2, it indexes mpb1; e.g. c=0, r=5 gives 7, and with "w" gives 7*3+2=23.
		if(c==0&&r==0) return 0;
		if(c==18&&r==0) return 1;
		if(c==0&&r==18) return 2;
		if(c==18&&r==18) return 3;
		if((c==3||c==9||c==15)&&(r==3||r==9||r==15)) return 4;
		if(r==0) return 5;
		if(r==18) return 6;
		if(c==0) return 7;
		if(c==18) return 8;
		return 9;
	}

	//番号色引数を数値に変換
	protected int getPos2(String bwn){
		// Any value other than "b" or "n", including "w", gives 2.
		if(bwn=="b") return 0;
		if(bwn=="n") return 1;
		return 2;
	}

	//別色番号ファイル名取得
	protected string getMfnm(int num,string bw){
		// e.g. num 5 and bw "w" give igohome+"/mimg/w5.gif".
		return igohome+"/mimg/"+bw+num+".gif";
	}

	//ファイル名取得
	protected string getFnm(int pos,string bwn){
		string fnm;

		// The prefix order matches getPos numbering, so the mpb1 slot from getPos always holds the
		// matching file; e.g. pos 4 with "b" gives ".../mimg/stb.gif".
		fnm=igohome+"/mimg/";

		if(pos==0){ fnm=fnm+"lu"; }
		else{
			if(pos==1){ fnm=fnm+"ru"; }
			else{ 
				if(pos==2){ fnm=fnm+"ld"; }
				else{
					if(pos==3){ fnm=fnm+"rd"; }
					else{
						if(pos==4){ fnm=fnm+"st"; }
						else{
							if(pos==5){ fnm=fnm+"u"; }
							else{
								if(pos==6){ fnm=fnm+"d"; }
								else{
									if(pos==7){ fnm=fnm+"l"; }
									else {
										if(pos==8){ fnm=fnm+"r"; }
										else{ fnm=fnm+"n"; }
									}
								}
							}
						}
					}
				}
			}
		}
		fnm=fnm+bwn+".gif";
		return fnm;
	}
	//白黒判定切り替え
	protected void setBw(){
		// Any value other than "w", including null, becomes "w".
		if(bw=="w"){ bw="b"; }
		else{ bw="w"; }
	}
	//sams初期化
	protected void samsinit(int bidx){
		int i;
		// -1 marks a slot as unused; copy_ban and the print handler only show slots whose sams
		// value is above -1.
		for(i=0;i<32;i++){ 
			cols[bidx][i]=-1;
			rows[bidx][i]=-1;
			sams[bidx][i]=-1;
		}
	}
	
	//各番号の座標セット
	protected void setCR(int bidx,int ucnt,int col,int row){
		int i;
		// Slot ucnt holds the point of numbered move ucnt (1–31); slot 0 is left for getCRS.
		cols[bidx][ucnt]=col;
		rows[bidx][ucnt]=row;

		//小手数側を大手数側に合わせる
		if(ucnt>0){
			// Every earlier number on the same point is pointed at ucnt; since calls come in
			// rising order, the highest later number wins. E.g. numbers 2 and 5 both at (3,4): the
			// call for 5 sets sams[2]=5.
			for(i=ucnt-1;i>0;i--){
				if(cols[bidx][i]==col&&rows[bidx][i]==row){
					sams[bidx][i]=ucnt;
				}
			}
		}
	}

	//同じ座標の番号取得
	protected Boolean getCRS(int bidx,int col,int row){
		int i;

		// Slot 0 holds the last move before the "u" marker. Scanning from 31 down finds the
		// highest number that reused that point, stores it in sams[0] and the title box, and
		// returns false; true means no numbered move hit it, so upBan draws the marker image
		// there.
		cols[bidx][0]=col;
		rows[bidx][0]=row;
		for(i=31;i>0;i--){
			if(cols[bidx][i]==col&&rows[bidx][i]==row){
				sams[bidx][0]=i;
				txs[bidx].Text=""+i;
				return false;
			}
		}
		return true;
	}


	//局面画像更新
	protected void upImg(int bnum,int col,int row,String bwn){
		//通常盤面
		if(bnum==0||bnum==7){
			// Board 0 and 7 both mean the main board; 1–6 select a split board through getpb.
			pbs [col][row].Image=mpb1[getPos(col,row)*3+getPos2(bwn)].Image;
		}
		else{
			//分割盤面
			mpbs=getpb(bnum);
			mpbs[col][row].Image=mpb1[getPos(col,row)*3+getPos2(bwn)].Image;
			// The split-board tile also records its state: "w" is kept, "b" is stored as "y",
			// anything else as "z", and mk is reset to "-".
			if(bwn=="w"){
				mpbs[col][row].bn=bwn;
			}
			else
			{
				if(bwn=="b"){
					mpbs[col][row].bn="y";
				}
				else
				{
					mpbs[col][row].bn="z";
				}
			}
			mpbs[col][row].mk="-";
		}
	}

	//座標表示画像の取得
	protected Image getNmimg(String bw0,int num0){
		// Any value other than "b" selects the white set. Slot 0 of each set holds an image loaded
		// from a different file than numbers 1–31.
		if(bw0=="b") {
			return mpbb[num0].Image;
		}
		else{ 
			return mpbw[num0].Image;
		}
	}

	//座標表示画像の更新
	protected void upNimg(int bnum,int col,int row,String bw,int num){
		// Numbers above 0 set mk to "y" or "w" by colour and bn to one character of nvn, e.g. 12
		// gives "c". Number 0 sets mk to "o" and leaves bn as it was.
		String nvn="0123456789abcdefghijklmnopqrstuv";
		mpbs=getpb(bnum);
		mpbs[col][row].Image=getNmimg(bw,num);
		if(bw=="b"){
			if(num>0) mpbs[col][row].mk="y";
		}
		else
		{
			if(num>0) mpbs[col][row].mk="w";
		}
		if(num>0) mpbs[col][row].bn=nvn.Substring(num,1);
		else mpbs[col][row].mk="o"; 
	}
	//局面画像更新
	protected void upBan(int bnum){
		// btcnt counts moves and passes before the first "u", tmpucnt counts all of them, and
		// undocnt counts the numbered moves after "u".
		int i,j,col,row,btcnt,tmpucnt,undocnt,maxucnt,tmpcol,tmprow;
		String tmpbw;
		Boolean ufl=false;
		// Two-digit rows 10–19 are tried before one-digit rows 1–9, so "a15" is read as row 15 and
		// not as "a1" followed by "5".
		Regex regnumf=new Regex("^1[0-9]$");
		Regex regnumf2=new Regex("^[1-9]$");
		Regex regu=new Regex("u");
		// -1 means no marker point has been recorded yet.
		tmpcol=-1;
		tmprow=-1;
		undocnt=0;
		btcnt=0;
		tmpucnt=0;
		//分割盤面
		if(bnum>0&&bnum<7){
			// The "to" box holds the count written by the previous call, normally the upBan(0) run
			// when the record was selected, so a split board replays as many moves as the main
			// board did.
			maxucnt=Convert.ToInt32(to.Text);
			// nkfs is rebuilt below token by token, and tos stays -1 unless the marker step runs.
			nkfs[bnum-1]="";
			tos[bnum-1]=-1;
		}
		else
		{
			// Large enough that the main board never stops early on a record of normal length.
			maxucnt=3000;
		}

		if(imger==false){
			try{
				//初期化
				for(j=0;j<19;j++){
					// Every call first resets all 361 points to empty tiles and then replays from
					// the start of kf.
					for(i=0;i<19;i++){		
						upImg(bnum,j,i,"n");
					}
				}
				//黒からスタート
				bw="b";
				// tmpbw is the colour to move after the last counted move; the marker image is
				// chosen from it.
				tmpbw="b";
				// kk is true between "(" and ")". Points inside the parentheses are erased instead
				// of played, and are neither counted nor coloured.
				kk=false;
				//棋譜解析ループ
				for(i=0;i<kf.Length&&(bnum==0||undocnt<32)&&tmpucnt<=maxucnt;i++){
					//定義に対応する棋譜かどうか（字）
					col=retu.IndexOf(kf.Substring(i,1));
					//定義に対応する棋譜かどうか（数文字）
					if(col>-1){
						//定義に対応する棋譜かどうか（数）
						if(i+3<=kf.Length&&regnumf.IsMatch(kf.Substring(i+1,2))){
							// A letter from retu gives the column, and the row is 19 minus the
							// number, so "a19" is column 0, row 0 and "t1" is column 18, row 18.
							row=19-Convert.ToByte(kf.Substring(i+1,2));
							//括弧判定
							if(kk){
								//分割盤面
								if(bnum>0&&bnum<7){
									// Inside parentheses the token is copied to nkfs unchanged.
									nkfs[bnum-1]=nkfs[bnum-1]+kf.Substring(i,3);
								}
								// After "u" an erasure no longer changes the board.
								if(ufl==false){
									upImg(bnum,col,row,"n");
								}
							}
							else {
								//目標手数未満
								if(tmpucnt<maxucnt){
									//分割盤面
									if(bnum>0&&bnum<7){
										// After "u" every token gets its own "u" prefix in nkfs,
										// so the saved string marks each numbered move.
										if(ufl==true) {
											nkfs[bnum-1]=nkfs[bnum-1]+"u";
										}
										nkfs[bnum-1]=nkfs[bnum-1]+kf.Substring(i,3);
									}
									//UNDO
									if(ufl==true) {
										// ukfs[n] is the record before numbered move n+1, with
										// every "u" removed. E.g. for the first numbered move,
										// ukfs[0] is the prefix before it and undocnt becomes 1;
										// telist entry 0 later loads ukfs[1], the position that
										// includes that move.
										ukfs[undocnt]=regu.Replace( kf.Substring( 0 , i ) , "" );
										undocnt++;
										//バラけ番号のEditBoxに内容をセット
										if(bnum>0&&bnum<7&&undocnt<32){
											// Only numbers 1–31 are tracked, matching the 32-slot
											// arrays.
											setCR(bnum-1,undocnt,col,row);
										}
										//Listにバラけ番号入れて
										telist.Items.Add(kf.Substring(i,3));
										//分割盤面 
										if(bnum>0&&bnum<7&&undocnt<32){
											// On a split board the point shows the number image
											// instead of a plain stone tile.
											upNimg(bnum,col,row,bw,undocnt);
										}
									}
									else{
										// A normal move draws a tile in the current colour; when
										// maru is on, its point becomes the marker candidate.
										upImg(bnum,col,row,bw);
										if(maru){ tmpcol=col;tmprow=row; }
									}
									// Moves and passes always alternate colour, whether numbered
									// or not.
									setBw();
									//UNDO以外は数える
									if(ufl==false){
										// btcnt becomes fms, the move count before the numbers
										// start, which decides number colours later.
										btcnt++;
										tmpbw=bw;
									}
									//手数は数える
									tmpucnt++;
								}
							}
							// Skips the two digits just read; the loop's own i++ moves past the
							// letter.
							i=i+2;
						}
						else{
							//定義に対応する棋譜か(数１文字目が数字）
							if(i+2<=kf.Length&&regnumf2.IsMatch(kf.Substring(i+1,1))){
								// Same handling as the two-digit branch, for rows 1–9.
								row=19-Convert.ToByte(kf.Substring(i+1,1));
								//括弧判定
								if(kk){
									//分割盤面
									if(bnum>0&&bnum<7){
										nkfs[bnum-1]=nkfs[bnum-1]+kf.Substring(i,2);
									}
									if(ufl==false){
										upImg(bnum,col,row,"n");
									}
								}
								else {
									//目標手数未満
									if(tmpucnt<maxucnt){
										//分割盤面
										if(bnum>0&&bnum<7){
											if(ufl==true) {
												nkfs[bnum-1]=nkfs[bnum-1]+"u";
											}
											nkfs[bnum-1]=nkfs[bnum-1]+kf.Substring(i,2);

										}
										//UNDO
										if(ufl==true) {
											ukfs[undocnt]=regu.Replace( kf.Substring( 0 , i ) , "" );
											undocnt++;
											//バラけ番号のEditBoxに内容をセット
											if(bnum>0&&bnum<7&&undocnt<32){
												setCR(bnum-1,undocnt,col,row);
											}
											//Listにバラけ番号入れて
											telist.Items.Add(kf.Substring(i,2));
											//分割盤面 
											if(bnum>0&&bnum<7&&undocnt<32){
												upNimg(bnum,col,row,bw,undocnt);
											}
										}
										else{
											upImg(bnum,col,row,bw);
											if(maru){ tmpcol=col;tmprow=row; }
										}
										setBw();
										//UNDO以外は数える
										if(ufl==false){
											btcnt++;
											tmpbw=bw;
										}
										//手数は数える
										tmpucnt++;
									}
								}
								// Skips the one digit read.
								i=i+1;
							}
							else
							{
								//ぱーすだったら
								if(kf.Substring(i,1)=="p"){
									// "p" is also a column letter in retu, so it means a pass only
									// when no row digit follows. A pass toggles the colour and
									// counts as a move without touching the board.
									if(tmpucnt<maxucnt){
										setBw();
										//分割盤面
										if(bnum>0&&bnum<7){ 
											if(ufl==true) {
												nkfs[bnum-1]=nkfs[bnum-1]+"u";
											}
											nkfs[bnum-1]=nkfs[bnum-1]+"p";
										}
										//UNDO以外は数える
										if(ufl==false){ btcnt++; }
										//手数は数える
										tmpucnt++;
									}
								}
							}
						}
					}
					else
					{
						//括弧くくりの開始（上を内容として継承）
						if(kf.Substring(i,1)=="("){
							//分割盤面
							if(bnum>0&&bnum<7){
								// Parentheses are copied into nkfs so the saved string keeps them.
								nkfs[bnum-1]=nkfs[bnum-1]+"(";
							}
							kk=true;
						}
						else
						{
							//括弧くくりの終了（上を内容として継承）
							if(kf.Substring(i,1)==")"){
								//分割盤面
								if(bnum>0&&bnum<7){
									nkfs[bnum-1]=nkfs[bnum-1]+")";
								}
								kk=false;
							}
							else
							{
								//UNDOフラグセット
								if(kf.Substring(i,1)=="u"){
									//UNDOフラグとってないなら
									if(ufl==false)
									{
										// Once set, the flag stays on for the rest of the string;
										// later "u" characters are ignored.
										ufl=true;
									}
								}
							}
						}	
					}
				}
				//座標表示あり
				if(bnum>0&&bnum<7&&tmpcol>-1&&tmprow>-1){
					// Only split boards get the marker. If a numbered move later reused that
					// point, getCRS stores its number instead. tos is set only here, so with maru
					// off or no normal move it stays -1 and the print header is skipped.
					if(getCRS(bnum-1,tmpcol,tmprow)==true) upNimg(bnum,tmpcol,tmprow,tmpbw,0);
					//分割盤面
					if(bnum>0&&bnum<7){
						// tos[bnum-1] receives tmpucnt, the total count of moves and passes
						// replayed, shown after fms in the printed header.
						tos[bnum-1]=tmpucnt;
					}
				}

				//UNDOすぐに棋譜終わりの際の記録
				if(ufl==true)
				{
					// Stores the full record for the last telist entry, which needs ukfs[undocnt].
					ukfs[undocnt]=regu.Replace( kf.Substring( 0 , i ) , "" );
				}

			}catch(FileNotFoundException ex){
				// Only the first line of the exception text is shown.
				string[] strQuote = ex.ToString().Split('\r');
				MessageBox.Show(this, strQuote[0], "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				imger=true;
			}
			//手数表示
			fm.Text=""+btcnt;
			// The value written here is read as the limit by the next split-board call.
			to.Text=""+tmpucnt;
		}	
		//手数保持
		if(bnum>0&&bnum<7){
			fms[bnum-1]=btcnt;
			// When fewer moves were replayed than the limit, the rebuilt string is replaced by the
			// raw kf.
			if(tmpucnt<maxucnt){
				nkfs[bnum-1]=kf;
			}
		}
	}
	//制御
	protected virtual void Form1_Load(object sender, System.EventArgs e)
	{
		// All setup happens in fmld.
		fmld();
	}
	protected void fmld(){
		int i,j;
		string fm2;

		String[] strQuote;

		// The IGOSK2 environment variable picks the image folder; the current folder is the
		// fallback.
		igohome=Environment.GetEnvironmentVariable ("IGOSK2");
		if(igohome==null) igohome=".";
		fm2=igohome+"/mimg/";
		// 19 column letters without "i"; the index of a letter is its column.
		retu="abcdefghjklmnopqrst";
	
		kk=false;
		maru=true;
		imger=false;

		//19行の列
		pbs=new MyPbox[19][];

		//分割盤面列
		upbs=new MyPbox[4][];

		//オリジナル番号列
		unpbs=new MyPbox[19];

		//オリジナル番号行
		lnpbs=new MyPbox[19];

		//コピーボタン用
		cps=new MyButton[4][];

		//分割盤面6面
		mpbs1=new MyPbox[19][];
		mpbs2=new MyPbox[19][];
		mpbs3=new MyPbox[19][];
		mpbs4=new MyPbox[19][];
		mpbs5=new MyPbox[19][];
		mpbs6=new MyPbox[19][];
		
		//画像全体用
		mpb1=new PictureBox[30];
		//座標表示用
		mpba=new PictureBox[19];
		mpbn=new PictureBox[19];
		mpbk=new PictureBox[19];

		//白黒画像用
		mpbb=new PictureBox[32];
		mpbw=new PictureBox[32];

		//全棋譜文字列配列
		kfs=new string[1000];

		//打ち込み棋譜文字列配列
		ukfs=new string[1000];

		//全棋譜記号配列
		k00s=new string[1000];
		bk00s=new string[6];

		//棋譜番号
		kfidxs=new int[6];

		//座標表示
		nvcs=new int[6];

		//全棋譜タイトル文字列配列
		txs=new TextBox[6];

		//手数付き棋譜文字列配列
		nkfs=new string[6];	
	
		//開始手数
		fms=new int[6];	

		//終了手数
		tos=new int[6];	
	
		//該当各番号の列
		cols=new int[6][];

		//該当各番号の行
		rows=new int[6][];

		//同じ座標の番号（次の手）
		sams=new int[6][];

		//各ラベル配列
		lbls=new Label[6][];

		//棋譜記号
		k00="";

		//実行中のモジュール格納パス
		curpath=System.IO.Path.GetDirectoryName(Application .ExecutablePath);

		for(i=0;i<30;i++){ 
			mpb1[i]=new PictureBox();
		}

		navicd=0;

		//座標表示初期化
		for(i=0;i<19;i++){ 
			mpba[i]=new PictureBox();
			mpbn[i]=new PictureBox();
			mpbk[i]=new PictureBox();

			//アルファベット用
			mpba[i].Image=Image.FromFile(fm2+"nva"+(i+1)+".gif");

			//数字用
			mpbn[i].Image=Image.FromFile(fm2+"nvn"+(i+1)+".gif");

			//漢数字用
			mpbk[i].Image=Image.FromFile(fm2+"nvk"+(i+1)+".gif");
		}

		//白黒画像初期化
		for(i=0;i<32;i++){ 
			mpbb[i]=new PictureBox();
			mpbw[i]=new PictureBox();
			// Slot 0 of each set is loaded from its own files; slots 1–31 hold the numbered
			// images.
			if(i==0){
				mpbb[i].Image=Image.FromFile(fm2+"cuw.gif");
				mpbw[i].Image=Image.FromFile(fm2+"cub.gif");
			}
			else
			{
				mpbb[i].Image=Image.FromFile(getMfnm(i,"b"));
				mpbw[i].Image=Image.FromFile(getMfnm(i,"w"));
			}
		}

		//座標表示ボタン生成
		nvs=new MyButton[4];
		// Yidx 0–3 becomes navicd in nv_up and indexes nvc for the caption.
		for(i=0;i<4;i++){
			nvs[i]=new MyButton();

			nvs[i].Left=573;
			nvs[i].Top=458+42*i;
			nvs[i].Width=45;
			nvs[i].Height=35;
			nvs[i].Xidx=0;
			nvs[i].Yidx=i;
			nvs[i].Visible=true;
			nvs[i].Text=nvc[i];
			nvs[i].Click+=new EventHandler(nv_up);
			this.Controls.Add(nvs[i]);
		}

		//各部品初期化
		for(j=0;j<3;j++){
			//テキスト
			txs[j]=new TextBox();

			// The left column allows 350 characters and the right column 110.
			txs[j].Left=234;
			txs[j].Top=0+j*60;
			txs[j].Multiline=true;
			txs[j].Size = new System.Drawing.Size(180, 57);
			txs[j].Text="";
			txs[j].TabIndex=53+j;
			txs[j].MaxLength=350;
			this.Controls.Add(txs[j]);

			//テキスト
			txs[j+3]=new TextBox();

			txs[j+3].Left=439;
			txs[j+3].Top=0+j*60;
			txs[j+3].Multiline=true;
			txs[j+3].Size = new System.Drawing.Size(180, 57);
			txs[j+3].Text="";
			txs[j+3].TabIndex=56+j;
			txs[j+3].MaxLength=110;
			this.Controls.Add(txs[j+3]);

			lbls[j]=new Label[6];
			
			for(i=0;i<3;i++){
				lbls[j][i]=new Label();
				lbls[j][i].Left=209;
				lbls[j][i].Top=0+i*60+j*20;
				lbls[j][i].Size=new System.Drawing.Size(25,20);
				if(j==0) lbls[j][i].Text=""+(i+1);
				this.Controls.Add(lbls[j][i]);

				lbls[j][i+3]=new Label();
				lbls[j][i+3].Left=414;
				lbls[j][i+3].Top=0+i*60+j*20;
				lbls[j][i+3].Size=new System.Drawing.Size(25,20);
				if(j==0) lbls[j][i+3].Text=""+(i+4);
				this.Controls.Add(lbls[j][i+3]);
			}
		}

		
		//コピーボタン用
		for(i=0;i<1;i++){
			// Xidx runs 1–6; copy_ban subtracts 1 to index the per-board arrays.
			cps[i]=new MyButton[6];
			for(j=0;j<6;j++){
			cps[i][j]=new MyButton();
			
			cps[i][j].Left=220+65*j;
			cps[i][j].Top=60*3+5;
			cps[i][j].Width=60;
			cps[i][j].Height=20;
			cps[i][j].Xidx=j+1;
			cps[i][j].Yidx=i;
			cps[i][j].Visible=true;
			if(i==0){
				cps[i][j].Text=""+(j+1)+"にコピー";
				cps[i][j].Click+=new EventHandler(copy_ban);
			}
			this.Controls.Add(cps[i][j]);
			}
		}

		//各局面インデックス初期化
		for(j=0;j<6;j++){ 
			// -1 marks an empty board; printing and saving skip it.
			kfidxs[j]=-1;
		}

		//座標表示
		for(j=0;j<6;j++){ 
			nvcs[j]=0;
		}

		//棋譜位置初期化
		for(j=0;j<6;j++){ 
			nkfs[j]="";
		}

		//手数位置初期化
		for(j=0;j<6;j++){ 
			fms[j]=-1;
		}	

		//終了手数位置初期化
		for(j=0;j<6;j++){ 
			tos[j]=-1;
		}	

		//該当局面座標初期化
		for(j=0;j<6;j++){ 
			cols[j]=new int[32];
			rows[j]=new int[32];
			sams[j]=new int[32];		
			samsinit(j);
		}

		//白黒画像初期化
		try{
			// Slots i*3, i*3+1 and i*3+2 hold b, n and w, matching getPos2.
			for(i=0;i<10;i++){ 
				mpb1[i*3].Image=Image.FromFile(getFnm(i,"b"));
				mpb1[i*3+1].Image=Image.FromFile(getFnm(i,"n"));
				mpb1[i*3+2].Image=Image.FromFile(getFnm(i,"w"));
			}

			//19行19列生成
			for(j=0;j<19;j++){ 
				pbs[j]=new MyPbox[19];

				mpbs1[j]=new MyPbox[19];
				mpbs2[j]=new MyPbox[19];
				mpbs3[j]=new MyPbox[19];
				mpbs4[j]=new MyPbox[19];
				mpbs5[j]=new MyPbox[19];
				mpbs6[j]=new MyPbox[19];

				for(i=0;i<19;i++){ 
					pbs[j][i]=new MyPbox();

					pbs[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;

					// Tiles are 12 px wide but placed 11 px apart, and odd rows are moved 1 px
					// right. The main board sits at (309,418); boards 1–3 are at x 0 and boards
					// 4–6 at x 618, with tops 0, 209 and 418.
					pbs[j][i].Left=309+j*11+i%2;
					pbs[j][i].Top=418+i*11;
					pbs[j][i].Width=12;
					pbs[j][i].Height=12;
					pbs[j][i].Visible=true;
					this.Controls.Add(pbs[j][i]);

					mpbs1[j][i]=new MyPbox();
					mpbs1[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;
					mpbs1[j][i].Left=j*11+i%2;
					mpbs1[j][i].Top=i*11;
					mpbs1[j][i].Width=12;
					mpbs1[j][i].Height=12;
					mpbs1[j][i].Visible=true;
					this.Controls.Add(mpbs1[j][i]);

					mpbs2[j][i]=new MyPbox();
					mpbs2[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;
					mpbs2[j][i].Left=j*11+i%2;
					mpbs2[j][i].Top=209+i*11;
					mpbs2[j][i].Width=12;
					mpbs2[j][i].Height=12;
					mpbs2[j][i].Visible=true;
					this.Controls.Add(mpbs2[j][i]);

					mpbs3[j][i]=new MyPbox();
					mpbs3[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;
					mpbs3[j][i].Left=j*11+i%2;
					mpbs3[j][i].Top=418+i*11;
					mpbs3[j][i].Width=12;
					mpbs3[j][i].Height=12;
					mpbs3[j][i].Visible=true;
					this.Controls.Add(mpbs3[j][i]);

					mpbs4[j][i]=new MyPbox();
					mpbs4[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;
					mpbs4[j][i].Left=618+j*11+i%2;
					mpbs4[j][i].Top=0+i*11;
					mpbs4[j][i].Width=12;
					mpbs4[j][i].Height=12;
					mpbs4[j][i].Visible=true;
					this.Controls.Add(mpbs4[j][i]);

					mpbs5[j][i]=new MyPbox();
					mpbs5[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;
					mpbs5[j][i].Left=618+j*11+i%2;
					mpbs5[j][i].Top=209+i*11;
					mpbs5[j][i].Width=12;
					mpbs5[j][i].Height=12;
					mpbs5[j][i].Visible=true;
					this.Controls.Add(mpbs5[j][i]);

					mpbs6[j][i]=new MyPbox();
					mpbs6[j][i].Image=mpb1[getPos(j,i)*3+getPos2("n")].Image;
					mpbs6[j][i].Left=618+j*11+i%2;
					mpbs6[j][i].Top=418+i*11;
					mpbs6[j][i].Width=12;
					mpbs6[j][i].Height=12;
					mpbs6[j][i].Visible=true;
					this.Controls.Add(mpbs6[j][i]);
				}

				// The label row above and the label column to the left of the main board.
				unpbs[j]=new MyPbox();

				unpbs[j].Left=309+j*11;
				unpbs[j].Top=406;
				unpbs[j].Width=12;
				unpbs[j].Height=12;
				unpbs[j].Visible=true;
				this.Controls.Add(unpbs[j]);

				lnpbs[j]=new MyPbox();
				lnpbs[j].Left=297;
				lnpbs[j].Top=418+j*11;
				lnpbs[j].Width=12;
				lnpbs[j].Height=12;
				lnpbs[j].Visible=true;
				this.Controls.Add(lnpbs[j]);
			}

			//4*19生成
			for(j=0;j<4;j++){
				upbs[j]=new MyPbox[19];
				for(i=0;i<19;i++){
					upbs[j][i]=new MyPbox();

					upbs[j][i].Image=null;

					upbs[j][i].Left=522+j*11+i%2;
					upbs[j][i].Top=418+i*11;
					upbs[j][i].Width=12;
					upbs[j][i].Height=12;
					upbs[j][i].Visible=true;
					this.Controls.Add(upbs[j][i]);
				}
			}
		}catch(FileNotFoundException ex){
			strQuote = ex.ToString().Split('\r');
			MessageBox.Show(this, strQuote[0], "エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			imger=true;
		}

		//引数テキストが入ってたら棋譜表示する
		if(dfnm!=""){
			igoread(dfnm);
		}

		//タイトルひょうじ
		this.Text=Application.ProductName;

	}

	//入力局面ブラウザ表示 
	protected void brwbtn_Click(object sender, System.EventArgs e)
	{
		if(getLc()){
			// kf is appended as is to the query; getLc chooses between a local and a remote
			// address.
			System.Diagnostics.Process.Start("http://localhost/kentou/?kf="+kf);
		}
		else{
		System.Diagnostics.Process.Start("http://kifu-viewer.example/kentou/?kf="+kf);
		}
	}

	//棋譜リストから直近棋譜文字列へ
	protected void kflist_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		// SelectedIndex is -1 when the list is cleared or nothing is selected.
		if(kflist.SelectedIndex<0) return;
		kf=kfs[kflist.SelectedIndex];
		telist.Items.Clear();
		upBan(0);
		k00=k00s[kflist.SelectedIndex];
	}

	//棋譜を開く
	protected void fopen_Click(object sender, System.EventArgs e)
	{
		//棋譜を開くダイアログを表示する
		this.ofd.Filter = "テキスト(*.txt)|*.txt";
		this.ofd.DefaultExt="txt";
		DialogResult dlgrslt;
		//OKボタンがクリックされたとき、選択されたファイルを読み取り専用で開く
		dlgrslt = ofd.ShowDialog();//ダイアログを表示する
		if (dlgrslt == DialogResult.OK) 	{
			this.igoread(ofd.FileName);
		}
	}

	//Undoリストから棋譜文字列へ
	protected void telist_SelectedIndexChanged(object sender, System.EventArgs e)
	{
		if(telist.SelectedIndex<0) return;
		// Entry n shows ukfs[n+1], the position just after numbered move n+1 (see upBan).
		kf=ukfs[telist.SelectedIndex+1];
		upBan(0);
	}

	//各局面を取得
	protected MyPbox[][] getpb(int pbsidx){
		// Any other value, including 0 and 7, returns the main board.
		if(pbsidx==1)   return mpbs1;
		if(pbsidx==2)   return mpbs2;
		if(pbsidx==3)   return mpbs3;
		if(pbsidx==4)   return mpbs4;
		if(pbsidx==5)   return mpbs5;
		if(pbsidx==6)   return mpbs6;
		return  pbs;
	}
	//棋譜ファイル読み込み
	protected void igoread(string igofnm){
		String igoc;
		Encoding enc=Encoding.GetEncoding("Shift_JIS");
		int cnt;
		string[] optn;
		// Allows a–h, j–u, digits and parentheses, so "p" (pass) and "u" (marker) pass the check
		// and "i" or "v" fail it.
		Regex regi=new Regex("^[a-hj-u0-9\\(\\)]+$");
		//リストボックスに読み込んだ棋譜ファイルを表示
		kflist.Items.Clear();
		//文字コードを指定して開く
		StreamReader sr = new StreamReader(igofnm,enc);
		//１行ずつ読み込みファイルの最後だったらnullが返る
		igoc=sr.ReadLine();
		cnt = 0;
		while (igoc!=null&&cnt<1000) {
			//リストに表示する
			char[] spChar={','};
			// A line must split into exactly two parts, so a key or title containing a comma
			// causes the line to be skipped.
			optn= igoc.Split(spChar);
			//2分割されて、棋譜になってるもののみ
			if(optn.Length==2&&optn[0].Length<=1000&&regi.IsMatch(optn[1])){
				kflist.Items.Add(optn[0]);

				//全棋譜文字列に代入
				kfs[cnt]=optn[1];

				//全棋譜記号代入
				setkeydata(optn[0],cnt);
				cnt++;
			}
			igoc=sr.ReadLine();
		}
		// At most 1000 records are read; later lines are ignored.
		kfcnt=cnt;

		//閉じる
		sr.Close();
	}

	//盤面のコピー
	protected void copy_ban(object sender, System.EventArgs e){
		int i,j,k,st_ucnt;
		string mvbw,sambw;
		// The sender is one of the cps buttons; Xidx-1 is the target board index.
		MyButton mb=(MyButton)sender;
		st_ucnt=0;
		if(kflist.SelectedIndex>-1){
			//リストから棋譜代入
			kf=kfs[kflist.SelectedIndex];
			telist.Items.Clear();
			// Clears the table so setCR inside upBan starts from empty slots.
			samsinit(mb.Xidx-1);

			//ECHOエリアを空
			res.Text="";

			//初期化
			for(k=0;k<4;k++){
				for(j=0;j<19;j++){
					upbs[k][j].Image=null;
				}
			}
	
			//upban呼び出し
			upBan(mb.Xidx);

			//目標棋譜変換
			i=0;
			// One row per slot with a later number, at most 19 rows.
			for(k=st_ucnt;k<32;k++){
				//無かったらやめる
				if(sams[mb.Xidx-1][k]>-1&&i<19){
					// Numbered move k is move fms+k overall, so an even total gives "w"; e.g.
					// fms=10, k=1 gives 11, so "b". Slot 0, the last move before the numbers, uses
					// the opposite rule.
					if((fms[mb.Xidx-1]+k)%2==0){
						mvbw="w";
					}
					else
					{
						mvbw="b";
					}
					if(k==0){
						if((fms[mb.Xidx-1]+k)%2==0){
							mvbw="b";
						}
						else
						{
							mvbw="w";
						}
					}
					if((fms[mb.Xidx-1]+sams[mb.Xidx-1][k])%2==0){
						sambw="w";
					}
					else
					{
						sambw="b";
					}

					// Columns: row label, column label, this number, and the later number on the
					// same point.
					upbs[0][i].Image=getLnimg(navicd,rows[mb.Xidx-1][k]);
					upbs[1][i].Image=getUnimg(navicd,cols[mb.Xidx-1][k]);
					upbs[2][i].Image=getNmimg(mvbw,k);
					upbs[3][i].Image=getNmimg(sambw,sams[mb.Xidx-1][k]);
					i++;
				}
			}

			//棋譜インデックス格納、約束手取得
			kfidxs[mb.Xidx-1]=kflist.SelectedIndex ;
			bk00s[mb.Xidx-1]=k00s[kflist.SelectedIndex];

			//座標表示保存
			nvcs[mb.Xidx-1]=navicd;

			//座標表示ラベル代入
			lbls[1][mb.Xidx-1].Text=nvct[navicd];
			lbls[2][mb.Xidx-1].Text=nvcl[navicd];

			//棋譜名セット
			txs[mb.Xidx-1].Text=setid2(kflist.Text,kf,mb.Xidx-1);
		}
	}

	//印刷データ送信
	protected void pdoc2_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e){
		int i,j,n,blockcnt;
		String mvbw,sambw;
		// Left margin 100 and top 70; boards and their tables are 340 px apart, and printed tiles
		// step 12 px.
		int pgap=100,wd,tri=0;
		int ahv=70;
		n=1;
		//盤面部分
		for(i=0;i<19;i++){
			for(j=0;j<19;j++){
				//手数付き4面
				if(kfidxs[0]!=-1)   e.Graphics.DrawImage(mpbs1[i][j].Image,pgap+i*12,ahv+j*12);
				if(kfidxs[1]!=-1)   e.Graphics.DrawImage(mpbs2[i][j].Image,pgap+i*12,ahv+340+j*12);
				if(kfidxs[2]!=-1)   e.Graphics.DrawImage(mpbs3[i][j].Image,pgap+i*12,ahv+680+j*12);
				if(kfidxs[3]!=-1)   e.Graphics.DrawImage(mpbs4[i][j].Image,pgap+340+i*12,ahv+j*12);
				if(kfidxs[4]!=-1)   e.Graphics.DrawImage(mpbs5[i][j].Image,pgap+340+i*12,ahv+340+j*12);
				if(kfidxs[5]!=-1)   e.Graphics.DrawImage(mpbs6[i][j].Image,pgap+340+i*12,ahv+680+j*12);
			}
		}
		//フォント初期化
		Font f = new Font("ＭＳ　ゴシック", 10,FontStyle.Regular);
		Font f2 = new Font("ＭＳ　ゴシック", 9,FontStyle.Regular);
		// i is the row and j the column on the page, so the board index is i+j*3.
		for(i=0;i<3;i++){
			//タイトル部分
			for(j=0;j<2;j++){
				wd=0;
				if(kfidxs[i+j*3]!=-1){ 
					// The header (frame image, "fms-tos" text and the slot 0 number) needs tos,
					// which only the marker step sets.
					if(tos[i+j*3]>-1)
					{
						//現在局面枠
						e.Graphics.DrawImage(getCurimg(fms[i+j*3]%2==0),pgap+j*340+252,ahv+228+((i)*340)-240);
						//開始手数表示
						e.Graphics.DrawString(fms[i+j*3]+"-"+tos[i+j*3],f2,Brushes.Black,new RectangleF(pgap+j*340+264,ahv+228+((i)*340)-240,65,15));
						//開始画像
						//現在局面色
						if(sams[i+j*3][0]>-1){
							if((fms[i+j*3]+sams[i+j*3][0])%2==0){
								sambw="w";
							}
							else
							{
								sambw="b";
							}
							e.Graphics.DrawImage(getNmimg(sambw,sams[i+j*3][0]),pgap+j*340+240,ahv+228+((i)*340)-240);
						}
					}
					//座標表示
					if(nvcs[i+j*3]>0){
						// Coordinate labels along the top and left of the board, in the style
						// saved for it.
						for(blockcnt=0;blockcnt<19;blockcnt++){
							e.Graphics.DrawImage(getUnimg(nvcs[i+j*3],blockcnt),pgap+j*340+12*blockcnt,ahv+228+((i)*340)-240);
							e.Graphics.DrawImage(getLnimg(nvcs[i+j*3],blockcnt),pgap+j*340-12,ahv+228+((i)*340)-12*(19-blockcnt));
						}
					}

					// n is 1, so slot 0 is left to the header; each later line is 12 px lower than
					// the one before.
					for(blockcnt=n;blockcnt<32;blockcnt++){
						//色画像の取得（赤if下段表示の方）
						if(sams[i+j*3][blockcnt]>-1){
							if((fms[i+j*3]+blockcnt)%2==0){
								mvbw="w";
							}
							else
							{
								mvbw="b";
							}
							if((fms[i+j*3]+sams[i+j*3][blockcnt])%2==0){
								sambw="w";
							}
							else
							{
								sambw="b";
							}
							//座標判定
							if(nvcs[i+j*3]>0){
								e.Graphics.DrawImage(getLnimg(nvcs[i+j*3],rows[i+j*3][blockcnt]),pgap+j*340+240,ahv+228+((i)*340)-226+12*wd);
								e.Graphics.DrawImage(getUnimg(nvcs[i+j*3],cols[i+j*3][blockcnt]),pgap+j*340+252,ahv+228+((i)*340)-226+12*wd);
							}

							//次
							e.Graphics.DrawImage(getNmimg(mvbw,blockcnt),pgap+j*340+264,ahv+228+((i)*340)-226+12*wd);
							//原局面
							e.Graphics.DrawImage(getNmimg(sambw,sams[i+j*3][blockcnt]),pgap+j*340+276,ahv+228+((i)*340)-226+12*wd);
							//一個カウントUP
							wd++;
						}
					}
					// With more than 19 table lines the title box is narrowed to 228.
					tri=330;
					if(wd>19) tri=228; 
					//タイトル表示部分
					e.Graphics.DrawString(txs[i+j*3].Text,f,Brushes.Black,new RectangleF(pgap+j*340,ahv+228+ ((i)*340),tri,112));
				}
			}
		}
		f.Dispose();
		f2.Dispose();
	}

	//印刷ボタンプッシュ
	protected void button4_Click(object sender, System.EventArgs e)
	{
		res.Text="";
		string rn="";
		// Printing runs only if Rpc.getnm returns something other than "NG"; whatever it returns
		// is shown in res.
		Rpc rcl=new Rpc();
		this.pdlg.Document=this.pdoc2;
		DialogResult result = this.pdlg.ShowDialog();
		if ( result == DialogResult.OK ) {
			rn=rcl.getnm(this.user_id.Text,this.pass.Text,getLc(),curpath+"/license-info.xml",okurl);
			if(rn != "NG") {
				this.pdoc2.Print();
			}
			// The license file is deleted after every confirmed dialog, printed or not.
			File.Delete(curpath+"/license-info.xml");
		}
		res.Text=rn;
	}
	//user_idテキスト変更時
	protected void user_id_TextChanged(object sender, System.EventArgs e)
	{
		prtenable();
	}
	//passテキスト変更時
	protected void pass_TextChanged(object sender, System.EventArgs e)
	{
		prtenable();
	}
	//印刷ボタン制御
	protected void prtenable()
	{
		// Printing stays disabled until both the user ID and the password are filled in.
		if(this.user_id.Text != "" && this.pass.Text != "") {
			this.prtbtn.Enabled  = true;
		} else {
			this.prtbtn.Enabled  = false;
		}
	}
	//ユーザー登録ボタンプッシュ
	protected void utrkbtn_Click(object sender, System.EventArgs e)
	{
		// getLc chooses the local or the remote registration page.
		if(getLc()){
			System.Diagnostics.Process.Start("http://localhost/cgi-bin/print/index.html");
		}
		else{
			System.Diagnostics.Process.Start("https://secure.kifu-viewer.example/print/");
		}
	}
	//インスタンスの記録
	public virtual void inicom(){
	}

	/// <summary>
	/// Returns false here, so the remote addresses are used unless an override returns true.
	/// </summary>
	public virtual bool getLc()
	{
		return false;
	}
	//読み込んだ棋譜記号整形処理
	public virtual void setkeydata(String key,int idx){
		// With "|" in the key the first part becomes the key; e.g. "abc-1|My game" gives "abc-1".
		// A single part is kept only if it is letters, digits, "-" and "_"; "My game" gives ""
		// because of the space.
		Regex reg5=new Regex("^[a-zA-Z0-9\\-_]+$");
		string [] optnf;
		char[] spChar={'|'};
		optnf= key.Split(spChar); 

		if(optnf.Length>1){
			//printでは組合せは使わない
			k00=optnf[0];
		}
		else
		{
			if(optnf.Length==1){

				//英数字と-,_だけであることをチェック
				if(reg5.IsMatch(optnf[0])){
					k00=optnf[0];
				}
				else
				{
					k00="";
				}
			}
		}
		// The result is also left in the shared k00 field.
		k00s[idx]=k00;
	}
	//棋譜名を取得
	public virtual string setid2(string key,string kf,int bid){
		// The counterpart of setkeydata: "abc-1|My game" gives "My game", a lone "My game" is
		// returned, and a lone "abc-1" gives "".
		Regex reg5=new Regex("^[a-zA-Z0-9\\-_]+$");
		string [] optnf;
		char[] spChar={'|'};
		optnf= key.Split(spChar);  
		//printでは組合せ使わない
		if(optnf.Length>1) return optnf[optnf.Length-1];
		else
		{
			if(optnf.Length==1){

				//英数字と-,_だけでなければ棋譜名とする
				if(!reg5.IsMatch(optnf[0])){
					return optnf[0];
				}
			}
		}
		return "";
	}
	//座標系更新
	protected void nv_up(object sender, System.EventArgs e)
	{
		int i;
		MyButton tnvs=(MyButton)sender;

		// Yidx 0–3 becomes the coordinate style for later copies and for the main board labels.
		navicd=tnvs.Yidx;
		for(i=0;i<19;i++){
			unpbs[i].Image=getUnimg(navicd,i);
			lnpbs[i].Image=getLnimg(navicd,i);
		}
	}
	private Image getUnimg(int nvcd,int nidx){
		// Column labels: 0 gives none, 1 letters, 2 kanji numerals, any other value digits.
		if(nvcd==0){
			return null;
		}
		else
		{
			if(nvcd==1){
				return mpba[nidx].Image;
			}
			else
			{
			if(nvcd==2){
				return mpbk[nidx].Image;
			}
			else
			{
				return mpbn[nidx].Image;
			}
			}
		}
	}
	private Image getLnimg(int nvcd,int nidx){
		// Row labels: 1 gives digits in reverse order, so row 0 at the top shows 19; 2 gives
		// digits; any other value gives kanji.
		if(nvcd==0){
			return null;
		}
		else
		{
			if(nvcd==1){
				return mpbn[18-nidx].Image;
			}
			else
			{
				if(nvcd==2){
					return mpbn[nidx].Image;
				}
				else
				{
					return mpbk[nidx].Image;
				}
			}
		}
	}
	private Image getCurimg(bool blk){
		// Picks slot 0 of the black or white set by the parity passed in.
		if(blk){
			return mpbb[0].Image;
		}
		else{ 
			return mpbw[0].Image;
		}
	}

	private void fsave_Click(object sender, System.EventArgs e)
	{
		int i;
		byte[] strData;
		Encoding enc = Encoding.GetEncoding("Shift_JIS");

		//保存ダイアログを表示する
		this.sfd.Filter = "テキスト(*.txt)|*.txt";
		this.sfd.DefaultExt="txt";
		DialogResult dlgrslt;
		//OKボタンがクリックされたとき、選択されたファイルに書き込む
		dlgrslt = sfd.ShowDialog();
		
		if (dlgrslt == DialogResult.OK){
			// FileMode.Create replaces an existing file.
			FileStream fileStream = new FileStream(sfd.FileName , System .IO .FileMode.Create );
			//6面分
			for(i=0;i<6;i++){
				if(kfidxs[i]!=-1){
					// Writes "key|start|title,moves"; on reopening, setkeydata takes the key and
					// setid2 the title, but a title containing a comma makes igoread skip the
					// line.
					strData = enc.GetBytes(bk00s[i]+"|"+fms[i]+"|"+txs[i].Text+","+nkfs[i]+"\r\n");
					fileStream.Write(strData, 0, strData.Length);
				}
			}
			fileStream.Close();
		}
	}

	private void maruc_CheckedChanged(object sender, System.EventArgs e)
	{
		// Both branches redraw the selected record on the main board; 7 is drawn there just like
		// 0.
		if(maruc.Checked){
			maru=true;
			telist.Items.Clear();
			if(kflist.SelectedIndex>-1){
				kf=kfs[kflist.SelectedIndex];
				upBan(7);
			}
		}
		else
		{
			maru=false;
			telist.Items.Clear();
			if(kflist.SelectedIndex>-1){
				kf=kfs[kflist.SelectedIndex];
				upBan(0);
			}
		}
	}


	/// <summary>
	/// アプリケーションのメイン エントリ ポイントです。
	/// </summary>
	[STAThread]
	static void Main(string[] args) 
	{
		// Any number of arguments other than one leaves dfnm empty, so no file is loaded at start.
		string dfnm="";
		if(args.Length==1) dfnm=args[0];
		Application.Run(new alretix(dfnm));
	}

}


}

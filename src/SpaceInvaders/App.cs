/*
 * Starts the game: it sets DPI awareness, finds the store flag and working folder, picks the UI
 * culture from the arguments and loads settings, then fills the shared sprite and sound lists
 * before showing the main window. Convert recolours sprites that are opaque white. The two MP3
 * sounds are copied from resources into the working folder by ResourceFile and ReadBinaryData, and
 * are then opened from that file path.
 */
using ControlLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using static SpaceInvaders.Properties.Resources;
using Color = System.Windows.Media.Color;

namespace SpaceInvaders
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		public static string WorkPath { get; private set; } = string.Empty;
		public static bool StoreApp { get; private set; } = false;
		public static VersionInfo VerInfo { get; private set; } = new VersionInfo(Assembly.GetExecutingAssembly());

		/// <summary>
		/// Shared by the game; opened in OnStartup only when the matching MP3 exists in WorkPath.
		/// </summary>
		public static MciPlayer soundUFO { get; private set; } = new MciPlayer("UFO");
		public static MciPlayer soundBOMB { get; private set; } = new MciPlayer("BOMB");
		public static List<SoundPlayer> soundList { get; private set; } = [];

		private readonly string PackDll = "pack://application:,,,/Resources;component/";
		private static List<BitmapSource> _imgList = [];
		/// <summary>
		/// Casts the imgNo value straight to a list index, so the result depends on the Add order
		/// in OnStartup.
		/// </summary>
		public static BitmapSource ImgList(imgNo i) => _imgList[(int)i];

		// アプリケーション開始
		protected override void OnStartup(StartupEventArgs e)
		{
			// Set before base.OnStartup and any window, since the process DPI awareness applies
			// only to windows created after it is set.
			Win32API.SetProcessDpiAwarenessContext(Win32API.DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2);
			base.OnStartup(e);

			// The executable path from the first command-line element decides StoreApp, and the
			// appID it outputs picks the working folder.
			StoreApp = Libs.GetStoreLocal(Environment.GetCommandLineArgs()[0], "STORE_PACKAGE_ID", out string appID);
			WorkPath = AssemblyData.GetFilePath(Assembly.GetExecutingAssembly(), appID);

			// 言語指定
			string lang = string.Empty;
			// Case-insensitive, and the last recognised switch wins; with none, lang stays empty
			// and is passed on as is.
			foreach (string arg in e.Args)  {
				switch (arg.ToLower()) {
				case "/ja": lang = "ja-JP"; break;
				case "/en": lang = "en-US"; break;
				}
			}
			SpaceInvaders.Properties.Resources.Culture = Lang.SetCultureInfo(lang);

			// データ読み込み
			SpaceInvaders.Properties.Settings.Default.LoadSetting();

			//画像
			_imgList.Add(Convert("inv_ufo.png", Colors.Red));
			// Each Add's position is the index ImgList reads, so reordering these lines changes
			// which sprite every imgNo value returns.
			_imgList.Add(Convert("inv_1_1.png", Colors.Cyan));
			_imgList.Add(Convert("inv_1_2.png", Colors.Cyan));
			_imgList.Add(Convert("inv_2_1.png", Colors.Cyan));
			_imgList.Add(Convert("inv_2_2.png", Colors.Cyan));
			_imgList.Add(Convert("inv_2_2.png", Colors.Magenta));
			_imgList.Add(Convert("inv_2_1.png", Colors.Magenta));
			_imgList.Add(Convert("inv_3_1.png", Colors.Magenta));
			_imgList.Add(Convert("inv_3_2.png", Colors.Magenta));
			_imgList.Add(Convert("inv_3_2.png", Colors.Yellow));
			_imgList.Add(Convert("inv_3_1.png", Colors.Yellow));
			_imgList.Add(Convert("DfBlock.png", Colors.Silver));
			_imgList.Add(Convert("own_air.png", Colors.SkyBlue));
			_imgList.Add(Convert("own_bullet.png", Colors.White));
			_imgList.Add(Convert("own_bullet_b.png", Colors.Red));
			_imgList.Add(Convert("exp.png", Colors.Gold));
			_imgList.Add(Convert("exp.png", Colors.HotPink));
			_imgList.Add(Convert("enm_b_1.png", Colors.BlueViolet));
			_imgList.Add(Convert("enm_b_2.png", Colors.BlueViolet));
			_imgList.Add(Convert("enm_b_b_exp.png", Colors.Fuchsia));

			//サウンド
			StreamResourceInfo si;
			si = GetResourceStream(new Uri(PackDll + "Sound/shoot1.wav"));
			soundList.Add(new SoundPlayer(si.Stream));
			si = GetResourceStream(new Uri(PackDll + "Sound/shoot2.wav"));
			soundList.Add(new SoundPlayer(si.Stream));

			string filename;
			filename = Path.Combine(WorkPath, "ufo.mp3");
			// An existing copy is reused; otherwise the resource is extracted, and if that fails
			// the player stays unopened.
			if (File.Exists(filename) || ResourceFile(new Uri(PackDll + "Sound/ufo.mp3"), filename)) {
				soundUFO.Open(filename);
			}
			filename = Path.Combine(WorkPath, "bomb.mp3");
			if (File.Exists(filename) || ResourceFile(new Uri(PackDll + "Sound/bomb.mp3"), filename)) {
				soundBOMB.Open(filename);
			}

			// メインウィンドウを開く
			MainWindow dlg = new();
			dlg.Show();
		}

		// データファイル読込
		public bool ResourceFile(Uri uri, string file)
		{
			// Any exception, from a missing resource or a failed write, becomes false instead of
			// ending startup.
			try {
				// 内部リソースをファイルに出力
				StreamResourceInfo si = GetResourceStream(uri);
				var data = ReadBinaryData(si.Stream);   // データ読込
				File.WriteAllBytes(file, data);         // データ書込
			}
			catch (Exception) {
				return false;
			}
			return true;
		}

		// ストリーム→バイナリ読込
		public byte[] ReadBinaryData(Stream st)
		{
			// Copies in 32 KB chunks until Read returns zero; a 70 KB stream typically takes reads
			// of 32, 32 and 6 KB.
			byte[] data = new byte[32 * 1024];
			using (MemoryStream ms = new()) {
				while (true) {
					int size = st.Read(data, 0, data.Length);
					if (size <= 0) {
						break;
					}
					ms.Write(data, 0, size);
				}
				return ms.ToArray();
			}
		}

		// 画像変換
		public BitmapSource Convert(string path, Color newColor)
		{
			WriteableBitmap wbmp = new(BitmapFrame.Create(new Uri(PackDll + "Image/" + path)));
			if (newColor.Equals(Colors.White)) {
				return wbmp;
			}

			Int32Rect rect = new Int32Rect(0, 0, wbmp.PixelWidth, wbmp.PixelHeight);
			int formatBits = wbmp.Format.BitsPerPixel;
			// Rounds bits up to whole bytes: 32 bits per pixel gives 4; the loop then reads four
			// bytes per pixel in B, G, R, A order.
			int formatBytes = (formatBits + 7) / 8;
			int rowBytes = wbmp.PixelWidth * formatBytes;
			int size = rowBytes * wbmp.PixelHeight;
			byte[] srcBuffer = new byte[size];
			byte[] dstBuffer = new byte[size];
			wbmp.CopyPixels(srcBuffer, rowBytes, 0);
			wbmp.CopyPixels(dstBuffer, rowBytes, 0);

			for (int y = 0; y < wbmp.PixelHeight; y++) {
				for (int x = 0; x < wbmp.PixelWidth; x++) {
					int p = x * formatBytes + y * rowBytes;
					byte b = srcBuffer[p + 0];
					byte g = srcBuffer[p + 1];
					byte r = srcBuffer[p + 2];
					Color srcColor = Color.FromArgb(srcBuffer[p + 3], r, g, b);

					// Only opaque white (all four bytes 255) is replaced; with Cyan the bytes
					// become 255, 255, 0, 255 in B, G, R, A order, and other pixels are kept.
					if (srcColor.Equals(Colors.White)) {
						dstBuffer[p + 0] = newColor.B;
						dstBuffer[p + 1] = newColor.G;
						dstBuffer[p + 2] = newColor.R;
						dstBuffer[p + 3] = newColor.A;
					}
				}
			}
			wbmp.WritePixels(rect, dstBuffer, rowBytes, 0);
			return wbmp;
		}

		/// <summary>
		/// Refills the shared VerInfo on each call, choosing the listed page by StoreApp, and shows
		/// the dialog for the given window handle.
		/// </summary>
		public static void AboutDlg(nint hwnd)
		{
			// About Dialog
			string appURL = StoreApp ? "https://blog.example/article/Invaders.html" :
				"https://downloads.example/soft/game/invaders.html";    // 掲載先
			VerInfo.Title = AppName + " Version " + VerInfo.VersionStr;	// アプリ名 + バージョン
			VerInfo.VectorUrl = appURL;     // 掲載先
			VerInfo.Copyright = "Copyright 2019-2026.";	// 著作権表示
			VerInfo.IconImage = new BitmapImage(new Uri("pack://application:,,,/Resources/SpaceInvaders.ico"));
			VerInfo.DarkMode = true;            // ダークモード
			VerInfo.AutoMode = false;               // オートモード
			AboutDialog dlg = new(VerInfo);
			dlg.Show3(hwnd, null);
		}
	}
}

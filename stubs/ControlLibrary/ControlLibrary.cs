// 代替品：非公開の ControlLibrary のうち、呼ばれる部分だけの簡易版
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// Win32 API
	/// </summary>
	public static class Win32API
	{
		public const nint DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2 = -4;

		[DllImport("user32.dll")]
		public static extern bool SetProcessDpiAwarenessContext(nint value);
	}

	/// <summary>
	/// 共通ルーチン
	/// </summary>
	public static class Libs
	{
		// ストアアプリとして起動したか
		public static bool GetStoreLocal(string exePath, string packageID, out string appID)
		{
			appID = exePath.Contains(@"\WindowsApps\", StringComparison.OrdinalIgnoreCase) ? packageID : string.Empty;
			return appID != string.Empty;
		}
	}

	/// <summary>
	/// アセンブリ情報
	/// </summary>
	public static class AssemblyData
	{
		// ユーザーデータフォルダ（無ければ作成）
		public static string GetFilePath(Assembly asm, string appID)
		{
			string name = appID == string.Empty ? asm.GetName().Name : appID;
			return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name)).FullName;
		}
	}

	/// <summary>
	/// 言語設定
	/// </summary>
	public static class Lang
	{
		public static CultureInfo SetCultureInfo(string lang)
		{
			CultureInfo ci = lang == string.Empty ? CultureInfo.InstalledUICulture : new(lang);
			CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = ci;
			return ci;
		}
	}

	/// <summary>
	/// バージョン情報
	/// </summary>
	public class VersionInfo(Assembly asm)
	{
		public string VersionStr { get; } = asm.GetName().Version.ToString(3);
		public string Title { get; set; }
		public string VectorUrl { get; set; }
		public string Copyright { get; set; }
		public ImageSource IconImage { get; set; }
		public bool DarkMode { get; set; }
		public bool AutoMode { get; set; }
	}

	/// <summary>
	/// MCI によるサウンド再生
	/// </summary>
	public class MciPlayer(string alias)
	{
		[DllImport("winmm.dll", CharSet = CharSet.Unicode)]
		private static extern int mciSendString(string command, nint buffer, int size, nint callback);

		public void Open(string file) => mciSendString($"open \"{file}\" type mpegvideo alias {alias}", 0, 0, 0);
		public void Play() => mciSendString($"play {alias} from 0", 0, 0, 0);
		public void Stop() => mciSendString($"stop {alias}", 0, 0, 0);
	}

	/// <summary>
	/// バージョン情報ダイアログ
	/// </summary>
	public class AboutDialog(VersionInfo info)
	{
		public void Show3(nint hwnd, Window owner)
		{
			owner ??= (Window)HwndSource.FromHwnd(hwnd).RootVisual;
			MessageBox.Show(owner, info.Title + "\n" + info.VectorUrl + "\n" + info.Copyright, info.Title);
		}
	}
}

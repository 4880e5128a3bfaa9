/*
 * Geometry helpers for elements on a Canvas, each working from Canvas.Left and Top plus explicit
 * Width and Height.
 */
using System.Windows;
using System.Windows.Controls;

namespace SpaceInvaders
{
	/// <summary>
	/// ゲームメインロジック共有ルーチン
	/// </summary>
	public class GameUtil
	{
		/// <summary>
		/// オブジェクト同士の当たり判定用関数（射程範囲）
		/// </summary>
		/// <param name="a">オブジェクト１</param>
		/// <param name="b">オブジェクト２</param>
		/// <returns>True=衝突している</returns>
		public static bool IsCollision(FrameworkElement a, FrameworkElement b)
		{
			// Centre distance is compared with half the summed sizes per axis; strict less-than
			// means left 0 and left 10 with width 10 give 10 against 10, so no hit. An unset value
			// gives NaN and false.
			double _x = System.Math.Abs(Canvas.GetLeft(a) + a.Width / 2 - (Canvas.GetLeft(b) + b.Width / 2));
			double _y = System.Math.Abs(Canvas.GetTop(a) + a.Height / 2 - (Canvas.GetTop(b) + b.Height / 2));
			double _w = (a.Width / 2 + b.Width / 2);
			double _h = (a.Height / 2 + b.Height / 2);
			return _x < _w && _y < _h;
		}

		/// <summary>
		/// Canvas に置いたコントロールの中央座標取得
		/// </summary>
		/// <param name="src">対象コンポーネント</param>
		/// <returns>中央座標</returns>
		public static Point GetCenter(FrameworkElement src)
		{
			double x = Canvas.GetLeft(src) + src.Width / 2;
			double y = Canvas.GetTop(src) + src.Height / 2;
			return new Point(x, y);
		}

		/// <summary>
		/// 指定のコントロールの中央に別のコントロールを持ってくる
		/// </summary>
		/// <param name="baseItem">基準コントロール</param>
		/// <param name="target">移動するコントロール</param>
		public static void SetCenter(FrameworkElement baseItem, FrameworkElement target)
		{
			// Moves the target only sideways; a base at left 100, width 40 centres at 120, so a
			// 10-wide target gets left 115.
			double baseX = Canvas.GetLeft(baseItem) + baseItem.Width / 2;
			Canvas.SetLeft(target, baseX - target.Width / 2);
		}
	}
}

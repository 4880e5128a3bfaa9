/*
 * Runs a Space Invaders–style game in a WPF window. A 16 ms DispatcherTimer calls Timer_Tick,
 * which refreshes the score line on every tick and, only while playing, moves the ship, UFO,
 * invader formation, enemy bullets and the player's single bullet. Sprites are Image elements on
 * canvas, tracked in the three lists and the ship/bullet/ufo fields, so removing one must update
 * both. Space on the title screen calls StartGame; GameOver clears the board and either returns to
 * the ranking or opens nameBox, whose Enter writes the name into the slot AddRanking returned and
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using SpaceInvaders.Properties;
using static SpaceInvaders.Properties.Resources;

namespace SpaceInvaders
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック（ゲーム本体）
	/// </summary>
	public partial class MainWindow : Window
	{
		private readonly Random rnd = new();
		/// <summary>
		/// Indexed by the row number kept in each invader's Tag: row 0 (top) gives 30, rows 1–2
		/// give 20, rows 3–4 give 10.
		/// </summary>
		private readonly int[] points = [30, 20, 20, 10, 10];  // 段ごとの得点
		private readonly List<Image> invaders = [], blocks = [], enemyBullets = [];
		private Image ship, bullet, ufo;
		private bool playing;
		/// <summary>
		/// dir is the formation's sideways step (±6 px), ufoDir is ±2 px per tick, frame toggles
		/// 0/1 for two-frame animation, step counts ticks between formation moves, and wait counts
		/// down the pause after a hit.
		/// </summary>
		private int score, lives, rank, dir, ufoDir, frame, step, wait;

		public MainWindow()
		{
			InitializeComponent();
			Title = AppName;
			// This constructor starts the timer at once, so no Start call or field is needed; the
			// tick is about 60 per second.
			new DispatcherTimer(TimeSpan.FromMilliseconds(16), DispatcherPriority.Normal, Timer_Tick, Dispatcher);
			ShowTitle();
		}

		// タイトル画面（ランキング表示）
		private void ShowTitle()
		{
			msg.Text = "RANKING\n\n" + string.Concat(Settings.Default.RankingList.Select((r, i) => $"{i + 1,2}  {r.score,6}  {r.name,-10}\n"))
				+ "\nPUSH SPACE KEY";
		}

		// スプライト生成
		private Image Sprite(imgNo n, double x, double y)
		{
			var src = App.ImgList(n);
			// The sprite is sized to the bitmap's pixel size, so it is shown 1:1.
			Image img = new() { Source = src, Width = src.PixelWidth, Height = src.PixelHeight };
			Canvas.SetLeft(img, x);
			Canvas.SetTop(img, y);
			canvas.Children.Add(img);
			return img;
		}

		// 爆発などを中央に少しの間表示
		private async void ShowEffect(imgNo n, Point center)
		{
			// The size is only known once the sprite exists, so it is created at 0,0 and then
			// centred on the point; being async void, the timer keeps running during the 250 ms
			// display.
			Image img = Sprite(n, 0, 0);
			Canvas.SetLeft(img, center.X - img.Width / 2);
			Canvas.SetTop(img, center.Y - img.Height / 2);
			await Task.Delay(250);
			canvas.Children.Remove(img);
		}

		private void Remove(List<Image> list, Image img)
		{
			list.Remove(img);
			canvas.Children.Remove(img);
		}

		private void RemoveUfo()
		{
			App.soundUFO.Stop();
			canvas.Children.Remove(ufo);
			// A null ufo lets Timer_Tick roll for a new one.
			ufo = null;
		}

		// ゲーム開始
		private void StartGame()
		{
			msg.Text = string.Empty;
			score = 0;
			lives = 3;
			// トーチカ
			for (int i = 0; i < 4; i++) {
				for (int y = 0; y < 3; y++) {
					for (int x = 0; x < 5; x++) {
						blocks.Add(Sprite(imgNo.BLOCK, 64 + i * 104 + x * 8, 330 + y * 8));
					}
				}
			}
			ship = Sprite(imgNo.OWN, 227, 400);
			NewWave();
			playing = true;
		}

		// インベーダー編隊
		private void NewWave()
		{
			for (int y = 0; y < 5; y++) {
				for (int x = 0; x < 11; x++) {
					// INV1_1 + y*2 is the first frame of row y's image pair; for example row 2,
					// column 3 is INV3_1 at (150, 116).
					Image inv = Sprite(imgNo.INV1_1 + y * 2, 48 + x * 34, 60 + y * 28);
					inv.Tag = y;
					invaders.Add(inv);
				}
			}
			dir = 6;
		}

		// ゲームオーバー
		private void GameOver()
		{
			playing = false;
			App.soundUFO.Stop();
			// Children is copied first because it cannot change while being enumerated; only Image
			// elements go, so the text controls stay.
			canvas.Children.OfType<Image>().ToList().ForEach(canvas.Children.Remove);
			invaders.Clear();
			blocks.Clear();
			enemyBullets.Clear();
			bullet = ufo = null;
			// -1 means the score missed the top ten, so there is no name to enter; otherwise rank
			// is kept for NameBox_KeyDown.
			rank = Settings.Default.AddRanking(score);
			if (rank < 0) {
				ShowTitle();
				return;
			}
			msg.Text = "GAME OVER\n\nENTER YOUR NAME";
			nameBox.Text = string.Empty;
			nameBox.Visibility = Visibility.Visible;
			nameBox.Focus();
		}

		// メインループ
		private void Timer_Tick(object sender, EventArgs e)
		{
			// RankingList is kept sorted high to low, so its first entry is the best stored score,
			// or 0 when it is empty.
			int hi = Math.Max(score, Settings.Default.RankingList.FirstOrDefault()?.score ?? 0);
			info.Text = $"SCORE {score,6}    HI-SCORE {hi,6}    LIVES {lives}";
			if (!playing) {
				return;
			}
			// 被弾後の待ち
			if (wait > 0) {
				// The 60-tick pause ends only when wait reaches zero; then the game either ends or
				// the ship reappears.
				if (--wait > 0) {
					return;
				}
				if (lives == 0) {
					GameOver();
					return;
				}
				ship.Visibility = Visibility.Visible;
			}

			// 自機
			double sx = Canvas.GetLeft(ship) + (Keyboard.IsKeyDown(Key.Right) ? 3 : 0) - (Keyboard.IsKeyDown(Key.Left) ? 3 : 0);
			Canvas.SetLeft(ship, Math.Clamp(sx, 4, canvas.Width - ship.Width - 4));
			// Only one player bullet can exist, so holding Space fires again as soon as the last
			// one is gone.
			if (Keyboard.IsKeyDown(Key.Space) && bullet == null) {
				bullet = Sprite(imgNo.OWN_BULLET, 0, Canvas.GetTop(ship) - 10);
				GameUtil.SetCenter(ship, bullet);
				App.soundList[0].Play();
			}

			// UFO
			if (ufo == null && rnd.Next(900) == 0) {
				ufoDir = rnd.Next(2) == 0 ? 2 : -2;
				ufo = Sprite(imgNo.UFO, ufoDir > 0 ? -32 : canvas.Width, 30);
				App.soundUFO.Play();
			} else if (ufo != null) {
				Canvas.SetLeft(ufo, Canvas.GetLeft(ufo) + ufoDir);
				if (Canvas.GetLeft(ufo) < -32 || Canvas.GetLeft(ufo) > canvas.Width) {
					RemoveUfo();
				}
			}

			// インベーダー（残りが少ないほど速い）
			if (++step >= invaders.Count / 4 + 2) {
				step = 0;
				frame ^= 1;
				// The test uses the next position; if any invader would pass the 4 px margin, this
				// move drops 12 px instead of stepping sideways, and dir is reversed for the next
				// one.
				bool edge = invaders.Exists(i => Canvas.GetLeft(i) + dir < 4 || Canvas.GetLeft(i) + i.Width + dir > canvas.Width - 4);
				if (edge) {
					dir = -dir;
				}
				foreach (Image inv in invaders) {
					Canvas.SetLeft(inv, Canvas.GetLeft(inv) + (edge ? 0 : dir));
					Canvas.SetTop(inv, Canvas.GetTop(inv) + (edge ? 12 : 0));
					inv.Source = App.ImgList(imgNo.INV1_1 + (int)inv.Tag * 2 + frame);
				}
				// 自機の高さで終わり
				if (invaders.Exists(i => Canvas.GetTop(i) + i.Height >= Canvas.GetTop(ship))) {
					lives = 0;
					wait = 60;
					return;
				}
			}

			// 敵弾
			if (enemyBullets.Count < 3 && rnd.Next(40) == 0) {
				// invaders is never empty here, because killing the last one calls NewWave at
				// once; any invader may shoot, not only the lowest.
				Image inv = invaders[rnd.Next(invaders.Count)];
				Image eb = Sprite(imgNo.ENM_BULLET1, 0, Canvas.GetTop(inv) + inv.Height);
				GameUtil.SetCenter(inv, eb);
				enemyBullets.Add(eb);
			}
			// The loop runs over a copy because Remove changes enemyBullets.
			foreach (Image eb in enemyBullets.ToList()) {
				Canvas.SetTop(eb, Canvas.GetTop(eb) + 3);
				eb.Source = App.ImgList(imgNo.ENM_BULLET1 + frame);
				Image blk = blocks.Find(b => GameUtil.IsCollision(eb, b));
				// A hit on the ship is checked before shields, and break ends the loop, so at most
				// one life is lost per tick.
				if (GameUtil.IsCollision(eb, ship)) {
					ShowEffect(imgNo.OWN_EXP, GameUtil.GetCenter(ship));
					App.soundBOMB.Play();
					lives--;
					wait = 60;
					ship.Visibility = Visibility.Hidden;
					Remove(enemyBullets, eb);
					break;
				}
				// A bullet stops at the first shield block it touches, destroying only that block,
				// or 8 px above the canvas bottom.
				if (blk != null || Canvas.GetTop(eb) + eb.Height >= canvas.Height - 8) {
					if (blk != null) {
						Remove(blocks, blk);
					}
					Remove(enemyBullets, eb);
					ShowEffect(imgNo.ENM_BULLET_B, GameUtil.GetCenter(eb));
				}
			}

			// 自機の弾
			if (bullet == null) {
				return;
			}
			Canvas.SetTop(bullet, Canvas.GetTop(bullet) - 8);
			Image hitInv = invaders.Find(i => GameUtil.IsCollision(bullet, i));
			Image hitBlk = blocks.Find(b => GameUtil.IsCollision(bullet, b));
			// Each tick the bullet hits at most one thing, in order: invader, then UFO, then
			// shield or the 24 px top limit.
			if (hitInv != null) {
				Remove(invaders, hitInv);
				ShowEffect(imgNo.EXP, GameUtil.GetCenter(hitInv));
				App.soundList[1].Play();
				score += points[(int)hitInv.Tag];
				if (invaders.Count == 0) {
					NewWave();
				}
			} else if (ufo != null && GameUtil.IsCollision(bullet, ufo)) {
				// Next(1, 4) gives 1–3, so a UFO is worth 100, 200 or 300.
				score += rnd.Next(1, 4) * 100;
				ShowEffect(imgNo.EXP, GameUtil.GetCenter(ufo));
				RemoveUfo();
			} else if (hitBlk != null || Canvas.GetTop(bullet) < 24) {
				if (hitBlk != null) {
					Remove(blocks, hitBlk);
				}
				ShowEffect(imgNo.OWN_BULLET_B, GameUtil.GetCenter(bullet));
			} else {
				// Nothing was hit, so the bullet stays for the next tick.
				return;
			}
			canvas.Children.Remove(bullet);
			bullet = null;
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// Only a fresh press starts a game, and only when no game is running and no name is
			// being entered.
			if (e.Key == Key.Space && !e.IsRepeat && !playing && !nameBox.IsVisible) {
				StartGame();
			}
		}

		// 名前入力（空欄は受け付けない）
		private void NameBox_KeyDown(object sender, KeyEventArgs e)
		{
			string name = nameBox.Text.Trim();
			// This runs for every key in the box; only Enter with non-blank text commits.
			if (e.Key == Key.Enter && name != string.Empty) {
				// The entry was inserted by AddRanking with no name; rank points at it.
				Settings.Default.RankingList[rank].name = name;
				Settings.Default.Save();
				nameBox.Visibility = Visibility.Hidden;
				// Focus goes back to the window so Window_KeyDown sees Space again.
				Focus();
				ShowTitle();
			}
		}

		private void About_Click(object sender, RoutedEventArgs e)
		{
			App.AboutDlg(new WindowInteropHelper(this).Handle);
		}
	}
}

namespace SpaceInvaders
{
	/// <summary>
	/// ランキングデータ
	/// </summary>
	public class Ranking
	{
		/// <summary>
		/// スコア
		/// </summary>
		public int score = 0;
		/// <summary>
		/// 記名
		/// </summary>
		public string name;
	}
}

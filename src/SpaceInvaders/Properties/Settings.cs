/*
 * Keeps the top-ten ranking as a user-scoped setting. Default is one synchronized shared instance,
 * LoadSetting reloads from storage and replaces a null list with an empty one, and AddRanking
 * keeps the list sorted high to low.
 */
using System.Collections.Generic;
using System.Configuration;

namespace SpaceInvaders.Properties
{
	/// <summary>
	/// ユーザー設定
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		public static Settings Default { get; } = (Settings)Synchronized(new Settings());

		[UserScopedSetting]
		public List<Ranking> RankingList
		{
			get => (List<Ranking>)this[nameof(RankingList)];
			set => this[nameof(RankingList)] = value;
		}

		// 設定読込
		public void LoadSetting()
		{
			Reload();
			RankingList ??= [];
		}

		// ランキング登録（順位を返す、圏外は -1）
		public int AddRanking(int score)
		{
			// Finds the first strictly lower score, so ties go below: adding 20 to [30, 20] gives
			// index 2.
			int rank = RankingList.FindIndex(r => r.score < score);
			if (rank < 0) {
				rank = RankingList.Count;
			}
			if (rank >= 10) {
				return -1;
			}
			RankingList.Insert(rank, new() { score = score });
			if (RankingList.Count > 10) {
				RankingList.RemoveAt(10);
			}
			return rank;
		}
	}
}

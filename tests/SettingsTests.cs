/*
 * xUnit tests. One test saves a random score through one Settings instance and reads it back
 * through a new one with LoadSetting. The other checks AddRanking's positions, tie placement, the
 * -1 for a score that misses a full list, and trimming to ten.
 */
using System;
using System.Linq;
using SpaceInvaders.Properties;
using Xunit;

namespace SpaceInvaders.Tests
{
	/// <summary>
	/// 設定とランキングのテスト
	/// </summary>
	public class SettingsTests
	{
		[Fact]
		public void SavedRankingIsLoadedAgain()
		{
			int score = Random.Shared.Next();
			new Settings { RankingList = [new() { score = score, name = "AAA" }] }.Save();
			Settings loaded = new();
			loaded.LoadSetting();
			Assert.Equal(score, Assert.Single(loaded.RankingList).score);
		}

		[Fact]
		public void AddRankingKeepsTopTenInOrder()
		{
			Settings settings = new() { RankingList = [] };
			Assert.Equal(0, settings.AddRanking(10));
			Assert.Equal(0, settings.AddRanking(30));
			Assert.Equal(1, settings.AddRanking(20));
			Assert.Equal(2, settings.AddRanking(20));   // 同点は下に入る
			for (int i = 0; i < 6; i++) {
				settings.AddRanking(5);
			}
			// The list now holds ten entries ending in 5; another 5 is lower than none of them, so
			// it would be eleventh.
			Assert.Equal(-1, settings.AddRanking(5));
			Assert.Equal(1, settings.AddRanking(25));
			Assert.Equal([30, 25, 20, 20, 10, 5, 5, 5, 5, 5], settings.RankingList.Select(r => r.score));
		}
	}
}

/*
 * Picks a cleared stage at random by sorting on fresh Guids, then returns its name from the
 * DataStage order with the same StageNo. Returns null if no stage is cleared or no entry matches.
 */
using System.Linq;
using UnityGame.App.Manager;
using UnityGame.Data;

namespace UnityGame.App.Game {
	public static class RandomJumpUtil {
		/// <summary>
		/// クリア済みのステージからランダムにステージ名を取得
		/// </summary>
		public static string GetRandomStageName(DataStage data) {
			var saveGame = SaveManager.Instance.Game;
			var stage = saveGame.Stages
				.Where(x => x.IsClear)
				.OrderBy(_ => System.Guid.NewGuid())
				.FirstOrDefault();
			if (stage == null) {
				return null;
			}
			var order = data.Order.FirstOrDefault(x => x.StageNo == stage.StageNo);
			if (order == null) {
				return null;
			}
			return order.StageName;
		}
	}
}

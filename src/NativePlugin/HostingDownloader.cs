/*
 * The downloading flag and the progress are worked out again on every read, by checking
 * AB.AssetBundleManager.IsExistBundle for each requested ID, so nothing is cached.
 */
using System.Collections.Generic;
using System.Linq;

namespace NativePlugin
{
	/// <summary>
	/// 購入したコンテンツ(アセットバンドル)のダウンロード状況。
	/// 要求された商品IDのうち、バンドルがまだ無いものをダウンロード中とする。
	/// このビルドではコンテンツはビルドに含まれていて(AB はResourcesを読む)取りに行くサーバーは無いので、
	/// バンドルの無い商品はダウンロード中のまま進まず、呼び出し側のタイムアウトで失敗になる。
	/// </summary>
	public static class HostingDownloader
	{
		/// <summary>
		/// ダウンロードを要求された商品ID
		/// </summary>
		private static List<string> _Contents = new List<string>();

		/// <summary>
		/// ダウンロード中のコンテンツがあるか
		/// </summary>
		public static bool IsDownloadingContents
		{
			get { return _Contents.Any(id => !AB.AssetBundleManager.IsExistBundle(id)); }
		}

		/// <summary>
		/// 要求したダウンロード全体の進捗(0～1)。要求が無ければ1
		/// </summary>
		public static float GetDownloadProgress()
		{
			if (_Contents.Count == 0) { return 1f; }
			// Example: three requested IDs with two bundles present give 2 / 3 ≈ 0.67; the float
			// cast keeps this from becoming integer division, which would give 0.
			return _Contents.Count(id => AB.AssetBundleManager.IsExistBundle(id)) / (float)_Contents.Count;
		}

		/// <summary>
		/// 商品IDのコンテンツのダウンロードを始める
		/// </summary>
		public static void Download(IEnumerable<string> productIDs)
		{
			// Replaces the previous request rather than adding to it; Distinct makes each product
			// count once in the progress.
			_Contents = productIDs.Distinct().ToList();
		}
	}
}

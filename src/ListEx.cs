/*
 * Extension methods that pick, remove or shuffle random elements of lists and arrays, and that add
 * an item only when it is absent.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public static class ListEx {
	public static T Random <T>( this IList<T> il ) {
		// Integer Random.Range excludes its upper bound, so the index stays in 0..Count-1; on an
		// empty list the indexer throws.
		var elt = il[UnityEngine.Random.Range( 0, il.Count )];
		return elt;
	}

	public static T pop_random <T>( this IList<T> il ) {
		var elt = il.Random();
		il.Remove( elt );
		return elt;
	}

	/// <summary>
	/// 抽出しいようの場合は効率が悪い
	/// </summary>
	static public void Shuffle <T>( this IList<T> il ) {
		for( int i = 0; i < il.Count; ++i ) {
			T elt = il[i];
			int rndm = UnityEngine.Random.Range( 0, il.Count );
			il[i] = il[rndm];
			il[rndm] = elt;
		}
	}

	/// <summary>
	/// 重複しない様に加える
	/// 限定注意
	/// </summary>
	public static void AddUnique <T>( this IList<T> self, T add ) {
		if( self.Contains( add ) ) {
			return;
		}
		self.Add( add );
	}

	/// <summary>
	/// 配列シャッフル
	/// </summary>
	public static T[] Shuffle <T>( this T[] array ) {
		int itemCount = array.Length;

		T[] shuffledArray = new T[itemCount];
		System.Array.Copy( array, shuffledArray, itemCount );

		System.Random rng = new System.Random();

		// Fisher-Yates on a copy: each pass swaps the last unshuffled slot with a random index at
		// or below it, and the input array is left unchanged.
		while( 1 < itemCount ) {
			--itemCount;
			int index = rng.Next( itemCount + 1 );

			T item = shuffledArray[index];
			shuffledArray[index] = shuffledArray[itemCount];
			shuffledArray[itemCount] = item;
		}

		return shuffledArray;
	}
}

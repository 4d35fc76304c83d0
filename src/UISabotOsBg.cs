/*
 * On Start, clones each configured Source Num times as children of this object, skipping rows with
 * no Source.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISabotOsBg : UIMonoBehaviour {
	[Serializable]
	public class UISabotOsBgCopyData { // タイル表示の雛形
		
		[SerializeField]
		public GameObject Source;
		[SerializeField]
		public Int32 Num = 5;
	}



	[SerializeField]
	public System.Collections.Generic.List<UISabotOsBgCopyData> _setting = new System.Collections.Generic.List<UISabotOsBgCopyData>();

	private void Start() {
		foreach(var row in _setting) {
			// 何も設定されていない場合はスキップ
			if( row.Source == null ) { continue; }


			// A Num of zero or less makes no copies; clones are added in list order, then in copy
			// order, for each row.
			for( Int32 i = 0 ; i < row.Num ; i++ ) {
				// コピーしていく
				var myInstance = Instantiate( row.Source );

				// 親子付け
				myInstance.transform.SetParent( transform );

				// 変な倍率にならないようにド同位に
				myInstance.transform.localScale = new Vector3( 1f, 1f, 1f );
			}

		}
	}
}

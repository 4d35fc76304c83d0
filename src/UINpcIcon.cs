/*
 * Puts NPC sprites from UINpcResourceManager onto this object's Image and, when one is flagged,
 * onto a child "decal" Image. It picks them by reading fixed character positions in the
 * GameObject's name, so the manager must have finished loading first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINpcIcon : UIMonoBehaviour {

    private void Awake() {
        var img = GetComponent<Image>();
        if ( img == null ) Debug.LogError( "コンポーネントがございません" );
        if ( img.sprite != null ) Debug.LogError( "すでにスプライトが刺さっております" );

        var name = gameObject.name;
        // [space]_X_NN[_X][_X_NN_N] [space:半角スペース1文字]ベースファイル名部分が必ず6文字で、ベースファイル名部分とNN_Nの間やNN_Nの後ろにおまけがある場合がある
        char npcNum0 = name[8];
        char npcNum1 = name[9];
        UINpcResourceManager.SetSprite( ref img, "npc_" + npcNum0 + npcNum1 );

        // With characters '0', '5' and '1' at indices 8, 9 and 11, the sprites are npc_05 and
        // npc_05_1; names shorter than twelve characters throw.
        char isDecalExist = name[11];
        if( isDecalExist == '0' ) return;	// 『デフォルト座り絵』は存在しないので何も無し
        var imgDecal = GetDeepChildComponent<Image>( "decal" );	// 『デフォルト座り絵』があるなら後ろにおまけがあるので、もっかい見て登録をしてくる
        UINpcResourceManager.SetSprite( ref imgDecal, "npc_" + npcNum0 + npcNum1 + "_" + isDecalExist );
    }
}

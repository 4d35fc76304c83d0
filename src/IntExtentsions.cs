/*
 * Turns a non-negative int into a base-26 letter label by recursion: 0 gives A, 25 gives Z, 26
 * gives BA, and a negative value gives an empty string.
 */
using UnityEngine;

public static class IntExtentsions {
	public static string ToAlphabet( this int self ) {
		if( self < 0 ) {
			return string.Empty;
		}
		var at = self % 26;
		var alp = ((char)(at + 65)).ToString();
		if( self == at ) {
			return alp;
		}
		else {
			var sub = ( self - at ) / 26;
			return sub.ToAlphabet() + alp;
		}
	}
}

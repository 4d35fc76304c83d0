/*
 * Exposes two public static strings that hold keyword-expanded text.
 */
using UnityEngine;


public class RevVer
{
	public static string Date = "$Date: 2016-10-13 21:10:10 +0900 (木, 13 10 2016) $";
	public static string Version = "$Revision: 7691 $";

}

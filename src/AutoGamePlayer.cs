/*
 * AutoGamePlayer is an empty MonoBehaviour that has no members of its own.
 */
using UnityEngine;

public class AutoGamePlayer : MonoBehaviour {

}
